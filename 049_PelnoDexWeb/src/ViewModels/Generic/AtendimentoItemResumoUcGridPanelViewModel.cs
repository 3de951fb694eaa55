/*
 * Extends the grid payload with one decimal total per payment kind and the atendimento type; the
 * JsonProperty attributes give camelCase JSON names such as "dinheiro" and "pix".
 */
using Newtonsoft.Json;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Web.UI.Entity.Converters;
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic
{
    public class AtendimentoItemResumoUcGridPanelViewModel : UcGridPanelViewModel
    {
        [JsonProperty(PropertyName = "dinheiro")]
        public decimal Dinheiro { get; set; }
        [JsonProperty(PropertyName = "cartao")]
        public decimal Cartao { get; set; }
        [JsonProperty(PropertyName = "prazo")]
        public decimal Prazo { get; set; }
        [JsonProperty(PropertyName = "cheque")]
        public decimal Cheque { get; set; }
        [JsonProperty(PropertyName = "credito")]
        public decimal Credito { get; set; }
        [JsonProperty(PropertyName = "pix")]
        public decimal Pix { get; set; }

        /// <summary>
        /// Sent as an integer under "atendimentoTipo".
        /// </summary>
        [JsonProperty(PropertyName = "atendimentoTipo")]
        public int AtendimentoTipo { get; set; }
    }
}

using System;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Operacoes.NotaFiscalPropria
{
    /// <summary>
    /// Invoices of one model and series still pending in the back office: how many, for how many
    /// days, the oldest one's issue date and the back office's date.
    /// </summary>
    public class NFePendenteDtoResult : Entity
    {
        public string Modelo { get; set; }
        public string Serie { get; set; }
        public int QuantidadeNotas { get; set; }
        public int TotalDias { get; set; }
        public DateTime? Emissao { get; set; }
        public DateTime? DataAtual { get; set; }
    }
}

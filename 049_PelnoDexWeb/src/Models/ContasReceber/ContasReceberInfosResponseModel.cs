/*
 * Totals for the selected receivables; the total with interest is computed on each read, for
 * example 100 + 5 gives 105.
 */
using System.Web;

namespace PelnoDex.Web.Models.ContasReceber
{
    public class ContasReceberInfosResponseModel
    {
        public decimal TotalSelecionado { get; set; }
        public decimal TotalSelecionadoAberto { get; set; }
        public decimal TotalJurosSelecionado { get; set; }
        public decimal TotalSelecionadoComJuros { get => (TotalSelecionado + TotalJurosSelecionado); }
    }
}

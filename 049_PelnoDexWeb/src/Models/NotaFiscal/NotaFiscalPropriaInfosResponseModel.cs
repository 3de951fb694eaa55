/*
 * Carries invoice figures as decimals: the bases and values for ICMS, ICMS ST, IPI, PIS and
 * COFINS, the FCP and FCP ST values, freight, insurance, discount, other expenses, product total,
 * item count and grand total. Because it is a struct, it is copied on assignment, and any property
 * left unset reads as zero.
 */
using System.Web;

namespace PelnoDex.Web.Models.NotaFiscal
{
    public struct NotaFiscalPropriaInfosResponseModel
    {
        public decimal BaseIcms { get; set; }
        public decimal BaseIpi { get; set; }
        public decimal BaseCofins { get; set; }
        public decimal ValorIcms { get; set; }
        public decimal ValorFrete { get; set; }
        public decimal ValorIpi { get; set; }
        public decimal ValorCofins { get; set; }
        public decimal BaseIcmsSt { get; set; }
        public decimal ValorSeguro { get; set; }
        public decimal BasePis { get; set; }
        public decimal OutrasDespesas { get; set; }
        public decimal ValorIcmsSt { get; set; }
        public decimal ValorDesconto { get; set; }
        public decimal ValorPis { get; set; }
        public decimal TotalProdutosValor { get; set; }
        public decimal QtdItens { get; set; }
        public decimal ValorTotal { get; set; }
        public decimal ValorFcp { get; set; }
        public decimal ValorFcpSt { get; set; }
    }
}

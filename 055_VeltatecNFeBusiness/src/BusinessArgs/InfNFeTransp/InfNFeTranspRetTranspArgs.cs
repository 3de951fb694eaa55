/*
 * Retained transport ICMS values, CFOP and municipality as plain properties; the decimals default
 * to zero.
 */
namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTransp
{
    public class InfNFeTranspRetTranspArgs
    {
        public decimal ValorServico { get; set; }
        public decimal ValorBaseCalculoIcmsRet { get; set; }
        public decimal PercentualAliquotaIcmsRet { get; set; }
        public decimal ValorIcmsRet { get; set; }
        public string Cfop { get; set; }
        public string Municipio { get; set; }
    }
}

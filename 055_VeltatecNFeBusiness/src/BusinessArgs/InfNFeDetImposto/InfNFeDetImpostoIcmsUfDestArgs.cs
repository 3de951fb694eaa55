/*
 * Holds a decimal base, three decimal rates and an integer year as plain settable properties; each
 * starts at zero until assigned.
 */
namespace Veltatec.NFe.Business.BusinessArgs.InfNFeDetImposto
{
    public class InfNFeDetImpostoIcmsUfDestArgs
    {
        public decimal ValorBaseCalculoIcmsUfDestino { get; set; }

        public decimal AliquotaFcpUfDestino { get; set; }

        public decimal AliquotaIcmsUfDestino { get; set; }

        public decimal AliquotaIcmsInterestadual { get; set; }

        public int AnoEmissao { get; set; }
    }
}

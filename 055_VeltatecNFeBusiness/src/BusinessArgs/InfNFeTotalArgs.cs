/*
 * Totals section grouping ICMS, ISSQN, retained-tax and IBS/CBS totals; each part stays null until
 * assigned.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeTotalArgs
    {
        public InfNFeTotalIcmsArgs Icms { get; set; }
        public InfNFeTotalIssqnArgs Issqn { get; set; }
        public InfNFeTotalRetTribArgs RetTrib { get; set; }
        public InfNFeTotalIbsCbsArgs IbsCbs { get; set; }
    }
}

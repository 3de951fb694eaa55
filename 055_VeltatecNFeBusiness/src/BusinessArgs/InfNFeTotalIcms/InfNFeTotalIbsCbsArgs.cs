/*
 * Invoice-level IBS/CBS totals: the shared calculation base plus the IBS, CBS and single-phase
 * groups, each held as a model object the caller assigns.
 */
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Cbs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Ibs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Monofasica;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms
{
    public class InfNFeTotalIbsCbsArgs
    {
        public decimal vBCIBSCBS { get; set; }
        public gIBS gIBS { get; set; }
        public gCBSTotal gCBS { get; set; }
        public gMono gMono { get; set; }
    }
}

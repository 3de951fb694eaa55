/*
 * Rolls the per-item IBS and CBS tax groups of a list of item args up into one document-level
 * totals object. Items flagged HasIbsCbs feed the standard totals: state and municipal IBS, the
 * overall IBS, CBS and the base value. Items flagged HasIbsCbsMono feed a separate single-phase
 * block. The two sections are filled independently on the same result object, so a document can
 * carry both, either or neither.
 */
using Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Ibs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Cbs;
using Veltatec.NFe.Model.InfNFe.Total.IbsCbs.Monofasica;
using System.Collections.Generic;
using System.Linq;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms
{
    public static class InfNFeTotalIbsCbsArgsExtension
    {
        /// <summary>
        /// Returns null when the list is null or when no item carries either flag, so callers can
        /// omit the totals group entirely.
        /// </summary>
        public static InfNFeTotalIbsCbsArgs CreateTotalIbsCbsArgsFromDetArgsList(
            this List<InfNFeDetArgs> detArgsList)
        {
            if (detArgsList == null)
            {
                return null;
            }

            // An item can pass both filters, and then it contributes to both the standard and the
            // single-phase sections.
            List<InfNFeDetArgs> detWithStandard = detArgsList
                .Where(x => x.HasIbsCbs)
                .ToList();

            List<InfNFeDetArgs> detWithMono = detArgsList
                .Where(x => x.HasIbsCbsMono)
                .ToList();

            if (detWithStandard.Count == 0 && detWithMono.Count == 0)
            {
                return null;
            }

            var result = new InfNFeTotalIbsCbsArgs();

            if (detWithStandard.Count > 0)
            {
                // Flattens every item's group list into one list, so totals are plain sums across
                // all items of the document.
                List<gIBSCBS> gIBSCBSList = detWithStandard
                    .SelectMany(a => a.gIBSCBSList)
                    .ToList();

                List<gCredPresOper> gCredPresOperList = detWithStandard
                    .SelectMany(a => a.gCredPresOperList)
                    .ToList();

                // Only groups that have a state part are summed here; groups without one add
                // nothing rather than zero-valued entries.
                List<gIBSUF> gIBSUFList = gIBSCBSList
                    .Where(x => x?.gIBSUF != null)
                    .Select(x => x.gIBSUF)
                    .ToList();

                // Missing deferral or tax-return subgroups count as zero. For example, two state
                // parts with vIBSUF 10.00 and 5.50, where only the first has vDif 2.00, give
                // vIBSUF 15.50 and vDif 2.00.
                var gIBSUFTotal = new gIBSUFTotal
                {
                    vDif = gIBSUFList.Sum(x => x.gDif?.vDif ?? 0m),
                    vDevTrib = gIBSUFList.Sum(x => x.gDevTrib?.vDevTrib ?? 0m),
                    vIBSUF = gIBSUFList.Sum(x => x.vIBSUF)
                };

                List<gIBSMun> gIBSMunList = gIBSCBSList
                    .Where(x => x?.gIBSMun != null)
                    .Select(x => x.gIBSMun)
                    .ToList();

                var gIBSMunTotal = new gIBSMunTotal
                {
                    vDif = gIBSMunList.Sum(x => x.gDif?.vDif ?? 0m),
                    vDevTrib = gIBSMunList.Sum(x => x.gDevTrib?.vDevTrib ?? 0m),
                    vIBSMun = gIBSMunList.Sum(x => x.vIBSMun)
                };

                // Presumed-credit values come from the separate credit-operation list, not from
                // the tax groups, and null amounts count as zero.
                List<gIBSCredPres> gIBSCredPresList = gCredPresOperList
                    .Where(x => x?.gIBSCredPres != null)
                    .Select(x => x.gIBSCredPres)
                    .ToList();

                // vIBS is summed directly from each item's group rather than derived from the
                // state and municipal totals above.
                var gIBS = new gIBS
                {
                    gIBSUF = gIBSUFTotal,
                    gIBSMun = gIBSMunTotal,
                    vIBS = gIBSCBSList.Sum(x => x.vIBS),
                    vCredPres = gIBSCredPresList.Sum(x => x.vCredPres ?? 0),
                    vCredPresCondSus = gIBSCredPresList.Sum(x => x.vCredPresCondSus ?? 0)
                };

                List<gCBS> gCBSList = gIBSCBSList
                    .Where(x => x?.gCBS != null)
                    .Select(x => x.gCBS)
                    .ToList();

                List<gCBSCredPres> gCBSCredPresList = gCredPresOperList
                    .Where(x => x?.gCBSCredPres != null)
                    .Select(x => x.gCBSCredPres)
                    .ToList();

                var gCBSTotal = new gCBSTotal
                {
                    vDif = gCBSList.Sum(x => x.gDif?.vDif ?? 0m),
                    vDevTrib = gCBSList.Sum(x => x.gDevTrib?.vDevTrib ?? 0m),
                    vCBS = gCBSList.Sum(x => x.vCBS),
                    vCredPres = gCBSCredPresList.Sum(x => x.vCredPres ?? 0),
                    vCredPresCondSus = gCBSCredPresList.Sum(x => x.vCredPresCondSus ?? 0)
                };

                // The base value is summed over all flattened groups, whether or not they have
                // state, municipal or CBS parts.
                result.vBCIBSCBS = gIBSCBSList.Sum(x => x.vBC);
                result.gIBS = gIBS;
                result.gCBS = gCBSTotal;
            }

            if (detWithMono.Count > 0)
            {
                List<gIBSCBSMono> gIBSCBSMonoList = detWithMono
                    .SelectMany(x => x.gIBSCBSMonoList)
                    .ToList();

                // Flagged items may still have no single-phase groups. In that case the result
                // returns without gMono, and it stays non-null even if no standard totals were
                // set.
                if (gIBSCBSMonoList.Count == 0)
                {
                    return result;
                }

                // Each single-phase amount sums its optional subgroup across items, and an absent
                // subgroup or null value adds zero.
                var gMono = new gMono
                {
                    vIBSMono = gIBSCBSMonoList.Sum(x => x.gMonoPadrao?.vIBSMono ?? 0),
                    vCBSMono = gIBSCBSMonoList.Sum(x => x.gMonoPadrao?.vCBSMono ?? 0),
                    vIBSMonoReten = gIBSCBSMonoList.Sum(x => x.gMonoReten?.vIBSMonoReten ?? 0),
                    vCBSMonoReten = gIBSCBSMonoList.Sum(x => x.gMonoReten?.vCBSMonoReten ?? 0),
                    vIBSMonoRet = gIBSCBSMonoList.Sum(x => x.gMonoRet?.vIBSMonoRet ?? 0),
                    vCBSMonoRet = gIBSCBSMonoList.Sum(x => x.gMonoRet?.vCBSMonoRet ?? 0)
                };

                result.gMono = gMono;
            }

            return result;
        }
    }
}

/*
 * Collects the tax groups for one invoice item, covering ICMS, IPI, PIS, COFINS, interstate ICMS
 * to the destination state, and IBS/CBS, in one list of plain objects. Each public Add method
 * reads a situation code as a string, picks the matching model type, fills it from the arguments,
 * and appends it. ICMS and IBS/CBS entries are also kept in two typed side lists, and the query
 * methods read only those lists. Order of calls matters in one place: the IBS/CBS monophase group
 * reads the first ICMS61 entry already added, so the ICMS "61" call must come before the matching
 * IBS/CBS call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.Tipos;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Estadual;
using Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Federal;
using InformacoesIbs = Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesIbs;
using InformacoesCbs = Veltatec.NFe.Model.InfNFe.Detalhe.Tributacao.Compartilhado.InformacoesIbsCbs.InformacoesCbs;

namespace Veltatec.NFe.Business.BusinessArgs.InfNFeDetImposto
{
    /// <summary>
    /// Derives from List&lt;object&gt;, so the inherited public Add accepts any object. Only the
    /// private typed Add overloads below also update the side lists. Anything added through the
    /// inherited Add is invisible to the getters and the Has methods.
    /// </summary>
    public class InfNFeDetImpostoCollectionArgs : List<object>
    {
        /// <summary>
        /// Holds every ICMS entry added through the typed Add, in insertion order. The monophase
        /// totals, the CST list and the monophase IBS/CBS lookup all read from here.
        /// </summary>
        private readonly IList<ICMSBasico> _ICMSBasicos = new List<ICMSBasico>();
        /// <summary>
        /// Holds every IBS/CBS entry, in insertion order. The g-group getters and the Has methods
        /// filter this list.
        /// </summary>
        private readonly IList<IBSCBS> _IBSCBList = new List<IBSCBS>();

        /// <summary>
        /// Turns both null and zero into null, so a total that sums to nothing yields no value at
        /// all. For example, zero entries sum to 0 and come back as null.
        /// </summary>
        private static decimal? FormatImposto(decimal? pValue)
        {
            return pValue == null ||
                   pValue == 0 ? (decimal?)null : pValue;
        }

        /// <summary>
        /// Sum over nullable decimals skips nulls. An empty list, or one where every entry returns
        /// null or 0, therefore yields null through FormatImposto rather than 0.
        /// </summary>
        internal decimal? GetqBCMonoRet()
        {
            decimal? totalqBC = _ICMSBasicos.Sum(x => x.GetqBCMonoRet());
            return FormatImposto(totalqBC);
        }

        /// <summary>
        /// Works the same way as GetqBCMonoRet, but sums the retained monophase ICMS value.
        /// </summary>
        internal decimal? GetvICMSMonoRet()
        {
            decimal? totalvICMS = _ICMSBasicos.Sum(x => x.GetvICMSMonoRet());
            return FormatImposto(totalvICMS);
        }

        /// <summary>
        /// Returns one CST string per ICMS entry, in insertion order, so duplicates are kept.
        /// </summary>
        internal IList<string> GetIcmsCsts()
        {
            return _ICMSBasicos.Select(x => x.GetCST()).ToList();
        }

        /// <summary>
        /// Chosen over the inherited Add(object) whenever the argument is statically an ICMSBasico,
        /// so the entry lands both in the main list and in _ICMSBasicos.
        /// </summary>
        private void Add(ICMSBasico iCMSBasico)
        {
            base.Add(iCMSBasico);
            _ICMSBasicos.Add(iCMSBasico);
        }

        /// <summary>
        /// Does the same for IBS/CBS entries, keeping the main list and _IBSCBList in step.
        /// </summary>
        private void Add(IBSCBS IBSCBS)
        {
            base.Add(IBSCBS);
            _IBSCBList.Add(IBSCBS);
        }

        /// <summary>
        /// Only entries whose code fell to the default branch of AddIbsCbs have gIBSCBS set. Codes
        /// 400, 410 and 620 contribute nothing here.
        /// </summary>
        public List<gIBSCBS> GetgIBSCBSList()
        {
            return _IBSCBList.Where(x => x.gIBSCBS != null)
                .Select(x => x.gIBSCBS)
                .ToList();
        }

        /// <summary>
        /// Nothing in this class sets gCredPresOper, so the result holds only values assigned to
        /// the entries elsewhere.
        /// </summary>
        public List<gCredPresOper> GetgCredPresOperList()
        {
            return _IBSCBList.Where(x => x.gCredPresOper != null)
                .Select(x => x.gCredPresOper)
                .ToList();
        }

        /// <summary>
        /// Every code-620 entry added by AddIbsCbs carries a gIBSCBSMono, even when its gMonoRet is
        /// empty, so each one appears here.
        /// </summary>
        public IList<gIBSCBSMono> GetgIBSCBSMonoList()
        {
            return _IBSCBList.Where(x => x.gIBSCBSMono != null)
                .Select(x => x.gIBSCBSMono)
                .ToList();
        }

        /// <summary>
        /// True when at least one IBS/CBS entry has a code other than 620. This includes 400 and
        /// 410, which have no value group.
        /// </summary>
        public bool HasIbsCbs()
        {
            return _IBSCBList.Where(x => x.CST != CST.IBS_CBS_CST_620).ToList().Count > 0;
        }

        /// <summary>
        /// True when at least one IBS/CBS entry has code 620. Both Has methods can be true for the
        /// same item.
        /// </summary>
        public bool HasIbsCbsMono()
        {
            return _IBSCBList.Where(x => x.CST == CST.IBS_CBS_CST_620).ToList().Count > 0;
        }

        /// <summary>
        /// Records a repass ICMS entry with all four retained and destination ST values set to
        /// zero.
        /// </summary>
        public void AddIcmsRepasse(string orig, string cst)
        {
            this.AddIcmsRepasse(orig, cst, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero);
        }

        public void AddIcmsRepasse(string orig, string cst, decimal vBCSTRet, decimal vICMSSTRet, decimal vBCSTDest,
            decimal vICMSSTDest)
        {
            // Only "41" and "60" are accepted here. Unlike AddIcms, orig is passed to the enum
            // lookup as given, without stripping non-digits. A null cst throws
            // NullReferenceException on Equals.
            if (cst.Equals("41") || cst.Equals("60"))
            {
                var eOrig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig);
                var eCst = EnumUtils.GetEnumByValue<CstIcms>(cst);

                // Both accepted codes produce an ICMSST entry, and it goes through the typed Add,
                // so it counts in the ICMS side list.
                var iCMS60 = new ICMSST
                {
                    orig = eOrig,
                    CST = eCst,
                    vBCSTRet = vBCSTRet,
                    vICMSSTRet = vICMSSTRet,
                    vBCSTDest = vBCSTDest,
                    vICMSSTDest = vICMSSTDest
                };

                Add(iCMS60);

                return;
            }

            // Any code other than "41" or "60" ends here.
            throw new Exception(string.Format("CST ICM '{0}' inválida.", cst));
        }

        /// <summary>
        /// Copies the argument fields into locals, then dispatches on cst. The comparison is exact,
        /// so "0" or " 00" match nothing and reach the final throw. Each branch builds one model
        /// type and adds it through the typed Add. Normal-regime codes go in CST and Simples codes
        /// (three digits) go in CSOSN.
        /// </summary>
        public void AddIcms(IcmsArgs args)
        {
            var orig = args.orig;
            var cst = args.cst;
            decimal vBC = args.vBC;
            decimal pRedBC = args.pRedBC;
            decimal pICMS = args.pICMS;
            decimal vICMS = args.vICMS;
            decimal? pMVAST = args.pMVAST;
            decimal? pRedBCST = args.pRedBCST;
            decimal? vBCST = args.vBCST;
            decimal? pICMSST = args.pICMSST;
            decimal? vICMSST = args.vICMSST;
            decimal? pFCP = args.pFCP;
            decimal? vFCP = args.vFCP;
            decimal? pFCPST = args.pFCPST;
            decimal? vFCPST = args.vFCPST;
            decimal pCredSN = args.pCredSN;
            decimal vCredICMSSN = args.vCredICMSSN;

            // orig keeps only its digits. An empty or digit-free value defaults to "0" so that the
            // enum lookup has a value to read.
            orig = StringUtils.OnlyNumericChars(orig);
            if (string.IsNullOrEmpty(orig)) orig = "0";

            // Codes with their own ICMS base always get modBC ValorDaOperacao. Branches with ST
            // always get modBCST Percentualdamargemdevaloradicionado, whatever the arguments hold.
            if (cst.Equals("00"))
            {
                var iCMS00 = new ICMS00
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS
                };

                // A comparison with a null nullable is false, so a null pFCP or vFCP skips the FCP
                // fields. For example, with vBC 1000, pFCP 2 and vFCP 20 they are set, but with
                // vFCP 0 they are left unset.
                if (vBC > 0 && pFCP > 0 && vFCP > 0)
                {
                    iCMS00.pFCP = pFCP;
                    iCMS00.vFCP = vFCP;
                }

                Add(iCMS00);
            }
            else if (cst.Equals("10"))
            {
                // Null ST amounts become 0 through GetValueOrDefault, while pMVAST and pRedBCST
                // stay nullable.
                var iCMS10 = new ICMS10
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS,
                    modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado,
                    pMVAST = pMVAST,
                    pRedBCST = pRedBCST,
                    vBCST = vBCST.GetValueOrDefault(),
                    pICMSST = pICMSST.GetValueOrDefault(),
                    vICMSST = vICMSST.GetValueOrDefault()
                };

                // The FCP base copies the ICMS base, under the same three positive checks as code
                // 00.
                if (vBC > 0 && pFCP > 0 && vFCP > 0)
                {
                    iCMS10.vBCFCP = vBC;
                    iCMS10.pFCP = pFCP;
                    iCMS10.vFCP = vFCP;
                }

                // The FCP-ST group needs vBCST, pFCPST and vFCPST all present and positive. Its
                // base is taken from vBCST.
                if (vBCST > 0 && pFCPST > 0 && vFCPST > 0)
                {
                    iCMS10.vBCFCPST = vBCST;
                    iCMS10.pFCPST = pFCPST;
                    iCMS10.vFCPST = vFCPST;
                }

                Add(iCMS10);
            }
            else if (cst.Equals("20"))
            {
                var iCMS20 = new ICMS20
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    pRedBC = pRedBC,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS,
                };

                Add(iCMS20);
            }
            else if (cst.Equals("30"))
            {
                var iCMS30 = new ICMS30
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado,
                    pMVAST = pMVAST,
                    pRedBCST = pRedBCST,
                    vBCST = vBCST.GetValueOrDefault(),
                    pICMSST = pICMSST.GetValueOrDefault(),
                    vICMSST = vICMSST.GetValueOrDefault()
                };

                Add(iCMS30);
            }
            else if (cst.Equals("40") || cst.Equals("41") || cst.Equals("50"))
            {
                // Codes 40, 41 and 50 all share the ICMS40 type and carry only origin and code.
                var iCMS40 = new ICMS40
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst)
                };

                Add(iCMS40);
            }
            else if (cst.Equals("51"))
            {
                var iCMS51 = new ICMS51
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    pRedBC = pRedBC,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS,
                };

                // Unlike 00 and 10, this check does not require vBC to be positive. The FCP base
                // is still copied from vBC, even when it is zero.
                if (pFCP > 0 && vFCP > 0)
                {
                    iCMS51.vBCFCP = vBC;
                    iCMS51.pFCP = pFCP;
                    iCMS51.vFCP = vFCP;
                }

                Add(iCMS51);
            }
            else if (cst.Equals("60"))
            {
                var iCMS60 = new ICMS60
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst)
                };

                Add(iCMS60);
            }
            else if (cst.Equals("61"))
            {
                var iCMS61 = new ICMS61
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst)
                };

                // These monophase fields are read only in this branch. All other codes ignore
                // them.
                var qBCMonoRet = args.qBCMonoRet;
                var vICMSMonoRet = args.vICMSMonoRet;
                var adRemICMSRet = args.adRemICMSRet;
                // The value is derived only when a quantity is positive and no value was supplied.
                // A supplied nonzero vICMSMonoRet is kept as given.
                if (qBCMonoRet > 0 && vICMSMonoRet.GetValueOrDefault() == 0)
                {
                    adRemICMSRet = (adRemICMSRet ?? 0m);
                    if (adRemICMSRet.Value == 0)
                    {
                        // A missing or zero adRemICMSRet is replaced by this fixed rate. The
                        // replaced rate is also what gets stored on the entry.
                        adRemICMSRet = 0.9456M;
                    }

                    // For example, with qBCMonoRet 100 and no rate, the result is 100 × 0.9456 =
                    // 94.56. The product is not rounded.
                    vICMSMonoRet = qBCMonoRet.Value * adRemICMSRet.Value;
                }

                // These values are stored as they end up after the derivation above. They stay
                // null when none were given.
                iCMS61.qBCMonoRet = qBCMonoRet;
                iCMS61.adRemICMSRet = adRemICMSRet;
                iCMS61.vICMSMonoRet = vICMSMonoRet;

                Add(iCMS61);
            }
            else if (cst.Equals("70"))
            {
                var iCMS70 = new ICMS70
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    pRedBC = pRedBC,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS,
                    modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado,
                    pMVAST = pMVAST,
                    pRedBCST = pRedBCST,
                    vBCST = vBCST.GetValueOrDefault(),
                    pICMSST = pICMSST.GetValueOrDefault(),
                    vICMSST = vICMSST.GetValueOrDefault()
                };

                Add(iCMS70);
            }
            else if (cst.Equals("90"))
            {
                var iCMS90 = new ICMS90
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CST = EnumUtils.GetEnumByValue<CstIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    pRedBC = pRedBC,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS
                };

                // The ST group is filled only when pMVAST is non-null. The ST values are then
                // copied as nullable, without the GetValueOrDefault used by codes 10, 30 and 70.
                if (pMVAST != null)
                {
                    iCMS90.modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado;
                    iCMS90.pMVAST = pMVAST;
                    iCMS90.pRedBCST = pRedBCST;
                    iCMS90.vICMSST = vICMSST;
                    iCMS90.vBCST = vBCST;
                    iCMS90.pICMSST = pICMSST;
                }

                Add(iCMS90);
            }
            else if (cst.Equals("101"))
            {
                // The Simples credit fields pCredSN and vCredICMSSN are set only here and for 201.
                var iCMSSN101 = new ICMSSN101
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst),
                    pCredSN = pCredSN,
                    vCredICMSSN = vCredICMSSN
                };

                Add(iCMSSN101);
            }
            else if (cst.Equals("102") || cst.Equals("103") || cst.Equals("300") || cst.Equals("400"))
            {
                // Codes 102, 103, 300 and 400 share the ICMSSN102 type.
                var iCMSSN102 = new ICMSSN102
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst)
                };

                Add(iCMSSN102);
            }
            else if (cst.Equals("201"))
            {
                var iCMSSN201 = new ICMSSN201
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst),
                    modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado,
                    pMVAST = pMVAST,
                    pRedBCST = pRedBCST,
                    vBCST = vBCST.GetValueOrDefault(),
                    pICMSST = pICMSST.GetValueOrDefault(),
                    vICMSST = vICMSST.GetValueOrDefault(),
                    pCredSN = pCredSN,
                    vCredICMSSN = vCredICMSSN
                };

                Add(iCMSSN201);
            }
            else if (cst.Equals("202") || cst.Equals("203"))
            {
                // Codes 202 and 203 share one type. It carries ST but no Simples credit.
                var iCMSSN202 = new ICMSSN202
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst),
                    modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado,
                    pMVAST = pMVAST,
                    pRedBCST = pRedBCST,
                    vBCST = vBCST.GetValueOrDefault(),
                    pICMSST = pICMSST.GetValueOrDefault(),
                    vICMSST = vICMSST.GetValueOrDefault()
                };

                Add(iCMSSN202);
            }
            else if (cst.Equals("500"))
            {
                var iCMSSN500 = new ICMSSN500
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst)
                };

                Add(iCMSSN500);
            }
            else if (cst.Equals("900"))
            {
                var iCMSSN900 = new ICMSSN900
                {
                    orig = EnumUtils.GetEnumByValue<OrigemMercadoria>(orig),
                    CSOSN = EnumUtils.GetEnumByValue<CsosnIcms>(cst),
                    modBC = DeterminacaoBaseIcms.ValorDaOperacao,
                    pRedBC = pRedBC,
                    vBC = vBC,
                    pICMS = pICMS,
                    vICMS = vICMS
                };

                // Follows the same pMVAST gate as code 90, and the ST values stay nullable.
                if (pMVAST != null)
                {
                    iCMSSN900.modBCST = DeterminacaoBaseIcmsSt.Percentualdamargemdevaloradicionado;
                    iCMSSN900.pMVAST = pMVAST;
                    iCMSSN900.pRedBCST = pRedBCST;
                    iCMSSN900.vICMSST = vICMSST;
                    iCMSSN900.vBCST = vBCST;
                    iCMSSN900.pICMSST = pICMSST;
                }

                Add(iCMSSN900);
            }
            else
            {
                // A null cst never reaches here, because the first Equals call throws
                // NullReferenceException first.
                throw new Exception(string.Format("CST ICMS '{0}' inválida.", cst));
            }
        }

        /// <summary>
        /// The enum lookup runs before the code is classified, so it runs for every input,
        /// including codes that the else branch will reject.
        /// </summary>
        public void AddIpi(string cst, decimal vBC, decimal pIPI, decimal vIPI)
        {
            var cSTIPI = EnumUtils.GetEnumByValue<CSTIPI>(cst);

            // Taxed codes keep the base, the rate and the value. The non-taxed list below keeps
            // only the code.
            if (cst == "00" || cst == "49" || cst == "50" || cst == "99")
            {
                var iPITrib = new IPITrib();
                iPITrib.CST = cSTIPI;
                iPITrib.vBC = vBC;
                iPITrib.pIPI = pIPI;
                iPITrib.vIPI = vIPI;
                base.Add(iPITrib);
            }
            else if (cst == "01" || cst == "02" || cst == "03" || cst == "04" || cst == "51" || cst == "52" ||
                     cst == "53" || cst == "54" || cst == "55")
            {
                var iPINT = new IPINT();
                iPINT.CST = cSTIPI;
                // IPI entries go through the inherited Add, so they never reach the ICMS or
                // IBS/CBS side lists.
                base.Add(iPINT);
            }
            else
            {
                throw new Exception(string.Format("CST IPI '{0}' inválida.", cst));
            }
        }

        public void AddPis(string cst, decimal vBC, decimal pPIS, decimal vPIS)
        {
            // As with IPI, the enum lookup comes first. The branches then cover rate-based codes,
            // code 03 (rejected), and non-taxed codes. Every other code falls into the catch-all
            // "other" group.
            var cSTPIS = EnumUtils.GetEnumByValue<CSTPIS>(cst);

            if (cst == "01" || cst == "02")
            {
                var pISAliq = new PISAliq();
                pISAliq.CST = cSTPIS;
                pISAliq.vBC = vBC;
                pISAliq.pPIS = pPIS;
                pISAliq.vPIS = vPIS;
                base.Add(pISAliq);
            }
            else if (cst == "03")
            {
                // Code 03 is rejected outright rather than mapped to any PIS type.
                throw new Exception(string.Format("CST PIS '{0}' não suportada.", cst));
            }
            else if (cst == "04" || cst == "05" || cst == "06" || cst == "07" || cst == "08" || cst == "09")
            {
                var pISNT = new PISNT();
                pISNT.CST = cSTPIS;
                base.Add(pISNT);
            }
            else
            {
                // Any code not listed above, for example "49" or "99", is stored as PISOutr with
                // base, rate and value.
                var pISOutr = new PISOutr();
                pISOutr.CST = cSTPIS;
                pISOutr.vBC = vBC;
                pISOutr.pPIS = pPIS;
                pISOutr.vPIS = vPIS;
                base.Add(pISOutr);
            }
        }

        public void AddCofins(string cst, decimal vBC, decimal pCOFINS, decimal vCOFINS)
        {
            // Mirrors AddPis branch for branch, using the COFINS model types.
            var cSTCOFINS = EnumUtils.GetEnumByValue<CSTCOFINS>(cst);

            if (cst == "01" || cst == "02")
            {
                var cOFINSAliq = new COFINSAliq();
                cOFINSAliq.CST = cSTCOFINS;
                cOFINSAliq.vBC = vBC;
                cOFINSAliq.pCOFINS = pCOFINS;
                cOFINSAliq.vCOFINS = vCOFINS;
                base.Add(cOFINSAliq);
            }
            else if (cst == "03")
            {
                // As with PIS, code 03 is rejected.
                throw new Exception(string.Format("CST COFINS '{0}' não suportada.", cst));
            }
            else if (cst == "04" || cst == "05" || cst == "06" || cst == "07" || cst == "08" || cst == "09")
            {
                var cOFINSNT = new COFINSNT();
                cOFINSNT.CST = cSTCOFINS;
                base.Add(cOFINSNT);
            }
            else
            {
                // Catch-all for every COFINS code not matched above.
                var cOFINSOutr = new COFINSOutr();
                cOFINSOutr.CST = cSTCOFINS;
                cOFINSOutr.vBC = vBC;
                cOFINSOutr.pCOFINS = pCOFINS;
                cOFINSOutr.vCOFINS = vCOFINS;
                base.Add(cOFINSOutr);
            }
        }

        /// <summary>
        /// Checks four inputs before building the ICMSUFDest entry: the base, the internal
        /// destination rate, the interstate rate and the sharing percentage. The FCP rate and all
        /// computed values are not checked, so they may be zero.
        /// </summary>
        private void AddIcmsUfDest(decimal valorBaseCalculoIcmsUfDest, decimal percentualFcpUfDest,
            decimal percentualAliquotaIcmsUfDest, decimal percentualAliquotaIcmsInterestadual,
            decimal percentualAliquotaIcmsInterestadualPartilha, decimal valorFcpUfDest,
            decimal valorIcmsUfDest, decimal valorIcmsUfRemet, decimal? valorBcFcpUfDest)
        {
            // A zero or negative base throws, so an item without a destination base must not call
            // this.
            if (valorBaseCalculoIcmsUfDest <= decimal.Zero)
                throw new Exception(string.Format("Valor da BC do ICMS na UF de destino '{0}' inválido.",
                    valorBaseCalculoIcmsUfDest));

            if (percentualAliquotaIcmsUfDest <= decimal.Zero)
                throw new Exception(string.Format("Alíquota interna da UF de destino '{0}' inválida.",
                    percentualAliquotaIcmsUfDest));

            if (percentualAliquotaIcmsInterestadual <= decimal.Zero)
                throw new Exception(string.Format("Alíquota interestadual das UF envolvidas '{0}' inválida.",
                    percentualAliquotaIcmsInterestadual));

            // The public overload always passes 40, 60, 80 or 100, so this check holds on that
            // path.
            if (percentualAliquotaIcmsInterestadualPartilha <= decimal.Zero)
                throw new Exception(string.Format(
                    "Percentual provisório de partilha do ICMS Interestadual '{0}' inválido.",
                    percentualAliquotaIcmsInterestadualPartilha));

            // Goes through the inherited Add, so it is not in either side list.
            var icmsUfDest = new ICMSUFDest
            {
                vBCUFDest = valorBaseCalculoIcmsUfDest,
                pFCPUFDest = percentualFcpUfDest,
                pICMSUFDest = percentualAliquotaIcmsUfDest,
                pICMSInter = percentualAliquotaIcmsInterestadual,
                pICMSInterPart = percentualAliquotaIcmsInterestadualPartilha,
                vFCPUFDest = valorFcpUfDest,
                vICMSUFDest = valorIcmsUfDest,
                vICMSUFRemet = valorIcmsUfRemet,
                vBCFCPUFDest = valorBcFcpUfDest
            };

            base.Add(icmsUfDest);
        }

        /// <summary>
        /// Picks a destination sharing percentage from the issue year, computes FCP and the
        /// rate-difference ICMS, splits the difference between destination and sender, then
        /// delegates to the validating private overload.
        /// </summary>
        public void AddIcmsUfDest(InfNFeDetImpostoIcmsUfDestArgs args, int versao)
        {
            decimal percentualAliquotaPartilhaIcmsUfDestino;
            // The three listed years map to 40, 60 and 80. Any other year, including zero, gets
            // 100.
            switch (args.AnoEmissao)
            {
                case 2016:
                    percentualAliquotaPartilhaIcmsUfDestino = 40;
                    break;

                case 2017:
                    percentualAliquotaPartilhaIcmsUfDestino = 60;
                    break;

                case 2018:
                    percentualAliquotaPartilhaIcmsUfDestino = 80;
                    break;

                default:
                    percentualAliquotaPartilhaIcmsUfDestino = 100;
                    break;
            }

            // With base 1000, FCP rate 2, destination rate 18 and interstate rate 12, FCP is 20,
            // the rate difference is 6, and the destination ICMS is 60. None of these values are
            // rounded.
            var vICMSFcpUfDest = args.ValorBaseCalculoIcmsUfDestino * args.AliquotaFcpUfDestino / 100;
            var diferencaIcmsUfDest = args.AliquotaIcmsUfDestino - args.AliquotaIcmsInterestadual;
            var vICMSUFDest =
                args.ValorBaseCalculoIcmsUfDestino * diferencaIcmsUfDest / 100;
            var vICMSUFDestAux = vICMSUFDest;
            decimal vICMSUFRemet = 0;
            // At 100 percent the destination keeps the whole difference and the sender gets 0. For
            // example, 60 goes to the destination and 0 to the sender.
            if (percentualAliquotaPartilhaIcmsUfDestino < 100)
            {
                // With sharing at 40, the destination part is Round(60 × 40 / 100, 2) = 24, and
                // the sender gets the remainder, 60 − 24 = 36. The two parts always sum to the
                // unrounded total.
                vICMSUFDestAux = MathUtils.Round(vICMSUFDest * percentualAliquotaPartilhaIcmsUfDestino / 100, 2);

                vICMSUFRemet = vICMSUFDest - vICMSUFDestAux;
            }

            decimal? valorBCFCPUFDest = null;
            // The FCP base field is filled only for versions 400 and up, and it equals the ICMS
            // destination base. Below 400 it stays null.
            if (versao >= 400)
                valorBCFCPUFDest = args.ValorBaseCalculoIcmsUfDestino;

            AddIcmsUfDest(args.ValorBaseCalculoIcmsUfDestino, args.AliquotaFcpUfDestino,
                args.AliquotaIcmsUfDestino, args.AliquotaIcmsInterestadual, percentualAliquotaPartilhaIcmsUfDestino,
                vICMSFcpUfDest, vICMSUFDestAux, vICMSUFRemet, valorBCFCPUFDest);
        }

        /// <summary>
        /// Builds the state IBS group. The rate is reduced when pRedAliqIBS is positive, and the
        /// value is computed from the effective rate.
        /// </summary>
        private InformacoesIbs.gIBSUF CreategIBSUF(IbsCbsArgs ibsCbsArgs)
        {
            var gIBSUF = new InformacoesIbs.gIBSUF();

            gIBSUF.pIBSUF = ibsCbsArgs.pIBSUF;

            // With pIBSUF 0.1 and a 60 percent reduction, the effective rate is 0.1 × 40 / 100 =
            // 0.04. This rate is not rounded.
            if (ibsCbsArgs.pRedAliqIBS > decimal.Zero)
            {
                decimal pItemAliqEfet = gIBSUF.pIBSUF * (100M - ibsCbsArgs.pRedAliqIBS) / 100M;
                gIBSUF.gRed = new gRed()
                {
                    pRedAliq = ibsCbsArgs.pRedAliqIBS,
                    pAliqEfet = pItemAliqEfet
                };
            }

            // The value uses the effective rate when gRed exists and the full rate otherwise. With
            // vBC 1000, Round(0.04 × 1000 / 100, 2) = 0.40, or 1.00 without the reduction.
            gIBSUF.vIBSUF = MathUtils.Round((gIBSUF?.gRed?.pAliqEfet ?? gIBSUF.pIBSUF) * ibsCbsArgs.vBC / 100M, 2);

            return gIBSUF;
        }

        /// <summary>
        /// Same steps as the state group, applied to the municipal rate. Both use the same
        /// pRedAliqIBS.
        /// </summary>
        private InformacoesIbs.gIBSMun CreategIBSMun(IbsCbsArgs ibsCbsArgs)
        {
            var gIBSMun = new InformacoesIbs.gIBSMun();

            gIBSMun.pIBSMun = ibsCbsArgs.pIBSMun;

            if (ibsCbsArgs.pRedAliqIBS > decimal.Zero)
            {
                decimal pItemAliqEfet = gIBSMun.pIBSMun * (100M - ibsCbsArgs.pRedAliqIBS) / 100M;
                gIBSMun.gRed = new gRed()
                {
                    pRedAliq = ibsCbsArgs.pRedAliqIBS,
                    pAliqEfet = pItemAliqEfet
                };
            }

            // Rounded to two places separately from the state value, so vIBS sums two rounded
            // amounts.
            gIBSMun.vIBSMun = MathUtils.Round((gIBSMun?.gRed?.pAliqEfet ?? gIBSMun.pIBSMun) * ibsCbsArgs.vBC / 100M, 2);

            return gIBSMun;
        }

        /// <summary>
        /// Same steps again, using the CBS rate and its own reduction percentage pRedAliqCBS.
        /// </summary>
        private InformacoesCbs.gCBS CreategCBS(IbsCbsArgs ibsCbsArgs)
        {
            var gCBS = new InformacoesCbs.gCBS();

            gCBS.pCBS = ibsCbsArgs.pCBS;

            if (ibsCbsArgs.pRedAliqCBS > decimal.Zero)
            {
                decimal pItemAliqEfet = gCBS.pCBS * (100M - ibsCbsArgs.pRedAliqCBS) / 100M;
                gCBS.gRed = new gRed()
                {
                    pRedAliq = ibsCbsArgs.pRedAliqCBS,
                    pAliqEfet = pItemAliqEfet
                };
            }

            // For example, pCBS 0.9 with no reduction and vBC 1000 gives Round(0.9 × 1000 / 100,
            // 2) = 9.00.
            gCBS.vCBS = MathUtils.Round((gCBS?.gRed?.pAliqEfet ?? gCBS.pCBS) * ibsCbsArgs.vBC / 100M, 2);

            return gCBS;
        }

        /// <summary>
        /// Always returns an object. gMonoRet is set only for the three listed classification codes
        /// and stays null for any other.
        /// </summary>
        private gIBSCBSMono CreategIBSCBSMono(IbsCbsArgs ibsCbsArgs)
        {
            var gIBSCBSMono = new gIBSCBSMono();

            if (CollectionUtils.In(ibsCbsArgs.cClassTrib, "620004", "620005", "620006"))
            {
                // Takes the first ICMS61 already in the side list. If none was added before this
                // call, the quantity is 0 and both computed values are 0.
                var secBaiten = _ICMSBasicos.FirstOrDefault(i => i is ICMS61) as ICMS61;
                decimal qBCMonoRet = secBaiten?.qBCMonoRet ?? 0;

                // The ad rem fields reuse pIBSUF and pCBS as given. For example, with a quantity
                // of 100 and pIBSUF 0.1, vIBSMonoRet is Round(0.1 × 100 / 100, 2) = 0.10.
                var gMonoRetUsoOficial = new gMonoRet
                {
                    qBCMonoRet = qBCMonoRet,
                    adRemIBSRet = ibsCbsArgs.pIBSUF,
                    vIBSMonoRet = MathUtils.Round(ibsCbsArgs.pIBSUF * qBCMonoRet / 100, 2),
                    adRemCBSRet = ibsCbsArgs.pCBS,
                    vCBSMonoRet = MathUtils.Round(ibsCbsArgs.pCBS * qBCMonoRet / 100, 2)
                };

                gIBSCBSMono.gMonoRet = gMonoRetUsoOficial;
            }

            return gIBSCBSMono;
        }

        /// <summary>
        /// Builds the three subgroups from the same arguments and the same vBC, then assembles the
        /// full value group.
        /// </summary>
        private gIBSCBS CreategIBSCBS(IbsCbsArgs ibsCbsArgs)
        {
            gIBSCBS gIBSCBS = new gIBSCBS();
            var gIBSUF = CreategIBSUF(ibsCbsArgs);
            var gIBSMun = CreategIBSMun(ibsCbsArgs);
            var gCBS = CreategCBS(ibsCbsArgs);

            // vIBS is the sum of the two rounded IBS values only. CBS stays in its own group and
            // is not added in.
            decimal vIBS = gIBSUF.vIBSUF + gIBSMun.vIBSMun;

            gIBSCBS.vBC = ibsCbsArgs.vBC;
            gIBSCBS.vIBS = vIBS;
            gIBSCBS.gIBSUF = gIBSUF;
            gIBSCBS.gIBSMun = gIBSMun;
            gIBSCBS.gCBS = gCBS;

            return gIBSCBS;
        }

        /// <summary>
        /// Creates one IBS/CBS entry per call. Repeated calls add more entries rather than
        /// replacing earlier ones.
        /// </summary>
        public void AddIbsCbs(IbsCbsArgs ibsCbsArgs)
        {
            IBSCBS IBSCBS = new IBSCBS();

            // The enum lookup reads the raw string, while the switch below matches on that same
            // string, so both must use the exact same code text.
            var cst = EnumUtils.GetEnumByValue<CST>(ibsCbsArgs.cst);

            IBSCBS.CST = cst;
            IBSCBS.cClassTrib = ibsCbsArgs.cClassTrib;

            // The IBS/CBS code is switched on as a string. Codes 400 and 410 carry no value group,
            // 620 gets the monophase group, and every other code gets the full computed
            // group.
            switch (ibsCbsArgs.cst)
            {
                case "400":
                case "410":
                    break;
                case "620": 
                    // Code 620 gets its monophase group from CreategIBSCBSMono.
                    IBSCBS.gIBSCBSMono = CreategIBSCBSMono(ibsCbsArgs);
                    break;

                default:
                    var gIBSCBS = CreategIBSCBS(ibsCbsArgs);
                    IBSCBS.gIBSCBS = gIBSCBS;
                    break;
            }

            // The typed Add puts the entry in _IBSCBList, which the getters and the Has methods
            // depend on.
            Add(IBSCBS);
        }
    }
}

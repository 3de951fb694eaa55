/*
 * Carries the value totals of an NF-e as decimal properties, one class per group: ICMS totals,
 * ISSQN service totals and tax withholdings.
 */
namespace Veltatec.NFe.Business.BusinessArgs.InfNFeTotalIcms
{
    /// <summary>
    /// Totais do ICMS da NF-e (grupo ICMSTot).
    /// </summary>
    public class InfNFeTotalIcmsArgs
    {
        public decimal vBC { get; set; }
        public decimal vICMS { get; set; }
        public decimal vICMSDeson { get; set; }
        /// <summary>
        /// Nullable totals may be left unset, while the non-nullable ones are always present and
        /// are 0 when never assigned.
        /// </summary>
        public decimal? vFCPUFDest { get; set; }
        public decimal? vICMSUFDest { get; set; }
        public decimal? vICMSUFRemet { get; set; }
        public decimal vFCP { get; set; }
        public decimal vBCST { get; set; }
        public decimal vST { get; set; }
        public decimal vFCPST { get; set; }
        public decimal vFCPSTRet { get; set; }
        /// <summary>
        /// The six monophasic quantity and value totals are nullable, so they can stay unset when
        /// nothing fills them.
        /// </summary>
        public decimal? qBCMono { get; set; }
        public decimal? vICMSMono { get; set; }
        public decimal? qBCMonoReten { get; set; }
        public decimal? vICMSMonoReten { get; set; }
        public decimal? qBCMonoRet { get; set; }
        public decimal? vICMSMonoRet { get; set; }
        public decimal vProd { get; set; }
        public decimal vFrete { get; set; }
        public decimal vSeg { get; set; }
        public decimal vDesc { get; set; }
        public decimal vII { get; set; }
        public decimal vIPI { get; set; }
        public decimal vIPIDevol { get; set; }
        public decimal vPIS { get; set; }
        public decimal vCOFINS { get; set; }
        public decimal vOutro { get; set; }
        public decimal vNF { get; set; }
        /// <summary>
        /// vTotTrib is nullable, unlike vNF, so it can be left out.
        /// </summary>
        public decimal? vTotTrib { get; set; }
    }

    /// <summary>
    /// Totais do ISSQN (grupo ISSQNtot).
    /// </summary>
    public class InfNFeTotalIssqnArgs
    {
        /// <summary>
        /// Every ISSQN total is nullable, so each one can stay unset.
        /// </summary>
        public decimal? vServ { get; set; }
        public decimal? vBC { get; set; }
        public decimal? vISS { get; set; }
        public decimal? vPIS { get; set; }
        public decimal? vCOFINS { get; set; }
    }

    /// <summary>
    /// Retenções de tributos (grupo retTrib).
    /// </summary>
    public class InfNFeTotalRetTribArgs
    {
        /// <summary>
        /// All withholding totals are nullable and remain unset unless assigned.
        /// </summary>
        public decimal? vRetPIS { get; set; }
        public decimal? vRetCOFINS { get; set; }
        public decimal? vRetCSLL { get; set; }
        public decimal? vBCIRRF { get; set; }
        public decimal? vIRRF { get; set; }
        public decimal? vBCRetPrev { get; set; }
        public decimal? vRetPrev { get; set; }
    }
}

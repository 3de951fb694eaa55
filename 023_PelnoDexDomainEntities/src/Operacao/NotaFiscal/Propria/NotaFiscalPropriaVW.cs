/*
 * Extends the own-invoice entity with three columns read from a database view whose SQL is named
 * by the Resource setting: a nullable sale code, a flag for a referenced own invoice, and a flag
 * for a missing protocol.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "VwOpr_NotaFiscalPropria", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalPropria.sql")]
    public class NotaFiscalPropriaVW : NotaFiscalPropriaVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Nullable, so rows without a linked sale come back with no value instead of zero.
        /// </summary>
        [Column(Name = "cVenda", Header = "cVenda", IsNullable = true)]
        public double? Venda { get; set; }
        
        [Column(Name = "HasNotaPropriaReferenciada", Header = "NF Referenciada?")]
        public bool HasNotaPropriaReferenciada { get; set; }

        [Column(Name = "SemProtocolo", Header = "Sem Protocolo?")]
        public bool SemProtocolo { get; set; }
    }
}

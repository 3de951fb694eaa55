/*
 * Extends the invoice item mapping with the quantity not yet returned, and reads the rows from a
 * view defined in an embedded SQL resource.
 */
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "VwOpr_NotaFiscalPropriaItemNaoDevolvido", Description = "View de Notas Fiscais Próprias", IsView = true, Resource = "View.VwOpr_NotaFiscalPropriaItemNaoDevolvido.sql")]
    public class NotaFiscalPropriaItemNaoDevolvidoVW : NotaFiscalPropriaItemVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Filled by the view's SQL; the class itself never computes it.
        /// </summary>
        [Column(Name = "QuantidadeNaoDevolvida", Header = "QuantidadeNaoDevolvida")]
        public decimal QuantidadeNaoDevolvida { get; set; }
    }
}

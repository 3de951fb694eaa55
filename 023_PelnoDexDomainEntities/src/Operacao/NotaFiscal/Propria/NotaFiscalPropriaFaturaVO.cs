/*
 * Maps the installments (faturas) of an own-issued invoice, each with a description, due date and
 * amount, and keyed by the invoice plus a generated Id. A second class reuses the same mapping to
 * read the rows through a database view loaded from an embedded SQL resource.
 */
using System;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Domain.Contracts.Contracts.Persistence;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria
{
    [Table(Name = "TbOpr_NotaFiscalPropriaFatura", Description = "Tabela de Fatura de Notas Fiscais Próprias")]
    public class NotaFiscalPropriaFaturaVO : PelnoDexPersistableEntity
    {
        [IncrementalKey]
        [Column(Name = "cNotaFiscalPropriaFatura", Header = "Código")]
        public double? Id { get; protected set; }


        /// <summary>
        /// The invoice is a composite key part, so installments are scoped to their invoice.
        /// </summary>
        [CompositeKeyPart]
        [BelongsTo(Name = "Numero", ForeignKey = "Numero", Description = "Nota Fiscal Própria")]
        public NotaFiscalPropriaVO NotaFiscalPropria { get; set; }

        [Column(Name = "Descricao", Header = "Descrição")]
        public string Descricao { get; set; }

        [Column(Name = "Vencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [Column(Name = "Valor", Header = "Valor")]
        public decimal Valor { get; set; }
    }

    /// <summary>
    /// Inherits every column from NotaFiscalPropriaFaturaVO and adds nothing; only the Table
    /// attribute changes, pointing reads to the view defined in the named SQL resource.
    /// </summary>
    [Table(Name = "VwOpr_NotaFiscalPropriaFatura", Description = "View de Faturas de Notas Fiscais Próprias", IsView = true, Resource = "View.VwOpr_NotaFiscalPropriaFatura.sql")]
    public class NotaFiscalPropriaFaturaVW : NotaFiscalPropriaFaturaVO, IPersisted, IManagedEntity
    {

    }

}

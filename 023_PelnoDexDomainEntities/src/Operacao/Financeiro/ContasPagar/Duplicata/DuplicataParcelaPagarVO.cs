/*
 * Maps a duplicata installment in TbFin_DuplicataParcelaPagar, keyed by the overridden
 * DocumentoParcelaPagar link. It adds no data columns of its own.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata
{
    [Table(Name = "TbFin_DuplicataParcelaPagar", Description = "Tabela de Documentos Financeiros")]
    public class DuplicataParcelaPagarVO : DocumentoParcelaPagarImpl
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoParcelaPagar", ForeignKey = "cDocumentoParcelaPagar", Description = "Código da Parcela do Documento", Lazy = true)]
        public override DocumentoParcelaPagarVO DocumentoParcelaPagar { get; set; }

        /// <summary>
        /// The shared cDocumentoContratoPagar column points to the DuplicataContratoPagarVO that
        /// owns this installment.
        /// </summary>
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código da Duplicata", Lazy = true)]
        public DuplicataContratoPagarVO DuplicataContratoPagar { get; set; }
    }
}

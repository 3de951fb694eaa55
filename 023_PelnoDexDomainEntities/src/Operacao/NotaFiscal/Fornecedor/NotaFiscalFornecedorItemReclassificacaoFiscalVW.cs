/*
 * Maps a database view, built from an embedded SQL resource, that pairs a supplier invoice item
 * with a tax reclassification. Both references together form the composite key, so each row is
 * identified by that pair.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;

namespace PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor
{
    [TableAttribute(Name = "VwOpr_NotaFiscalFornecedorItemReclassificacaoFiscal", Description = "View de Notas Fiscais de Fornecedor", IsView = true, Resource = "View.VwOpr_NotaFiscalFornecedorItemReclassificacaoFiscal.sql")]
    public class NotaFiscalFornecedorItemReclassificacaoFiscalVW : PelnoDexEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cNotaFiscalFornecedorItem", ForeignKey = "cNotaFiscalFornecedorItem")]
        public NotaFiscalFornecedorItemVO NotaFiscalPropriaItem { get; set; }

        [CompositeKeyPart]
        [BelongsTo(Name = "cReclassificacaoFiscal", ForeignKey = "cReclassificacaoFiscal")]
        public ReclassificacaoFiscalVO ReclassificacaoFiscal { get; set; }
    }
}

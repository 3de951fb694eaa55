/*
 * Maps a duplicata contract row in TbFin_DuplicataContratoPagar. The row holds only its key, the
 * link to a DocumentoContratoPagarVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata
{
    [Table(Name = "TbFin_DuplicataContratoPagar", Description = "Tabela de Documentos Financeiros")]
    public class DuplicataContratoPagarVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código da Duplicata", Lazy = true)]
        public DocumentoContratoPagarVO DocumentoContratoPagar { get; set; }
    }
}

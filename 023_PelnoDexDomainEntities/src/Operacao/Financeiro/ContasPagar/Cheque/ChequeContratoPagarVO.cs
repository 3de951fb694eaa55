/*
 * Maps a cheque contract row in TbFin_ChequeContratoPagar. The row holds only its key, the link to
 * a DocumentoContratoPagarVO.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque
{
    [Table(Name = "TbFin_ChequeContratoPagar", Description = "Tabela de Cheques Financeiros")]
    public class ChequeContratoPagarVO : PelnoDexPersistableEntity
    {
        [CompositeKeyPart]
        [BelongsTo(Name = "cDocumentoContratoPagar", ForeignKey = "cDocumentoContratoPagar", Description = "Código do Cheque", Lazy = true)]
        public DocumentoContratoPagarVO DocumentoContratoPagar { get; set; }
    }
}

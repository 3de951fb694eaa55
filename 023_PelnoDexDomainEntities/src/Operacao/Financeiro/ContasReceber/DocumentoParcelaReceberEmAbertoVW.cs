/*
 * Maps the VwFin_DocumentoParcelaReceberEmAberto database view onto DocumentoParcelaReceberVO, so
 * rows of the view reuse that class's properties unchanged; the Table attribute marks it as a view
 * and names the SQL resource script behind it.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Domain.Contracts.Contracts.Persistence;

    /// <summary>
    /// View de Parcelas de Documento Financeiro à Receber em Aberto
    /// </summary>
    [Table(Name = "VwFin_DocumentoParcelaReceberEmAberto",
        Description = "View de Parcelas de Documento Financeiro à Receber em Aberto",
        IsView = true,
        Resource = "View.VwFin_DocumentoParcelaReceberEmAberto.sql")]
    public class DocumentoParcelaReceberEmAbertoVW : DocumentoParcelaReceberVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Parameterless and empty, so every field starts from what the DocumentoParcelaReceberVO
        /// constructor sets.
        /// </summary>
        public DocumentoParcelaReceberEmAbertoVW()
        {
        }
    }
}

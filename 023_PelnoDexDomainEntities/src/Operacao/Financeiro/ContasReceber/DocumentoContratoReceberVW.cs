/*
 * Maps the VwFin_DocumentoContratoReceber database view onto a class whose properties all come
 * from DocumentoContratoReceberVO; the class adds only the Table mapping, which flags it as a view
 * and names its SQL resource script, plus the persistence interfaces.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Domain.Contracts.Contracts.Persistence;

    /// <summary>
    /// View de Documentos Financeiros à Receber
    /// </summary>
    [Table(Name = "VwFin_DocumentoContratoReceber",
        Description = "View de Documentos Financeiros à Receber",
        IsView = true,
        Resource = "View.VwFin_DocumentoContratoReceber.sql")]
    public class DocumentoContratoReceberVW : DocumentoContratoReceberVO, IPersisted, IManagedEntity
    {
        /// <summary>
        /// Adds no setup of its own, so a new instance holds whatever the
        /// DocumentoContratoReceberVO constructor sets.
        /// </summary>
        public DocumentoContratoReceberVW()
        {
        }
    }
}

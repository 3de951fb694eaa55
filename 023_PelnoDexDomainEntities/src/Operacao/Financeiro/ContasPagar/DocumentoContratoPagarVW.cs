/*
 * Reuses every mapped member of DocumentoContratoPagarVO but reads it from a database view defined
 * by a named SQL resource script, and adds IPersisted and IManagedEntity.
 */
using System.Diagnostics.CodeAnalysis;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar
{
    [Table(Name = "VwFin_DocumentoContratoPagar", Description = "View de Documentos Financeiros à Pagar", IsView = true, Resource = "View.VwFin_DocumentoContratoPagar.sql")]
    public class DocumentoContratoPagarVW : DocumentoContratoPagarVO, IPersisted, IManagedEntity
    {
    }
}

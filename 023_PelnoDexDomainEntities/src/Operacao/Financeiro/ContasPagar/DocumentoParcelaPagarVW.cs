/*
 * Maps the VwFin_DocumentoParcelaPagar view onto DocumentoParcelaPagarVO's properties. It also
 * declares IPersisted and IManagedEntity but adds no members of its own.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts.Persistence;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar
{
    [Table(Name = "VwFin_DocumentoParcelaPagar", Description = "View de Parcelas de Documento Financeiro â Pagar", IsView = true, Resource = "View.VwFin_DocumentoParcelaPagar.sql")]
    public class DocumentoParcelaPagarVW : DocumentoParcelaPagarVO, IPersisted, IManagedEntity
    {
    }
}

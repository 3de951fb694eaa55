/*
 * Binds an entity with no properties of its own to the view VwOpr_Operacao, whose SQL comes from
 * the named resource.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Generic
{
    [Table(Name = "VwOpr_Operacao", Description = "View de Operações", 
           IsView = true, Resource = "View.VwOpr_Operacao.sql")]
    public class OperacaoVW : PelnoDexPersistableEntity
    {
    }
}

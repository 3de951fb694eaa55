/*
 * Maps the VwFin_DuplicataParcelaPagar view onto every DuplicataParcelaPagarVO property. The
 * view's SQL comes from the named resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Duplicata
{
    [Table(Name = "VwFin_DuplicataParcelaPagar", Description = "Tabela de Documentos Financeiros", IsView = true, Resource = "View.VwFin_DuplicataParcelaPagar.sql")]
    public class DuplicataParcelaPagarVW : DuplicataParcelaPagarVO
    {

    }
}

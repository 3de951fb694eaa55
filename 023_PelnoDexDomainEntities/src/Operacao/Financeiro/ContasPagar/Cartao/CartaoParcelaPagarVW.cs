/*
 * Maps the VwFin_CartaoParcelaPagar view onto every CartaoParcelaPagarVO property. The view's SQL
 * comes from the named resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cartao
{
	[Table(Name = "VwFin_CartaoParcelaPagar", Description = "Tabela de Documentos Financeiros", IsView = true, Resource = "View.VwFin_CartaoParcelaPagar.sql")]
	public class CartaoParcelaPagarVW : CartaoParcelaPagarVO
	{

	}
}

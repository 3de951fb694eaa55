/*
 * Maps the VwFin_BoletoParcelaPagar view onto every BoletoParcelaPagarVO property. The view's SQL
 * comes from the named resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Boleto
{
	[Table(Name = "VwFin_BoletoParcelaPagar", Description = "Tabela de Documentos Financeiros", IsView = true, Resource = "View.VwFin_BoletoParcelaPagar.sql")]
	public class BoletoParcelaPagarVW : BoletoParcelaPagarVO
	{
	}
}

/*
 * Maps the VwFin_ChequeParcelaPagar view onto every ChequeParcelaPagarVO property. The view's SQL
 * comes from the named resource.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar.Cheque
{
	[Table(Name = "VwFin_ChequeParcelaPagar", Description = "Tabela de Documentos Financeiros", IsView = true, Resource = "View.VwFin_ChequeParcelaPagar.sql")]
	public class ChequeParcelaPagarVW : ChequeParcelaPagarVO
	{
	}
}

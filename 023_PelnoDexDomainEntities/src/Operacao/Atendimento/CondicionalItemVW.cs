/*
 * Maps the view VwOpr_CondicionalItem, read from the embedded SQL resource, as a
 * CondicionalItemVO. It adds the item's total quantity, net unit value and its confirmed, returned
 * and total values. All of these come from the view's SQL, not from this class.
 */
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "VwOpr_CondicionalItem", Description = "View de Condicional Item", IsView = true, Resource = "View.VwOpr_CondicionalItem.sql")]
	public class CondicionalItemVW : CondicionalItemVO
	{
		/// <summary>
		/// Declared with Scale = 4, like the inherited quantity columns.
		/// </summary>
		[Column(Name = "QuantidadeTotal", Header = "Qtd. Total", Description = "Quantidade Total", Scale = 4)]
		public decimal QuantidadeTotal { get; set; }
		
		[Column(Name = "ValorUnitarioLiquido", Header = "Vlr Un. Liquido", Description = "Valor Unitário Líquido")]
		public decimal ValorUnitarioLiquido { get; set; }
		
		[Column(Name        = "ValorDevolvido",
				Header      = "Valor Devolvido",
				Description = "Valor Devolvido")]
		public decimal ValorDevolvido { get; set; }

		[Column(Name        = "ValorConfirmado",
				Header      = "Valor Confirmado",
				Description = "Valor Confirmado")]
		public decimal ValorConfirmado { get; set; }

		[Column(Name = "ValorTotal", Header = "Valor Total", Description = "Valor Total")]
		public decimal ValorTotal { get; set; }
	}
}

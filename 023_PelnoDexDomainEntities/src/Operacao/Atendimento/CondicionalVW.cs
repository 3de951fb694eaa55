/*
 * Maps the read-only view VwOpr_Condicional, read from the embedded SQL resource. It gives values
 * and quantities per CondicionalVO, split into confirmed, returned and remaining. Condicional is
 * the only composite key part, so the view's SQL must yield at most one row per condicional.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
    [Table(Name = "VwOpr_Condicional", Description = "Tabela de Condicional", IsView = true, Resource = "View.VwOpr_Condicional.sql")]
    public class CondicionalVW : PelnoDexEntity
    {
		[CompositeKeyPart, BelongsTo(Name = "cCondicional", ForeignKey = "cCondicional")]
		public CondicionalVO Condicional { get; set; }
		
		[Column(Name = "ValorDevolvido", Header = "Valor Devolvido", Description = "Valor Devolvido")]
		public decimal ValorDevolvido { get; set; }

		[Column(Name = "ValorConfirmado", Header = "Valor Confirmado", Description = "Valor Confirmado")]
		public decimal ValorConfirmado { get; set; }

		/// <summary>
		/// ValorRestante appears only at this level; the per-item view CondicionalItemControleVW
		/// exposes QuantidadeRestante but no remaining value.
		/// </summary>
		[Column(Name = "ValorRestante", Header = "Valor Restante", Description = "Valor Restante")]
		public decimal ValorRestante { get; set; }
		
		[Column(Name = "Quantidade", Header = "Código", Description = "Código da Venda")]
		public decimal Quantidade { get; set; }

		[Column(Name        = "QuantidadeConfirmada",
				Header      = "Qtd. Confirmada",
				Description = "Quantidade Confirmada")]
		public decimal QuantidadeConfirmada { get; set; }

		[Column(Name        = "QuantidadeDevolvida",
				Header      = "Qtd. Devolvida",
				Description = "Quantidade Devolvida")]
		public decimal QuantidadeDevolvida { get; set; }

		[Column(Name        = "QuantidadeRestante",
				Header      = "Qtd. Restante",
				Description = "Quantidade Restante")]
		public decimal QuantidadeRestante { get; set; }
    }
}

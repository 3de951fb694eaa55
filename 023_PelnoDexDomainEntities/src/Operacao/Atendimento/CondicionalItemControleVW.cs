/*
 * Maps the read-only view VwOpr_CondicionalItem Controle, read from the embedded SQL resource.
 * Each row pairs a condicional with an atendimento item and gives that item's quantities and
 * values split into confirmed, returned and remaining. Apart from Condicional, every code is
 * exposed as a raw double rather than a BelongsTo reference, so related rows must be fetched by
 * those codes when needed.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "VwOpr_CondicionalItemControle",
		Description = "Tabela de Controle dos Itens de Condicional",
		IsView = true,
		Resource = "View.VwOpr_CondicionalItemControle.sql")]
	public class CondicionalItemControleVW : PelnoDexEntity
	{
		/// <summary>
		/// Condicional and CodAtendimentoItem together form the composite key, so the view's SQL
		/// must not yield two rows with the same pair.
		/// </summary>
		[CompositeKeyPart, BelongsTo(Name = "cCondicional", ForeignKey = "cCondicional", IsNullable = false)]
		public CondicionalVO Condicional { get; set; }

		[CompositeKeyPart, Column(Name        = "cAtendimentoItem",
				Header      = "Atendimento Item",
				Description = "Código do Atendimento Item")]
		public double CodAtendimentoItem { get; set; }

		[Column(Name        = "cAtendimento", Header      = "Atendimento", Description = "Código do Atendimento")]
		public double CodAtendimento { get; set; }

		[Column(Name = "cEmpresa", Header = "Código", Description = "Código da Empresa")]
		public double CodEmpresa { get; set; }

		[Column(Name = "cProdutoEmbalagem", Header = "Produto Embalagem", Description = "Código do Produto Embalagem")]
		public double CodProdutoEmbalagem { get; set; }

		[Column(Name = "Descricao", Header = "Código", Description = "Código da Venda")]
		public string Descricao { get; set; }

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

		/// <summary>
		/// QuantidadeRestante, like the other quantities and values, comes straight from the view's
		/// SQL; nothing in this class derives it from Quantidade, QuantidadeConfirmada or
		/// QuantidadeDevolvida.
		/// </summary>
		[Column(Name        = "QuantidadeRestante",
				Header      = "Qtd. Restante",
				Description = "Quantidade Restante")]
		public decimal QuantidadeRestante { get; set; }

		[Column(Name        = "ValorUnitarioLiquido",
				Header      = "Vlr Un. Liquido",
				Description = "Valor Unitário Líquido")]
		public decimal ValorUnitarioLiquido { get; set; }

		[Column(Name = "ValorTotal", Header = "Valor Total", Description = "Valor Total")]
		public decimal ValorTotal { get; set; }

		[Column(Name = "ValorDevolvido", Header = "Valor Devolvido", Description = "Valor Devolvido")]
		public decimal ValorDevolvido { get; set; }

		[Column(Name = "ValorConfirmado", Header = "Valor Confirmado", Description = "Valor Confirmado")]
		public decimal ValorConfirmado { get; set; }
	}
}

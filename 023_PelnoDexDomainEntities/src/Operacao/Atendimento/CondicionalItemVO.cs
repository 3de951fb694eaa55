/*
 * Maps TbOpr_CondicionalItem. Each row links one AtendimentoItemVO to a CondicionalDevolucaoVO and
 * records how much was confirmed and how much was returned, with an optional timestamp and a
 * confirmation flag. CondicionalItemVW extends it with totals and values taken from a view.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Domain.Entities.Operacao.Atendimento
{
	[Table(Name = "TbOpr_CondicionalItem", Description = "Tabela De Condicional Item")]
	public class CondicionalItemVO : PelnoDexEntity
	{
		[IncrementalKey, Column(Name = "cCondicionalItem", Header = "Código Item", Description = "Código do Item da Condicional")]
		public double? Id { get; protected set; }

		[BelongsTo(Name = "cCondicionalDevolucao", ForeignKey = "cCondicionalDevolucao", Description = "Código do Devolução Condicional")]
		public CondicionalDevolucaoVO CondicionalDevolucao { get; set; }

		[BelongsTo(Name = "cAtendimentoItem", ForeignKey = "cAtendimentoItem", Description = "Código do Atendimento Item")]
		public AtendimentoItemVO AtendimentoItem { get; set; }
		
		/// <summary>
		/// Both quantities are declared with Scale = 4; QuantidadeTotal in CondicionalItemVW uses
		/// the same scale.
		/// </summary>
		[Column(Name = "QuantidadeConfirmada", Header = "Qtd. Confirmada", Description = "Quantidade Confirmada", Scale = 4)]
		public decimal QuantidadeConfirmada { get; set; }
		
		[Column(Name = "QuantidadeDevolvida", Header = "Qtd. Devolvida", Description = "Quantidade Devolvida", Scale = 4)]
		public decimal QuantidadeDevolvida { get; set; }
		
		/// <summary>
		/// DataHora is nullable, so an item row can exist without a recorded time; IsOnlyDatePart =
		/// false keeps the time of day along with the date.
		/// </summary>
		[Index, Column(Name = "DataHora", Header = "Data/Hora", Description = "Data/Hora", IsOnlyDatePart = false,IsNullable = true)]
		public DateTime? DataHora { get; set; }

		[Index, Column(Name = "IsConfirmado", Header = "Confirmado", Description = "Confirmado")]
		public bool IsConfirmado { get; set; }
	}
}

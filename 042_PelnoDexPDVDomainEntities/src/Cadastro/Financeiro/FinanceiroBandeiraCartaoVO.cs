/*
 * Maps a card brand onto TbCad_FinanceiroBandeiraCartao by attributes, with a reference to a
 * FinanceiroRedeCartaoVO through cRedeCartao. DefaultText gives the description, or PdvEntity's
 * text when the description is null.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Contracts;
using System;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro
{
	[Table(Name = "TbCad_FinanceiroBandeiraCartao", Description = "Bandeira de Cartões")]
	public class FinanceiroBandeiraCartaoVO : PdvEntity
	{
		[CompositeKeyPart()]
		[Column(Name = "cBandeiraCartao", Header = "Código")]
		public double? Id { get; set; }

		[Column(Name = "Descricao", Header = "Descrição", IsNullable = false, Length = 40)]
		public string Descricao { get; set; }

		[Column(Name = "Bandeira", Header = "Bandeira", IsNullable = true, Length = 30)]
		public string Bandeira { get; set; }

		/// <summary>
		/// Nullable, so each flag has three states: true, false, or null when unset. The debit and
		/// credit flags are independent, and nothing here stops both from being true.
		/// </summary>
		[Column(Name = "IsDebito", Header = "É Débito?", IsNullable = true)]
		public bool? IsDebito { get; set; }

		[Column(Name = "IsCredito", Header = "É Drédito?", IsNullable = true)]
		public bool? IsCredito { get; set; }

		[BelongsTo(Name = "cRedeCartao", ForeignKey = "cRedeCartao", Lazy = false, IsNullable = true)]
		public FinanceiroRedeCartaoVO RedeCartao { get; set; }

		/// <summary>
		/// O texto padrão da entidade
		/// </summary>
		public override string DefaultText
			=> Descricao ?? base.DefaultText;
	}
}

/*
 * Maps one card installment in TbFin_CartaoParcelaReceber. It extends DocumentoParcelaReceberImpl
 * and overrides that class's installment reference with a mapped link that forms part of the key.
 * Each installment also links back to its card contract and carries an optional network and brand,
 * TEF and credit flags, and two fee figures.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;

	
	[Table(Name="TbFin_CartaoParcelaReceber", Description="Tabela de Parcelas de Cartão Financeiro")]
	public partial class CartaoParcelaReceberVO : DocumentoParcelaReceberImpl
	{	
		#region Relacionamentos
		/// <summary>
		/// Overrides the unmapped base property so the installment document link becomes part of
		/// this row's key.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoParcelaReceber", ForeignKey="cDocumentoParcelaReceber", Description="Código da Parcela do Cartão", Lazy=true)]
		public override DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }
		
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Cartão", Lazy=true)]
		public CartaoContratoReceberVO CartaoContratoReceber { get; set; }

		/// <summary>
		/// The relation is named cRedeCartao but joins on the cOperadoraCartao column.
		/// </summary>
		[BelongsTo(Name="cRedeCartao", ForeignKey="cOperadoraCartao", Description="Código da Rede do Cartao", IsNullable=true)]
		public FinanceiroRedeCartaoVO RedeCartao  { get; set; }

		[BelongsTo(Name="cBandeiraCartao", ForeignKey="cBandeiraCartao", IsNullable=true)]
		public FinanceiroBandeiraCartaoVO BandeiraCartao { get; set; }

		#endregion
		
		#region Atributos
		
		/// <summary>
		/// When unset, IsTEF defaults to false and IsCredito defaults to true.
		/// </summary>
		[Column(Name="IsTEF", Header="TEF?", Default=false)]
		public bool IsTEF {get;set;}

		[Column(Name="IsCredito", Header="Crédito?", Default=true)]
		public bool IsCredito{get;set;}

		/// <summary>
		/// Both TaxaCartao and TaxaCartaoValor default to zero, and nothing here derives one from
		/// the other.
		/// </summary>
		[Column(Name="TaxaCartao", Header="Taxa", Default= 0)]
		public decimal TaxaCartao {get;set;}

		[Column(Name="TaxaCartaoValor", Header="Taxa Valor", Default= 0)]
		public decimal TaxaCartaoValor {get;set;}

		#endregion
	}
	
}

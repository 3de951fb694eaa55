/*
 * Maps a card record in TbFin_CartaoContratoReceber that belongs to a receivable contract
 * document. It adds an optional bank, agency, account, authorization number and NSU/document
 * number, and any of these may stay empty. The card brand reference here is marked obsolete.
 * CartaoParcelaReceberVO carries its own brand for each installment.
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
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
	using PelnoDex.Domain.Entities.Cadastro.CRM;
	
	[Table(Name="TbFin_CartaoContratoReceber", Description="Tabela de Cartões Financeiros")]
	public partial class CartaoContratoReceberVO : PelnoDexPersistableEntity
	{	
		#region Relacionamentos
		/// <summary>
		/// Key part: each card row is identified by the contract document it belongs to.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Cartão", Lazy=true)]
		public DocumentoContratoReceberVO DocumentoContratoReceber { get; set; }

		/// <summary>
		/// Obsolete makes the compiler warn wherever this property is used. The column is still
		/// mapped and nullable.
		/// </summary>
		[Obsolete]
		[BelongsTo(Name="cBandeiraCartao", ForeignKey="cBandeiraCartao", Description="Código da Bandeira do Cartao", IsNullable=true)]
		public FinanceiroBandeiraCartaoVO BandeiraCartao  { get; set; }

        /// <summary>
        /// Optional bank, mapped as nullable.
        /// </summary>
        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Banco da Conta Bancária", IsNullable = true, Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

		#endregion
		
		#region Atributos

		/// <summary>
		/// Agency and account accept null, are limited to 20 characters and default to an empty
		/// string.
		/// </summary>
		[Column(Name="Agencia", Header="Agência", Description="Descrição da Agência da Conta Bancária", IsNullable=true, Length=20, Default="")]
		public string Agencia { get; set; }
		
		[Column(Name="NumeroConta", Header="Número da Conta", Description="Descrição do Número da Conta Bancária", IsNullable=true, Length=20, Default="")]
		public string NumeroConta { get; set; }
		
		/// <summary>
		/// Optional authorization number, with no length given in the mapping.
		/// </summary>
		[Column(Name="NumeroAutorizacao", Header="Número de Autorização", Description="Número de Autorizacao", IsNullable=true)]
		public string NumeroAutorizacao {get;set;}

		[Column(Name="NumeroDoc", Header="NSU/Doc", IsNullable=true)]
		public string NumeroDoc {get;set;}

		#endregion
	}
	
}

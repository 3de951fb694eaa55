/*
 * Maps one cheque installment in TbFin_ChequeParcelaReceber. The installment link, overridden from
 * DocumentoParcelaReceberImpl, becomes a key part, and the row adds its cheque contract, a bank
 * and the cheque's own data. Unlike the card contract, bank, agency and account are not marked
 * nullable here. The cheque number is required, while drawer, tax id and phone are optional.
 */
namespace PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cheque
{
	using System;
	using System.ComponentModel;	

	using Veltatec.Data.Framework.Attributes;
	using Veltatec.Data.Framework.SqlCommand;


	using PelnoDex.Domain.Contracts;
	using PelnoDex.Domain.Entities.Cadastro.Financeiro;
	using PelnoDex.Domain.Entities.Cadastro.Tabelas;
	using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;

	
	[Table(Name="TbFin_ChequeParcelaReceber", Description="Tabela de Parcelas de Cheque Financeiro")]
	public partial class ChequeParcelaReceberVO : DocumentoParcelaReceberImpl
	{	
		#region Relacionamentos
		/// <summary>
		/// Key part that overrides the unmapped base property.
		/// </summary>
		[CompositeKeyPart]
		[BelongsTo(Name="cDocumentoParcelaReceber", ForeignKey="cDocumentoParcelaReceber", Description="Código da Parcela do Cheque", Lazy=true)]
		public override DocumentoParcelaReceberVO DocumentoParcelaReceber { get; set; }
		
		/// <summary>
		/// Links back to the cheque contract through the cDocumentoContratoReceber column.
		/// </summary>
		[BelongsTo(Name="cDocumentoContratoReceber", ForeignKey="cDocumentoContratoReceber", Description="Código do Cheque", Lazy=true)]
		public ChequeContratoReceberVO ChequeContratoReceber { get; set; }

		[BelongsTo(Name="cBanco", ForeignKey="cBanco", Description="Banco da Conta Bancária", Lazy=true)]
		public FinanceiroBancoVO Banco { get; set; }

		#endregion
		
		#region Atributos

		/// <summary>
		/// Limited to 20 characters, with an empty string as the default.
		/// </summary>
		[Column(Name="Agencia", Header="Agência", Description="Descrição da Agência da Conta Bancária", Length=20, Default="")]
		public string Agencia { get; set; }
		
		[Column(Name="NumeroConta", Header="Número da Conta", Description="Descrição do Número da Conta Bancária", Length=20, Default="")]
		public string NumeroConta { get; set; }
		
		/// <summary>
		/// Explicitly non-nullable, so every cheque installment must carry its number.
		/// </summary>
		[Column(Name="NumeroCheque", Header="Número", Description="Número do Cheque", IsNullable=false)]
		public string NumeroCheque {get;set;}

		[Column(Name="Emitente", Header="Emitente", Description="Emitente do Cheque", IsNullable=true)]
		public string Emitente { get; set; }
		
		/// <summary>
		/// Stored as free text; no CPF or CNPJ format is checked here.
		/// </summary>
		[Column(Name="CpfCnpjEmitente", Header="CPF/CNPJ do Emitente", Description="CPF/CNPJ do Emitente do Cheque", IsNullable=true)]
		public string CpfCnpjEmitente { get; set; }
			
		[Column(Name="Fone", Header="Fone", Description="Fone", IsNullable=true)]
		public string Fone { get; set; }

		#endregion
	}
	
}

/*
 * Maps one bank account of a company to the TbCad_FinanceiroContaBancaria table, holding its bank,
 * agency and account number, its Pix key and QR code data, and the credential and certificate
 * columns used for online Pix. Each property carries a Column or BelongsTo attribute that names
 * its database column and, for references, the foreign key it joins on. Empresa is declared
 * required, while the legal-person owner is optional. The bank and owner references are declared
 * Lazy. DefaultText and DefaultTextExpressions build the text that stands for a record from its
 * description and code.
 */
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using System;
using System.Collections.Generic;
using System.Data;
using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
	/// <summary>
	///  Entidade de mapeamento da tabela "TbCad_FinanceiroContaBancaria"
	/// </summary>
	[Table(Name = "TbCad_FinanceiroContaBancaria", Description = "Tabela de Cadastro de Contas Bancária")]
	public class FinanceiroContaBancariaVO: PelnoDexEntity
	{

		/// <summary>
		/// Key column cContaBancaria, declared IncrementalKey. The setter is protected, so only
		/// this class and its subclasses can assign it. The nullable type lets a record without a
		/// key value hold null.
		/// </summary>
		[IncrementalKey]
		[Column(Name="cContaBancaria", Header="Código", Description="Código da Conta Bancária")]
		public double? Id { get; protected set; }

        [Column(Name="Descricao", Header="Descrição", Description="Descrição da Conta Bancária", IsNullable=false, Length=60)]
        public string Descricao { get; set; }

		/// <summary>
		/// Optional link to a legal person through cPessoa. IsNullable allows an account without an
		/// owner.
		/// </summary>
		[BelongsTo(Name = "cPessoa", ForeignKey = "cPessoa", IsNullable = true, Lazy = true)]
		public PessoaJuridicaVO PessoaJuridica { get; set; }

        [BelongsTo(Name = "cBanco", ForeignKey = "cBanco", Description = "Código do Banco", Lazy = true)]
        public FinanceiroBancoVO Banco { get; set; }

        [Column(Name = "Agencia", Header = "Agência", Description = "Descrição da Agência da Conta Bancária", Length = 20)]
        public string Agencia { get; set; }

        [Column(Name="NumeroConta", Header="Número da Conta", Description="Descrição do Número da Conta Bancária", Length=20)]
        public string NumeroConta { get; set; }

        [Column(Name= "OperacaoConta", Header= "Operação da Conta", IsNullable=true)]
        public string OperacaoConta { get; set; }

		/// <summary>
		/// ChavePix holds up to 100 characters and ChavePixQrCode up to 500. Both may be null when
		/// the account has no Pix data.
		/// </summary>
		[Column(Name = "ChavePix", Header = "Chave Pix", Description = "Chave do Pix da Conta Bancária", IsNullable = true, Length = 100)]
		public string ChavePix { get; set; }

		[Column(Name = "ChavePixQrCode", Header = "Chave Pix QR Code", Description = "QR Code da Chave do Pix da Conta Bancária", IsNullable = true, Length = 500)]
		public string ChavePixQrCode { get; set; }

		/// <summary>
		/// ChavePixPadrao and GeraQrCodeEstaticoPix both default to false, so a new row has neither
		/// set unless the saving code sets it.
		/// </summary>
		[Column(Name = "ChavePixPadrao", Header = "Chave Pix Padrão", Description = "Chave Pix Padrão", Default = false)]
		public bool ChavePixPadrao { get; set; }

		[Column(Name = "GeraQrCodeEstaticoPix", Header = "Gera QR Code Estático Pix?", Description = "QR Code Estático?", Default = false)]
		public bool GeraQrCodeEstaticoPix { get; set; }

		[Column(Name="AnaliseSaldo", Header="Análise de Saldo", Description="Análise do Saldo da Conta Bancária")]
        public bool AnaliseSaldo { get; set; }

        /// <summary>
        /// Required owning company through cEmpresa. Unlike the bank and owner references, it is
        /// not declared Lazy.
        /// </summary>
        [BelongsTo(Name= "cEmpresa", ForeignKey= "cEmpresa", Description= "Código da Empresa", IsNullable=false)]
        public EmpresaVO Empresa { get; set; }

        /// <summary>
        /// Indexed flag that defaults to true, so a new account starts active.
        /// </summary>
        [Index]
		[Column(Name = "Ativo", Header = "Ativo", Description = "Verifica se a Conta Bancária está Ativa", Default = true)]
        public bool Ativo { get; set; }

		/// <summary>
		/// The online Pix columns from here through IdeAccountPixApi are all nullable, and the text
		/// ones are capped at 200 characters.
		/// </summary>
		[Column(Name = "ChavePixApi", Header = "Chave Pix Online", Description = "Chave do Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string ChavePixApi { get; set; }

		[Column(Name = "ClientIdPixApi", Header = "Client ID Pix Online", Description = "Client ID Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string ClientIdPixApi { get; set; }

		[Column(Name = "ClientKeyPixApi", Header = "Client Key Pix Online", Description = "Client Key Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string ClientKeyPixApi { get; set; }

		[Column(Name = "ClientSecretIdPixApi", Header = "Client Secret ID Pix Online", Description = "Client Secret ID Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string ClientSecretIdPixApi { get; set; }

		/// <summary>
		/// The certificate and its private key are kept as raw bytes in unbounded binary columns
		/// (IsMax with DbType.Binary). The certificate password is stored apart from them, in
		/// CertificadoSenhaPixApi.
		/// </summary>
		[Column(Name = "CertificadoPixApi", Header = "Certificado Pix Online", Description = "Certificado Pix Online da Conta Bancária", IsNullable = true, IsMax = true, DbType = DbType.Binary)]
		public byte[] CertificadoPixApi { get; set; }

		[Column(Name = "CertificadoChavePrivadaPixApi", Header = "Chave Privada do Certificado Pix Online", Description = "Chave Privada do Certificado Pix Online da Conta Bancária", IsNullable = true, IsMax = true, DbType = DbType.Binary)]
		public byte[] CertificadoChavePrivadaPixApi { get; set; }

		[Column(Name = "CertificadoSenhaPixApi", Header = "Senha do Certificado Pix Online", Description = "Senha do Certificado Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string CertificadoSenhaPixApi { get; set; }

		[Column(Name = "IdeClientPixApi", Header = "Ide Client Pix Online", Description = "Ide Client Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string IdeClientPixApi { get; set; }

		[Column(Name = "IdeAccountPixApi", Header = "Ide Account Pix Online", Description = "Ide Account Pix Online da Conta Bancária", IsNullable = true, Length = 200)]
		public string IdeAccountPixApi { get; set; }

		/// <summary>
		/// Defaults to false and, unlike the Pix columns above it, is not nullable.
		/// </summary>
		[Column(Name = "PermitirApenasPixApi", Header = "Permitir Apenas Pix Online", Description = "Permitir Apenas Pix Online", Default = false)]
		public bool PermitirApenasPixApi { get; set; }

		#region Default

		/// <summary>
		/// Falls back to the base text when Descricao is null, so an account without a description
		/// still yields some text.
		/// </summary>
		public override string DefaultText => Descricao ?? base.DefaultText;
        public override IEnumerable<System.Linq.Expressions.Expression<Func<object>>> DefaultTextExpressions
        {
            get
            {
                // Copies this into a local that the lambdas capture. The returned list holds an
                // expression for Id followed by one for Descricao.
                var entityInstance = this;
                return Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityInstance.Id, () => entityInstance.Descricao);
            }
        }

		#endregion

	}
}

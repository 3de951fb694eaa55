/*
 * Maps a cedente record to its table: its bank account, wallet and agreement data, remittance and
 * return layouts and versions, return movement codes, two report links, and the online boleto API
 * credentials and certificates. Almost everything is data with attribute metadata. The only logic
 * is the display text, taken from the bank description reached through ContaBancaria.Banco with
 * the base entity's text as fallback, plus the matching expression list, Id then that same path.
 * LayoutType names the values used by Layout and LayoutRetorno.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq.Expressions;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

namespace PelnoDex.Domain.Entities.Cadastro.Financeiro
{
    /// <summary>
    /// In each BelongsTo, Name gives the local column and ForeignKey the target key. The Relatorio
    /// pair shows this: both point at cRelatorio through different local columns (cRelatorio and
    /// cRelatorioVenda), so one cedente can reference two separate report rows. ContaBancaria is
    /// the only relation here marked Lazy = true. The credential strings are capped at 200
    /// characters, and the two certificate fields are unbounded binary columns (IsMax with
    /// DbType.Binary).
    /// </summary>
    [Table(Name = "TbCad_FinanceiroCedente", Description = "Tabela de Cadastro de Cedentes")]
    public class FinanceiroCedenteVO : PelnoDexEntity
    {
        /// <summary>
        /// Id da entidade FinanceiroCedente.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cCedente", Header = "Código", Description = "Código do Cedente")]
        public double? Id { get; protected set; }

        /// <summary>
        /// ContaBancaria da entidade.
        /// </summary>
        [BelongsTo(Name = "cContaBancaria", ForeignKey = "cContaBancaria", Description = "Conta Bancária do Cedente", IsNullable = true, Lazy = true)]
        public FinanceiroContaBancariaVO ContaBancaria { get; set; }

        /// <summary>
        /// Carteira da entidade.
        /// </summary>
        [Column(Name = "Carteira", Header = "Carteira", Description = "Número da Carteira", IsNullable = true)]
        public string Carteira { get; set; }

        /// <summary>
        /// CobrancaRegistrada da entidade.
        /// </summary>
        [Column(Name = "CobrancaRegistrada", Header = "Cobrança Registrada?", Description = "Cobrança Registrada?", IsNullable = false, Default = false)]
        public bool CobrancaRegistrada { get; set; }

        /// <summary>
        /// NumeroConvenio da entidade.
        /// </summary>
        [Column(Name = "NumeroConvenio", Header = "Nr. Convênio", Description = "Número do Convênio", IsNullable = true)]
        public string NumeroConvenio { get; set; }

        /// <summary>
        /// Instrucao da entidade.
        /// </summary>
        [Column(Name = "Instrucao", Header = "Instrução", Description = "Instrução", IsNullable = true, Length = 500)]
        public string Instrucao { get; set; }

        /// <summary>
        /// CodigoRemessa da entidade.
        /// </summary>
        [Column(Name = "CodigoRemessa", Header = "Código Remessa", Description = "Código da Remessa do Convênio", IsNullable = false, Default = 1)]
        public int CodigoRemessa { get; set; }

        /// <summary>
        /// DiasProtesto da entidade.
        /// </summary>
        [Column(Name = "DiasProtesto", Header = "Dias para Protesto", IsNullable = false, Default = 0)]
        public int DiasProtesto { get; set; }

        /// <summary>
        /// This is the only return movement code declared non-nullable. Unlike CodigoRemessa and
        /// DiasProtesto, it has no Default in its attribute, so nothing in this class supplies a
        /// value when it is left unset.
        /// </summary>
        [Column(Name = "CodigoRetornoMovimentoLiquidacao", Header = "Código Liquidação", Description = "Código da Liquidação Retorno", IsNullable = false)]
        public string CodigoRetornoMovimentoLiquidacao { get; set; }

        /// <summary>
        /// Optional, like the inclusion-with-protest, alteration and baixa codes that follow. Each
        /// is kept as a string rather than a number, so leading zeros in a code are preserved.
        /// </summary>
        [Column(Name = "CodigoRetornoMovimentoInclusao", Header = "Código Inclusão", Description = "Código da Inclusão Retorno", IsNullable = true)]
        public string CodigoRetornoMovimentoInclusao { get; set; }

        /// <summary>
        /// Has no Description, so only Header describes this column in its metadata.
        /// </summary>
        [Column(Name = "CodigoRetornoMovimentoInclusaoComProtesto", Header = "Código Inclusão Com Protesto", IsNullable = true)]
        public string CodigoRetornoMovimentoInclusaoComProtesto { get; set; }

        /// <summary>
        /// Get or Set CodigoRetornoMovimentoAlteracao
        /// </summary>
        [Column(Name = "CodigoRetornoMovimentoAlteracao", Header = "Código Alteração", Description = "Código da Alteração Retorno", IsNullable = true)]
        public string CodigoRetornoMovimentoAlteracao { get; set; }

        /// <summary>
        /// Get or Set CodigoRetornoMovimentoBaixa
        /// </summary>
        [Column(Name = "CodigoRetornoMovimentoBaixa", Header = "Código Baixa", Description = "Código da Baixa Retorno", IsNullable = true)]
        public string CodigoRetornoMovimentoBaixa { get; set; }

        /// <summary>
        /// Get or Set Layout
        /// </summary>
        [Column(Name = "Layout", Header = "Layout", Description = "Layout da Remessa")]
        public int Layout { get; set; }

        /// <summary>
        /// Get or Set LayoutRetorno
        /// </summary>
        [Column(Name = "LayoutRetorno", Header = "LayoutRetorno", Description = "Layout do Retorno", Default = 0)]
        public int LayoutRetorno { get; set; }

        /// <summary>
        /// Valores de Layout e LayoutRetorno (0 gera o arquivo CNAB240, os demais CNAB400)
        /// </summary>
        public enum LayoutType
        {
            /// <summary>
            /// Zero matches the int default of Layout and the declared Default = 0 of
            /// LayoutRetorno, so a new cedente starts on CNAB240 for both unless set otherwise.
            /// </summary>
            CNAB240 = 0,
            /// <summary>
            /// Layout and LayoutRetorno are plain int, so (int)LayoutType.CNAB400 gives 1. Values
            /// other than 0 and 1 can still be stored, since nothing here restricts the properties
            /// to this enum.
            /// </summary>
            CNAB400 = 1
        }

        /// <summary>
        /// Relatorio da entidade.
        /// </summary>
        [BelongsTo(Name = "cRelatorio", ForeignKey = "cRelatorio", IsNullable = true)]
        public RelatorioVO Relatorio { get; set; }

        /// <summary>
        /// RelatorioVenda da entidade.
        /// </summary>
        [BelongsTo(Name = "cRelatorioVenda", ForeignKey = "cRelatorio", IsNullable = true)]
        public RelatorioVO RelatorioVenda { get; set; }

        /// <summary>
        /// VersaoRemessa .
        /// </summary>
        [Column(Name = "VersaoRemessa", Header = "Versão Remessa", IsNullable = true)]
        public string VersaoRemessa { get; set; }

        /// <summary>
        /// VersaoLoteRemessa .
        /// </summary>
        [Column(Name = "VersaoLoteRemessa", Header = "Versão Lote Remessa", IsNullable = true)]
        public string VersaoLoteRemessa { get; set; }

        /// <summary>
        /// CodigoUltimoNossoNumero .
        /// </summary>
        [Column(Name = "CodigoUltimoNossoNumero", Header = "Código do Último Nosso Número", IsNullable = true)]
        public int? CodigoUltimoNossoNumero { get; set; }

        /// <summary>
        /// HabilitarBoletoApi
        /// </summary>
        [Column(Name = "HabilitarBoletoApi", Header = "Habilitar Boleto Online", Description = "Habilitar Boleto Online do Cedente", Default = false)]
        public bool HabilitarBoletoApi { get; set; }

        /// <summary>
        /// UsarPixBoletoApi
        /// </summary>
        [Column(Name = "UsarPixBoletoApi", Header = "Usar Pix", Description = "Usar Pix Boleto Online do Cedente", Default = false)]
        public bool UsarPixBoletoApi { get; set; }

        /// <summary>
        /// ClientIdBoletoApi
        /// </summary>
        [Column(Name = "ClientIdBoletoApi", Header = "Client ID Boleto Online", Description = "Client ID Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string ClientIdBoletoApi { get; set; }

        /// <summary>
        /// ClientKeyBoletoApi
        /// </summary>
        [Column(Name = "ClientKeyBoletoApi", Header = "Client Key Boleto Online", Description = "Client Key Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string ClientKeyBoletoApi { get; set; }

        /// <summary>
        /// ClientSecretIdBoletoApi
        /// </summary>
        [Column(Name = "ClientSecretIdBoletoApi", Header = "Client Secret ID Boleto Online", Description = "Client Secret ID Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string ClientSecretIdBoletoApi { get; set; }

        /// <summary>
        /// DevKeyBoletoApi
        /// </summary>
        [Column(Name = "DevKeyBoletoApi", Header = "Dev Key Boleto Online", Description = "Dev Key ID Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string DevKeyBoletoApi { get; set; }

        /// <summary>
        /// CertificadoBoletoApi
        /// </summary>
        [Column(Name = "CertificadoBoletoApi", Header = "Certificado Boleto Online", Description = "Certificado Boleto Online do Cedente", IsNullable = true, IsMax = true, DbType = DbType.Binary)]
        public byte[] CertificadoBoletoApi { get; set; }

        /// <summary>
        /// CertificadoChavePrivadaBoletoApi
        /// </summary>
        [Column(Name = "CertificadoChavePrivadaBoletoApi", Header = "Chave Privada do Certificado Boleto Online", Description = "Chave Privada do Certificado Boleto Online do Cedente", IsNullable = true, IsMax = true, DbType = DbType.Binary)]
        public byte[] CertificadoChavePrivadaBoletoApi { get; set; }

        /// <summary>
        /// CertificadoSenhaBoletoApi
        /// </summary>
        [Column(Name = "CertificadoSenhaBoletoApi", Header = "Senha do Certificado Boleto Online", Description = "Senha do Certificado PBoletoix Online do Cedente", IsNullable = true, Length = 200)]
        public string CertificadoSenhaBoletoApi { get; set; }

        /// <summary>
        /// IdeClientBoletoApi
        /// </summary>
        [Column(Name = "IdeClientBoletoApi", Header = "Ide Client Boleto Online", Description = "Ide Client Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string IdeClientBoletoApi { get; set; }

        /// <summary>
        /// IdeCarteiraBoletoApi
        /// </summary>
        [Column(Name = "IdeCarteiraBoletoApi", Header = "Ide Carteira Boleto Online", Description = "Ide Carteira Boleto Online do Cedente", IsNullable = true, Length = 200)]
        public string IdeCarteiraBoletoApi { get; set; }

        /// <summary>
        /// Get the default text of the entity.
        /// </summary>
        public override string DefaultText
        {
            get
            {
                // Each ?. stops at the first null link. If ContaBancaria is null, its Banco is
                // null, or the bank description is null, the result is base.DefaultText; otherwise
                // it is the bank's Descricao. As a result, two cedentes on accounts at the same
                // bank show the same text.
                return ContaBancaria?.Banco?.Descricao ?? base.DefaultText;
            }
        }

        /// <summary>
        /// An IEnumerable representing the expressions to be concatenated as default text for the entity.
        /// </summary>
        public override IEnumerable<Expression<Func<object>>> DefaultTextExpressions
        {
            // A new array and list are built on every read of this property.
            get
            {
                // NOTE: We need a dummy object
                FinanceiroCedenteVO entityInstance = this;

                // The second expression walks ContaBancaria.Banco.Descricao with no null checks.
                // As an expression tree it is only described here, not evaluated, so building the
                // list does not read the account or the bank.
                Expression<Func<object>>[] lambdaExpressionArray = new Expression<Func<object>>[]
				{
                    () => entityInstance.Id,
                    () => entityInstance.ContaBancaria.Banco.Descricao,
				};

                // Returns Id and the bank description, in that order.
                return ExpressionList.New(lambdaExpressionArray);
            }
        }
    }
}

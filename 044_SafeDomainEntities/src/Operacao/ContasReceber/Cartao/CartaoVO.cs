/*
 * Maps the CartaoCredito table, described as card receivables, onto a SafeEntity subclass. Its
 * property set largely mirrors ChequesVO. The card-specific parts are the authorization number,
 * the network and brand codes, the network fee and a link to the sale. The sale is linked through
 * a BelongsTo relation on the Venda foreign key, marked Lazy and IsNullable. The network and brand
 * stay as nullable numeric codes with no linked object.
 */
using System;
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Operacao.Venda;

namespace Safe.Domain.Entities.Operacao.ContasReceber.Cartao
{
    [Table(Name = "CartaoCredito", Description = "Tabela de Contas a receber cartão")]
    public class CartaoVO : SafeEntity
    {
        /// <summary>
        /// IncrementalKey has no GenerationMethod here, unlike the PREFETCH setting in CRCreditoVO.
        /// The protected setter keeps Id from being assigned outside the class hierarchy.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Cod", Description = "Código do Cartão")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Emissao and the other DateTime columns here are non-nullable, so an unset date reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        [Column(Name = "DataEmissao", Header = "Emissão", Description = "Data emissão do cheque")]
        public DateTime Emissao { get; set; }

        [Column(Name = "NumeroDocumento", Header = "Número do Cheque", Length = 30, Default = "", Description = "Numero do cheque")]
        public string NumeroDocumento { get; set; }

        /// <summary>
        /// Valor do cheque
        /// </summary>
        [Column(Name = "Valor", Header = "Valor", Description = "Valor do cheque")]
        public decimal Valor { get; set; }

        /// <summary>
        /// Vencimento do cheque
        /// </summary>
        [Column(Name = "DataVencimento", Header = "Vencimento", Length = 80, Description = "Vencimento do cheque")]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Valor do cheque
        /// </summary>
        [Column(Name = "ValorPag", Header = "Valor Pago", Description = "Valor Pago do cheque")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// Situação do cheque
        /// </summary>
        [Column(Name = "Situacao", Header = "Situação", Description = "Situação do cheque")]
        public string Situacao { get; set; }

        /// <summary>
        /// Observação documento
        /// </summary>
        [Column(Name = "Obs", Header = "Observação do Cheque", Description = "Observação documento")]
        public string Observacao { get; set; }

        /// <summary>
        /// Data do Pagamento do documento
        /// </summary>
        [Column(Name = "DataPag", Header = "Data do pagamento do cheque", Description = "Data do Pagamento do documento")]
        public DateTime DataPagamento { get; set; }

        /// <summary>
        /// Centro de Custo do cheque
        /// </summary>
        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo do cheque")]
        public double? CentroCusto { get; set; }

        /// <summary>
        /// Numero da Autorizacao
        /// </summary>
        [Column(Name = "Autorizacao", Header = "Autorização", Description = "Numero da Autorizacao")]
        public string NumeroAutorizacao { get; set; }

        /// <summary>
        /// Venda holds the whole VendaVO object rather than its id, and the relation's foreign key
        /// column is named Venda. IsNullable lets a card row exist without a sale, so code reading
        /// this property must allow for null.
        /// </summary>
        [BelongsTo(Name = "Venda", ForeignKey = "Venda", Header = "Venda", Lazy = true, IsNullable = true)]
        public VendaVO Venda { get; set; }

        /// <summary>
        /// Rede de Cartão
        /// </summary>
        [Column(Name = "OperadoraCartao", Header = "Rede de Cartão", Description = "Rede de Cartão")]
        public double? OperadoraCartao { get; set; }

        /// <summary>
        /// Bandeira de Cartão
        /// </summary>
        [Column(Name = "Bandeira", Header = "Bandeira de Cartão", Description = "Bandeira de Cartão")]
        public double? Bandeira { get; set; }

        /// <summary>
        /// Taxa da Rede
        /// </summary>
        [Column(Name = "TaxaOperadora", Header = "Taxa da Rede", Description = "Taxa da Rede")]
        public decimal TaxaOperadora { get; set; }
    }
}

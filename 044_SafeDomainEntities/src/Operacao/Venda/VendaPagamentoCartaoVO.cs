/*
 * Maps one card payment record onto the CartaoCredito table. A row can point to a sale or a
 * service order, and carries issue and due dates, card network and brand, authorization and
 * document numbers, the amount, the operator fee and a status. It also has a link to a settlement
 * record. There is no logic, only attribute-driven column mapping.
 */
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Enum;
using Safe.Domain.Contracts;
using System;

namespace Safe.Domain.Entities.Operacao.Venda
{
    [Table(Name = "CartaoCredito", Description = "Tabela de Pagamentos de Venda - Cartão Crédito/Débito")]
    public class VendaPagamentoCartaoVO : SafeEntity
    {
        /// <summary>
        /// Generated by NextId. The protected setter leaves it null until then.
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.NextId)]
        [Column(Name = "Cod", Header = "Cod")]
        public double? Id { get; protected set; }
        /// <summary>
        /// Venda and OS are both nullable, so a card record can belong to a sale, a service order,
        /// or neither at this level.
        /// </summary>
        [Column(Name = "Venda", Header = "Venda")]
        public double? Venda { get; set; }
        [Column(Name = "OS", Header = "OS")]
        public double? OS { get; set; }
        /// <summary>
        /// The issue and due dates are non-nullable. They default to DateTime.MinValue unless they
        /// are set.
        /// </summary>
        [Column(Name = "DataEmissao", Header = "Emissão")]
        public DateTime Emissao { get; set; }
        [Column(Name = "DataVencimento", Header = "Vencimento")]
        public DateTime Vencimento { get; set; }
        /// <summary>
        /// CaixaConta reads the column CaixaOrigem. In VendaPagamentoDinheiroVO, the same property
        /// name maps to a different column.
        /// </summary>
        [Column(Name = "CaixaOrigem", Header = "Caixa/Conta")]
        public double? CaixaConta { get; set; }
        [Column(Name = "CentroCusto", Header = "Centro de Custo")]
        public double? CentroCusto { get; set; }
        [Column(Name = "OperadoraCartao", Header = "Código Rede Cartão")]
        public double? RedeCartao { get; set; }
        [Column(Name = "Bandeira", Header = "Código Bandeira Cartão")]
        public double? Bandeira { get; set; }
        [Column(Name = "CartaoCredito", Header = "Descricão do Cartão")]
        public string CartaoCreditoDescricao { get; set; }
        [Column(Name = "Autorizacao", Header = "Nr. Autorização")]
        public string NrAutorizacao { get; set; }
        [Column(Name = "NumeroDocumento", Header = "Nr. Doc.")]
        public string NrDoc { get; set; }
        [Column(Name = "Obs", Header = "Observações", Length = 600)]
        public string Observacoes { get; set; }
        [Column(Name = "Fone", Header = "Fone")]
        public string Fone { get; set; }
        /// <summary>
        /// The header calls this the installment value, so each row carries one installment's
        /// amount.
        /// </summary>
        [Column(Name = "Valor", Header = "Valor da Parcela")]
        public decimal Valor { get; set; }
        /// <summary>
        /// BaixaId holds the settlement code and stays null while the record has none.
        /// </summary>
        [Column(Name = "CodBaixa", Header = "Código da Baixa")]
        public double? BaixaId { get; set; }
        [Column(Name = "TaxaOperadora", Header = "Juros Cartão")]
        public decimal TaxaOperadora { get; set; }
        [Column(Name = "Plano", Header = "Plano de Pagamento")]
        public double? Plano { get; set; }
        /// <summary>
        /// The status is limited to one character.
        /// </summary>
        [Column(Name = "Situacao", Header = "Situação", Length = 1)]
        public string Situacao { get; set; }
        [Column(Name = "Titular", Header = "Titular do Cartão", Length = 50)]
        public string Titular { get; set; }
    }
}

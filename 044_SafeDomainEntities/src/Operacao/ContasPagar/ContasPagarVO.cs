/*
 * One payable document. It holds the supplier as a lazily related object, the document number,
 * issue, due and entry data, an optional cost centre code, and the value with interest, fine and
 * discount. It also holds status and selection marks, collection type and bearer, payment date and
 * amounts, cheque number, notes and user. Each is a separate stored column and the class computes
 * nothing, so balances such as value minus paid must be worked out by callers.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;
using Safe.Domain.Entities.Cadastro.Fornecedor;
using System;

namespace Safe.Domain.Entities.Operacao.ContasPagar
{
    [Table(Name = "ContasPagar", Description = "Tabela de contas a pagar")]
    public class ContasPagarVO : SafeEntity
    {
        /// <summary>
        /// Id is declared IncrementalKey with no GenerationMethod and has a protected setter, so it
        /// is read-only outside the class hierarchy.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Cod", Description = "Código do Documento")]
        public double? Id { get; protected set; }

        /// <summary>
        /// FornecedorSafe is resolved through the Fornecedor column and marked Lazy. The same
        /// column appears as a plain double? in ContasPagarFornecedorVW.
        /// </summary>
        [BelongsTo(Name = "Fornecedor", ForeignKey = "Fornecedor", Description = "Código do Cliente", Lazy = true)]
        public FornecedorSafeVO FornecedorSafe { get; set; }

        [Column(Name = "NumeroDocumento", Description = "Número do Documento", Header = "Emissao", Length = 80)]
        public string NumeroDocumento { get; set; }

        [Column(Name = "Emissao", Description = "Data emissão do Documento", Header = "Emissao")]
        public DateTime Emissao { get; set; }

        [Column(Name = "Vencimento", Description = "Vencimento do documento", Header = "Vencimento", Length = 80)]
        public DateTime Vencimento { get; set; }

        /// <summary>
        /// Digitacao is stored as text of up to 80 characters, not as a DateTime like Emissao and
        /// Vencimento.
        /// </summary>
        [Column(Name = "Digitacao", Description = "Digitação do documento", Header = "Digitacao", Length = 80)]
        public string Digitacao { get; set; }

        [Column(Name = "CentroCusto", Header = "Centro de Custo", Description = "Centro de Custo da contas a receber")]
        public double? CentroCusto { get; set; }

        [Column(Name = "Valor", Description = "Valor do documento", Header = "Valor")]
        public decimal Valor { get; set; }

        [Column(Name = "Juros", Description = "Juros do documento", Header = "Juros")]
        public decimal Juros { get; set; }

        [Column(Name = "Multa", Description = "Multa do documento", Header = "Multa")]
        public decimal Multa { get; set; }

        [Column(Name = "Desconto", Description = "Desconto do documento", Header = "Desconto")]
        public decimal Desconto { get; set; }

        [Column(Name = "DataDesc", Description = "Data do Desconto do documento", Header = "Valor")]
        public DateTime DataDesconto { get; set; }

        [Column(Name = "Situacao", Description = "Situação do documento", Header = "Valor")]
        public string Situacao { get; set; }

        /// <summary>
        /// Marcado is a string here, so callers test its text rather than a boolean. The view
        /// counterpart uses bool.
        /// </summary>
        [Column(Name = "Marcado", Description = "É marcado o documento", Header = "Marcado")]
        public string Marcado { get; set; }

        [Column(Name = "TipoCobranca", Header = "TipoCobranca", Description = "Tipo de Cobrança Centro de Custo da contas a receber")]
        public string TipoCobranca { get; set; }

        [Column(Name = "Portador", Header = "Portador do Centro de Custo", Description = "Portador de Cobrança Centro de Custo da contas a receber")]
        public string Portador { get; set; }

        [Column(Name = "DataPag", Description = "Data do Pagamento do documento", Header = "Data do pagamento")]
        public DateTime DataPagamento { get; set; }

        [Column(Name = "QtdJuros", Description = "Quantidade de Juros do documento", Header = "Quantidade dos juros")]
        public decimal QuantidadeJuros { get; set; }

        /// <summary>
        /// ValorRefaturado and ValorPago map to different columns and are independent of each
        /// other. For example, Valor 300.00 may carry ValorPago 100.00 whatever ValorRefaturado
        /// holds.
        /// </summary>
        [Column(Name = "ValorRefaturado", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorRefaturado { get; set; }

        [Column(Name = "ValorPag", Description = "Valor Refaturado da Parcelas do documento", Header = "Valor Refaturado")]
        public decimal ValorPago { get; set; }

        /// <summary>
        /// NumeroCheque allows 20 characters, the same length as the cheque number in attendance
        /// installments.
        /// </summary>
        [Column(Name = "NCheque", Description = "Numero do Cheque documento", Header = "Numero do cheque", Length = 20)]
        public string NumeroCheque { get; set; }

        [Column(Name = "Obs", Description = "Observação documento", Header = "Observação do Documento")]
        public string Observacao { get; set; }

        [Column(Name = "Usuario", Header = "Usuario", Description = "Usuario da contas a receber")]
        public string Usuario { get; set; }
    }
}

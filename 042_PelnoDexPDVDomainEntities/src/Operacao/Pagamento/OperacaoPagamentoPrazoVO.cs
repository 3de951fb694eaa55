/*
 * Represents a Prazo payment entry built on the generic payment. It adds installment number, count
 * and due date, a required client, a flag about including it in register movements, and a document
 * number.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Pagamento
{
    [Table(Name = "TbOpr_PagamentoPrazo", Description = "Tabela de Pagamentos - Prazo")]
    public class OperacaoPagamentoPrazoVO : OperacaoPagamentoGenericVO
    {
        [IncrementalKey, Column(Name = "cPagamentoPrazo")]
        public override double? Id { get; protected set; }

        [Column(Name = "QtdeParcelas")]
        public int QuantidadeParcelas { get; set; }

        [Column(Name = "Parcela")]
        public int Parcela { get; set; }

        [Column(Name = "Vencimento")]
        public DateTime Vencimento { get; set; }

        [BelongsTo(Name = "cCliente", ForeignKey = "cCliente", IsNullable = false, Lazy = false)]
        public ClienteVO Cliente { get; set; }

        /// <summary>
        /// The column name string is spelled the same as the property, so renaming the property
        /// must leave this Name unchanged.
        /// </summary>
        [Column(Name = "IsInlcuirMovimentacaoRegistradora")]
        public bool IsInlcuirMovimentacaoRegistradora { get; set; }

        [Column(Name = "NumeroDocumento", Length = 80)]
        public String NumeroDocumento { get; set; }
    }
}

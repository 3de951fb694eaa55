using PelnoDex.Business.Enums;
using PelnoDex.Domain.Enums.Financeiro;
using System;


namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    /// <summary>
    /// One line of a receipt breakdown, such as interest, fine or principal, with the date and
    /// status of its source.
    /// </summary>
    public class DetalheRecebimento
    {
        public string PrimaryKey { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataEmissao { get; set; }
        public TimeSpan HoraEmissao { get; set; }
        public string Situacao { get; set; }

        /// <summary>
        /// Código da Pessoa de Vencimento. Pode vir preenchida para o tipo Movimentacao
        /// </summary>
        public double? CodigoPessoa { get; set; }
        /// <summary>
        /// Nome do Pessoa de Vencimento. Pode vir preenchida para o tipo Movimentacao
        /// </summary>
        public string NomePessoa { get; set; }
        /// <summary>
        /// Movement kind. CodigoPessoa and NomePessoa are meaningful mainly for movement entries.
        /// </summary>
        public TipoMovimentacaoFinanceiraEnum Tipo { get; set; }

        /// <summary>
        /// Informa o tipo do documento de pagamento proporcional ao recebimento.
        /// Pode Ser juros, multa ou o principal do documento pago.
        /// </summary>
        public DocumentoTipoEnum TipoDocumentoPago { get; set; }
    }
}

/*
 * Holds one payment's details as settable properties with no logic: description, amount, issue
 * date, issue time, status text, movement type and the type of document paid.
 */
using System;

using PelnoDex.Business.Enums; 
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento
{
    public class DetalhePagamento
    {
        public string PrimaryKey { get; set; }
        public string Descricao { get; set; }
        public Decimal Valor { get; set; }
        public DateTime DataEmissao { get; set; }
        /// <summary>
        /// The issue time is a separate TimeSpan beside DataEmissao, and nothing here merges the
        /// two.
        /// </summary>
        public TimeSpan HoraEmissao { get; set; }
        public string Situacao { get; set; }
        public TipoMovimentacaoFinanceiraEnum Tipo { get; set; }
        public DocumentoTipoEnum TipoDocumentoPago { get; set; }
    }
}

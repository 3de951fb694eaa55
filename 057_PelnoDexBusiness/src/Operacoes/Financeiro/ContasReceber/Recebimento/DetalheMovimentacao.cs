using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System;


namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    /// <summary>
    /// One financial movement line. PrimaryKey may point to either a payable or a receivable.
    /// </summary>
    public class DetalheMovimentacao
    {
        /// <summary>
        /// Chave Primária do Item. Pode significar a Chave Primária da Conta Pagar e Conta Receber
        /// </summary>
        public string PrimaryKey { get; set; }
        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataEmissao { get; set; }
        public TimeSpan HoraEmissao { get; set; }
        public string Situacao { get; set; }
   
        public TipoMovimentacaoFinanceiraEnum Tipo { get; set; }
    }
}

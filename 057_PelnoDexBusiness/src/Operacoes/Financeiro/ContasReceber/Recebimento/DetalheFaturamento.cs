using PelnoDex.Business.Enums;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using System;


namespace PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento
{
    /// <summary>
    /// One billing line, and whether the electronic invoice for it has been generated and
    /// confirmed.
    /// </summary>
    public class DetalheFaturamento
    {
        /// <summary>
        /// Chave Primária do Item. Pode significar a Chave Primária da Conta Pagar e Conta Receber
        /// </summary>
        public string PrimaryKey { get; set; }

        public string Descricao { get; set; }
        public decimal Valor { get; set; }
        public DateTime DataEmissao { get; set; }
        public TimeSpan HoraEmissao { get; set; }
        public PelnoDex.Domain.Enums.Financeiro.FaturamentoTipoEnum Tipo { get; set; }

        /// <summary>
        /// Informa se o documento possui NFE Gerada
        /// </summary>
        public bool IsGerado { get; set; }

        /// <summary>
        /// Informa se a NFe está confirmada e pode ser emitida pelo sefaz
        /// </summary>
        public bool IsConfirmado { get; set; }

    }
}

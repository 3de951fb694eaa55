/*
 * Maps a settled receivable to its own table by extending the receivable entity with a payment
 * date, days overdue, a total value and an optional manager id. It also adds a required operation
 * link, which the attribute says loads eagerly. The class has no logic of its own: the attributes
 * alone describe how each property maps to a column.
 */
using Veltatec.Data.Framework.Attributes;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using System;

namespace PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber
{
    [Table(Name = "TbOpr_FinanceiroContasRecBaixa", Description = "Tabela de Contas Receber - Títulos Baixados")]
    public class FinanceiroContasReceberBaixaVO : FinanceiroContasReceberVO
    {
        [BelongsTo(Name = "cOperacao", ForeignKey = "cOperacao", IsNullable = false, Lazy = false)]
        public OperacaoVO Operacao { get; set; }

        [Column(Name = "Pagamento", Description = "Data pagamento", Header = "Pagamento")]
        public DateTime Pagamento { get; set; }

        [Column(Name = "DiasAtraso", Description = "Quantidade de dias em atraso", Header = "Dias Atraso")]
        public int DiasAtraso { get; set; }

        [Column(Name = "ValorTotal", Description = "Valor total do documento", Header = "Valor Total")]
        public decimal ValorTotal { get; set; }

        /// <summary>
        /// Nullable double, so a row without a manager id reads back as null rather than zero.
        /// </summary>
        [Column(Name = "IdGestor", Header = "Recebimendo ID Gestor", IsNullable = true)]
        public double? IdGestor { get; set; }
    }
}

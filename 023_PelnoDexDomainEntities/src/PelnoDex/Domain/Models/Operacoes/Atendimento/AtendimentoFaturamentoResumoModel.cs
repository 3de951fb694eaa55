using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Domain.Models.Operacoes.Atendimento
{
    // 1. Diagnostico
    // 1.1 Classe que irá conter o resumo do faturamento do atendimento
    public class AtendimentoFaturamentoResumoModel {
        // 2. Especificação
        // 2.1 Tipo de faturamento
        public FaturamentoTipoEnum Tipo { get; set; }
        // 2.2 Valor pago na condição
        public decimal ValorPago { get; set; }
    }
}

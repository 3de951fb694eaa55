/*
 * Carries total, remaining and paid decimal amounts; each settable property starts from its
 * primary-constructor parameter.
 */
namespace PelnoDex.PDV.BusinessArgs;

public class ConcluiPagamentoNaoFiscalBusinessArgs(decimal valorTotal, decimal valorRestante, decimal valorPago) {
    public decimal ValorTotal { get; set; } = valorTotal;

    public decimal ValorRestante { get; set; } = valorRestante;

    public decimal ValorPago { get; set; } = valorPago;
}

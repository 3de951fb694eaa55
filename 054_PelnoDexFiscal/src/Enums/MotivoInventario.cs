/*
 * Inventory reason with five values, 0 to 4, and no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum MotivoInventario {
        FinalPeriodo = 0,
        MudancaTributacao = 1,
        BaixaCadastral = 2,
        RegimePagamento = 3,
        DeterminacaoFiscos = 4,
    }
}

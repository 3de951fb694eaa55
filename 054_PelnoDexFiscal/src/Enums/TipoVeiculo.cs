/*
 * Vessel type: Embarcacao 0 or EmpuradorRebocador 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoVeiculo {
        Embarcacao = 0,
        EmpuradorRebocador = 1
    }
}

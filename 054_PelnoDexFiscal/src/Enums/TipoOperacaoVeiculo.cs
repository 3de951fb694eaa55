/*
 * Vehicle sale operation kinds with five values, 0 to 4.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoOperacaoVeiculo {
        VendaPConcess = 0,
        FaturaDireta = 1,
        VendaDireta = 2,
        VendaDConcess = 3,
        VendaOutros = 4,
    }
}

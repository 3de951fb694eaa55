/*
 * Operation type: entry or acquisition 0, exit or provision 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoOperacao {
        EntradaAquisicao = 0,
        SaidaPrestacao = 1,
    }
}

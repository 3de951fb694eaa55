/*
 * Operation type: entry or acquisition 0, exit or provision 1.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum TipoOperacaoFiscal {
        EntradaAquisicao = 0,
        SaidaPrestacao = 1,
    }
}

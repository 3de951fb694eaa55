/*
 * Physical movement flag: Sim 0, Nao 1.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum MovimentacaoFisicaFiscal {
        Sim = 0,
        Nao = 1,
    }
}

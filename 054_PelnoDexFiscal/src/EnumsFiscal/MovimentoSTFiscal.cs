/*
 * Flag with SemOperacaoST 0 and ComOperacaoST 1.
 */
namespace PelnoDex.Fiscal.EnumsFiscal {
    public enum MovimentoSTFiscal {
        SemOperacaoST = 0,
        ComOperacaoST = 1,
    }
}

/*
 * Int-backed flag: SemOperacaoST 0, ComOperacaoST 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum MovimentoST : int {
        SemOperacaoST = 0,
        ComOperacaoST = 1,
    }
}

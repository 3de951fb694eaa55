/*
 * Document origin with four values, 0 to 3, and no descriptions.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum OrigemDocto {
        PorcessoJudicial = 0,
        ProcessoAdminist = 1,
        PerDcomp = 2,
        Outros = 3,
    }
}

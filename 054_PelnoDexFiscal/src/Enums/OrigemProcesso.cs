/*
 * Process origin with values 0 to 3, Outros at 9, and Nenhum at 10.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum OrigemProcesso {
        Sefaz = 0,
        JusticaFederal = 1,
        JusticaEstadual = 2,
        SecexRFB = 3,
        Outros = 9,
        Nenhum = 10
    }
}

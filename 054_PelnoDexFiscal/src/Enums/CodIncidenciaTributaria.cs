/*
 * Tax incidence regime numbered from 1; zero is not a defined member.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum CodIncidenciaTributaria {
        NaoCumulativo = 1,
        Cumulativo = 2,
        Ambos = 3
    }
}

/*
 * Contribution rate kind numbered from 1: basic (1) or specific (2) rate.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Fiscal.Enums {
    public enum CodTipoContribuicao {
        AliquotaBasica = 1,
        AliquotaEspecifica = 2
    }
}

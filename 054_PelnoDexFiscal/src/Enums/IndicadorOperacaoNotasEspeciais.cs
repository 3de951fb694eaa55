/*
 * Single-member indicator: only Aquisicao is defined, with value 0.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum IndicadorOperacaoNotasEspeciais {
        Aquisicao = 0,
    }
}

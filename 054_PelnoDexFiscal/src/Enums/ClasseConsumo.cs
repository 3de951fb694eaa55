/*
 * Consumption classes with explicit values 0 to 7, contiguous, and no Description attributes.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum ClasseConsumo : int {
        Comercial = 0,
        ConsumoProprio = 1,
        IluminacaoPublica = 2,
        Industrial = 3,
        PoderPublico = 4,
        Residencial = 5,
        Rural = 6,
        ServicoPublico = 7
    }
}

/*
 * Freight nature: negotiable 0 or non-negotiable 1.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum NaturezaFrete {
        Negociavel = 0,
        NaoNegociavel = 1,
    }
}

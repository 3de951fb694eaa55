/*
 * Transport modes with seven contiguous values, 0 to 6, with Outros last.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoTransporte {
        Rodoviario = 0,
        Ferroviario = 1,
        RodoFerroviario = 2,
        Aquaviario = 3,
        Dutoviario = 4,
        Aereo = 5,
        Outros = 6,
    }
}

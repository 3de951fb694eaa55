/*
 * Connection phases with implicit values, Nenhum first at 0.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum TipoLigacao {
        Nenhum,
        Monofasico,
        Bifasico,
        Trifasico
    }
}

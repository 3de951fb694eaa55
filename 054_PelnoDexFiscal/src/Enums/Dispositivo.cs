/*
 * Six device kinds numbered 0 to 5, with no Description attributes.
 */
namespace PelnoDex.Fiscal.Enums {
    public enum Dispositivo {
        FormSeguranca = 0,
        FSDA = 1,
        NFe = 2,
        FormContinuo = 3,
        Blocos = 4,
        JogosSoltos = 5,
    }
}

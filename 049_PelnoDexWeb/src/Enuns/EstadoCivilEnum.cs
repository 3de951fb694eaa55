/*
 * Marital status codes numbered explicitly from 1 to 6, so zero matches none.
 */
namespace PelnoDex.Web.Enuns
{
    public enum EstadoCivilEnum
    {
        Solteiro = 1,
        Casado = 2,
        Viuvo = 3,
        UniaoEstavel = 4,
        Separado = 5,
        Divorciado = 6
    }
}


/*
 * Numbers its five members 1 to 5, leaving 0 unnamed.
 */
namespace PelnoDex.Business.Enums
{
public enum CustomSearchEnum
    {
        Emitidas = 1,
        Recebido,
        VenceHoje,
        Vencer,
        Vencidas
    }
}

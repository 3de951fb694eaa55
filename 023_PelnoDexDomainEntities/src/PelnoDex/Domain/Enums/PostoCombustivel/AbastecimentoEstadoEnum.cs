/*
 * Refuelling states start at 1, so a defaulted value of 0 is none of them.
 */
namespace PelnoDex.Domain.Enums.PostoCombustivel
{
    public enum AbastecimentoEstadoEnum
    {
        Aberto = 1,
        Fechado = 2,
        Afericao = 3,
    }
}

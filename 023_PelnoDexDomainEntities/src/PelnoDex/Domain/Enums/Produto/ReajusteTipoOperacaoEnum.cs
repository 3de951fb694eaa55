/*
 * Adjustment operations numbered 0–2; an unset field reads as Sobrepor.
 */
namespace PelnoDex.Domain.Enums.Produto
{
    public enum ReajusteTipoOperacaoEnum
    {
        Sobrepor = 0,
        Acrescentar = 1,
        Subtrair = 2,
    }
}

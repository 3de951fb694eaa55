/*
 * Two states, 1 and 2; a defaulted field holds 0, which is neither.
 */
namespace PelnoDex.Domain.Enums.Promocao
{
    public enum PromocaoFormaPagamentoEstadoEnum
    {
        Valido = 1,
        Excluido = 2,
    }
}

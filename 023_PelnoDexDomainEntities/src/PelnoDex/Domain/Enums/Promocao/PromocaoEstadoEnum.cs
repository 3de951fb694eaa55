/*
 * Promotion states 1–5; Aguardando is 5 here but 1 in PromocaoItemEstadoEnum, and 0 matches none.
 */
namespace PelnoDex.Domain.Enums.Promocao
{
    public enum PromocaoEstadoEnum
    {
        Aberto = 1,
        Valida = 2,
        Encerrada = 3,
        Cancelada = 4,
        Aguardando = 5,
    }
}

/*
 * Item states 1–5; Aberto is 2 here against 1 in PromocaoEstadoEnum, so casting item Aberto to
 * PromocaoEstadoEnum yields Valida.
 */
namespace PelnoDex.Domain.Enums.Promocao
{
    public enum PromocaoItemEstadoEnum
    {
        Aguardando = 1,
        Aberto = 2,
        Encerrado = 3,
        Cancelado = 4,
        Excluido = 5,
    }
}

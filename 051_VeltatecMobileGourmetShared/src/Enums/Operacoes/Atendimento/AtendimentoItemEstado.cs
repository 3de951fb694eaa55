/*
 * Item states numbered 0 to 2, with each number fixed explicitly.
 */
namespace Veltatec.Mobile.Gourmet.Shared.Enums.Operacoes.Atendimento
{
    public enum AtendimentoItemEstado
    {
        Valido = 0,
        Cancelado = 1,
        Invalido = 2
    }
}

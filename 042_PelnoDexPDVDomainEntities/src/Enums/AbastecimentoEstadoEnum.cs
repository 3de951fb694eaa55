namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a fuel dispensing.
    /// </summary>
    public enum AbastecimentoEstadoEnum
    {
        Aberto = 1,
        Fechado = 2,
        Afericao = 3,
        Pendente = 4,
        EmVenda = 5,
        Liberado = 6,
        Vendido = 7,
        FINALIZADO = 8,
        EmAfericao = Afericao,
    }
}

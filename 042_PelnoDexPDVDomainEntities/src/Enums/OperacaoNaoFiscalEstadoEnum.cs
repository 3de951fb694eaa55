namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// State of a non-fiscal entry (withdrawal, supply, receipt).
    /// </summary>
    public enum OperacaoNaoFiscalEstadoEnum
    {
        Fechada = 0,
        Cancelado = 1,
        Confirmado = 2,
        Iniciado = 3,
        EmAndamento = 4,
        Importado = 5,
        TransmitidoSistemaGestor = 6,
        Encerrado = Fechada,
        Finalizado = Fechada,
        Concluido = Confirmado,
    }
}

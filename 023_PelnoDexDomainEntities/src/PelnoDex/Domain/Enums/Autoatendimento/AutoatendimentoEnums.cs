namespace PelnoDex.Domain.Enums.Autoatendimento
{
    /// <summary>
    /// Estados de uma Autoatendimento
    /// </summary>
    public enum AutoatendimentoEstado
    {
        /// <summary> Estado aberto do Atendimento </summary>
        Aberto = 1,
        /// <summary> Estado finalizado do Atendimento </summary>
        Finalizado = 2,
        /// <summary> Estado de cancelamento do Atendimento </summary>
        Cancelado = 3
    }

    /// <summary>
    /// Estados de um item de um Autoatendimento.
    /// </summary>
    public enum AutoatendimentoItemEstado
    {
        /// <summary> Estado válido de um Atendimento </summary>
        Valido = 0,

        /// <summary> Estado cancelado de um Atendimento </summary>
        Cancelado = 1,

        /// <summary> Estado inválido de um Atendimento </summary>
        Invalido = 2
    }

    /// <summary>
    /// Estados de um item de um Autoatendimento pagamento.
    /// </summary>
    public enum AutoatendimentoPagamentoEstado
    {
        /// <summary> Estado válido de um Atendimento </summary>
        Valido = 0,

        /// <summary> Estado cancelado de um Atendimento </summary>
        Cancelado = 1,

        /// <summary> Estado inválido de um Atendimento </summary>
        Invalido = 2
    }
}

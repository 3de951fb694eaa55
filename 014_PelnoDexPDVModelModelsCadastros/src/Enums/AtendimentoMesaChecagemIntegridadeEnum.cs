namespace PelnoDex.PDV.Model.Enums
{
    /// <summary>
    /// Whether a table/tab attendance may be closed or cancelled. Ok is what the PDV calls an open
    /// order (PedidoAberto): the only state it goes on with.
    /// </summary>
    public enum AtendimentoMesaChecagemIntegridadeEnum
    {
        Ok = 0,
        PedidoAberto = Ok,
        Divergente = 1,
        PassivelDeCancelamento = 2,
        AtendimentoInvalido = 3,
        AtendimentoNoEstadoInvalido = 4,
        AtendimentoComVenda = 5
    }
}

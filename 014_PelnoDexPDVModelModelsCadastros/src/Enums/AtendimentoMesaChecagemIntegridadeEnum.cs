namespace PelnoDex.PDV.Model.Enums
{
    /// <summary>
    /// What the back office found when the PDV asked whether a table attendance may be closed or
    /// cancelled.
    /// </summary>
    public enum AtendimentoMesaChecagemIntegridadeEnum
    {
        Ok = 0,
        PedidoAberto,
        Divergente,
        PassivelDeCancelamento,
        AtendimentoInvalido,
        AtendimentoNoEstadoInvalido,
        AtendimentoComVenda
    }
}

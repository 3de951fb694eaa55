namespace PelnoDex.PDV.Model.Enums
{
    /// <summary>
    /// Where a remote supervisor request stands. The PDV keeps asking while it is a request
    /// (Solicitacao); the back office calls it open (Aberta) or pending (Pendente).
    /// </summary>
    public enum LiberacaoRemotaSupervisorSituacaoEnum
    {
        Solicitacao = 0,
        Autorizada = 1,
        Negada = 2,
        Desconhecida = 3,
        Aberta = Solicitacao,
        Pendente = Solicitacao,
        Aprovada = Autorizada,
    }
}

namespace PelnoDex.PDV.Model.Enums
{
    /// <summary>
    /// The state of a remote supervisor release request.
    /// </summary>
    public enum LiberacaoRemotaSupervisorSituacaoEnum
    {
        Pendente,
        Autorizada,
        Negada
    }
}

namespace Veltatec.Mobile.Gourmet.Web.Enums.Extra
{
    /// <summary>
    /// What WsResult.Extra tells the waiter app about an item it sent: taken, or refused for a
    /// CPF no customer has.
    /// </summary>
    public enum AtendimentoItem
    {
        Sucesso = 0,
        CpfInvalido = 1
    }
}

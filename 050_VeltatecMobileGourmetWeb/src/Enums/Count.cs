namespace Veltatec.Mobile.Gourmet.Web.Enums
{
    /// <summary>
    /// WsResult.Count of a call that failed (one that worked counts what it did).
    /// </summary>
    public enum Count
    {
        ComErro = -1
    }
}

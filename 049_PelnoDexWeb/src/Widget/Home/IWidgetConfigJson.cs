namespace PelnoDex.Web.Widget.Home
{
    /// <summary>
    /// A widget's settings as the user saves them (UsuarioConfigWidgetVO.ConfigJson).
    /// </summary>
    public interface IWidgetConfigJson
    {
    }
}

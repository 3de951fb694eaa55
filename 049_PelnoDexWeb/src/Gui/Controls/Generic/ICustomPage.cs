namespace PelnoDex.Web.Gui.Controls.Generic
{
    /// <summary>
    /// Marks the site's own pages and user controls (CustomPage, CustomUserControl).
    /// </summary>
    public interface ICustomPage
    {
    }
}

namespace PelnoDex.Web.Gui.Web.Pages
{
    public partial class WPReport : WPGenerica
    {
    }
}

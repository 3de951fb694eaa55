namespace Veltatec.Win.UI.Gui.Forms
{
    /// <summary>
    /// Standard window of the system: a framed form with the library's font, keys and centring.
    /// </summary>
    public class FrmPadrao : FrmGenerico
    {
    }
}

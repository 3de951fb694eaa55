#region

using System.Web.UI;
using Ext.Net;

#endregion

namespace PelnoDex.Web.UI.Entity.Controls
{
    /// <summary>
    /// Modal window that opens maximized and cannot be resized or restored.
    /// </summary>
    [ToolboxData("<{0}:PWindow runat=\"server\" />")]
    public class PWindow : Window
    {
        public PWindow()
        {
            Border = false;
            Maximized = true;
            Resizable = false;
            Maximizable = false;
            Modal = true;
            BodyStyle = "background: #FFF;";
        }


        protected override void PageLoadComplete(object sender, System.EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            if (!Page.IsPostBack)
            {
                // Define evento de esconde os autoComplete quando a janela é escondida.
                Listeners.Hide.Handler += "hideAllAutoComplete();";

                // Define evento para focar o primeiro campo editavel da janela.
                Listeners.Show.Handler += "$('#" + ClientID + "').find(':text:not(:disabled, :hidden)').first().focus();";
                // The 100 ms delay lets the content render before the first editable text field is
                // focused.
                Listeners.Show.Delay = 100;
            }

        }

    }
}

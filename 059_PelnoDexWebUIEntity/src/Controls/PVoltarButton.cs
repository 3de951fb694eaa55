/*
 * Button labelled Voltar with its own icon class; its client click handler is the script
 * ControlUtils.GetDestroyParentControl builds from an empty argument.
 */
#region

using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls.Utils;

#endregion

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PVoltarButton runat=\"server\" />")]
    public class PVoltarButton : PButton
    {

        public PVoltarButton()
        {
            Text = "Voltar";
            IconCls = "css-class-btnVoltar";

            Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");
        }
    }
}

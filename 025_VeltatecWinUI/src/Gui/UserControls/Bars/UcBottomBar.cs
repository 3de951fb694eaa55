/*
 * Bottom bar that hides all three inherited buttons, so only buttons given to AddButton show; each
 * one goes through ConfigureButton before the base adds it.
 */
using Veltatec.Util.Lib.Windows.Controls;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class UcBottomBar : ComponentBottomBar
    {
        public UcBottomBar()
        {
            button1.Visible = false;
            button2.Visible = false;
            button3.Visible = false;
        }
        public override void AddButton(PButton button)
        {
            ConfigureButton(button);
            base.AddButton(button);
        }
    }
}

/*
 * Bottom bar with one OK button on button1, using the Alt+O access key and the Confirmar image;
 * the other two buttons are hidden, and GetBtnOk returns button1 for handlers.
 */
using Veltatec.Util.Lib.Windows.Controls;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class UcOkBottomBar : ComponentBottomBar
    {
        public UcOkBottomBar()
        {
            button2.Visible = false;
            button3.Visible = false;
            button1.Text = "&OK";
            button1.Width = 122;
            ConfigureButton(button1, this.GetImgBtnConfirmar());
        }
        public override void AddButton(PButton button)
        {
            ConfigureButton(button);
            base.AddButton(button);
        }
        public PButton GetBtnOk() => button1;
    }
}

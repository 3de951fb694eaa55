/*
 * Bottom bar that shows Confirmar and Cancelar on button1 and button2 and hides button3; the
 * getters expose both buttons so a form can attach handlers.
 */
using Veltatec.Util.Lib.Windows.Controls;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class UcConfirmCancelBottomBar : ComponentBottomBar
    {
        public UcConfirmCancelBottomBar()
        {
            button3.Visible = false;

            // The ampersand makes Alt+C the access key, and Cancelar uses Alt+A so the two keys
            // differ.
            button1.Text = "&Confirmar";
            button1.Width = 122;
            ConfigureButton(button1, GetImgBtnConfirmar());

            button2.Margin = new Padding(5, 0, 0, 0);
            button2.Text = "C&ancelar";
            button2.Width = 122;
            ConfigureButton(button2, GetImgBtnCancelar());
        }
        public override void AddButton(PButton button)
        {
            ConfigureButton(button);
            base.AddButton(button);
        }
        public void AddButton(PButton button, int width)
        {
            ConfigureButton(button);
            base.AddButton(button);
            // Width is set after base.AddButton, so it overrides any width that the base or
            // ConfigureButton gave the button.
            button.Width = width;
        }
        public PButton GetBtnConfirmar()
        {
            return this.button1;
        }
        public PButton GetBtnCancelar()
        {
            return this.button2;
        }
    }
}

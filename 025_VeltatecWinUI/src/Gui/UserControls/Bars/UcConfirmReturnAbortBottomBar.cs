/*
 * Bottom bar that uses all three buttons as Confirmar, Voltar and Abortar, each 122 pixels wide
 * with its image, and exposes them through getters for the owning form's handlers.
 */
using Veltatec.Util.Lib.Windows.Controls;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.UserControls.Bars
{
    public class UcConfirmReturnAbortBottomBar : ComponentBottomBar
    {
        public UcConfirmReturnAbortBottomBar()
        {
            // The access keys are Alt+C, Alt+V and Alt+A, one per button.
            button1.Text = "&Confirmar";
            button1.Width = 122;
            ConfigureButton(button1, GetImgBtnConfirmar());

            button2.Margin = new Padding(5, 0, 0, 0);
            button2.Text = "&Voltar";
            button2.Width = 122;
            ConfigureButton(button2, GetImgBtnVoltar());

            // Abortar reuses the Cancelar image; buttons after the first get a five-pixel left
            // margin as a gap.
            button3.Margin = new Padding(5, 0, 0, 0);
            button3.Width = 122;
            button3.Text = "&Abortar";
            ConfigureButton(button3, GetImgBtnCancelar());
        }
        public override void AddButton(PButton button)
        {
            ConfigureButton(button);
            base.AddButton(button);
        }
        public PButton GetBtnConfirmar()
        {
            return this.button1;
        }
        public PButton GetBtnVoltar()
        {
            return this.button2;
        }
        public PButton GetBtnAbortar()
        {
            return this.button3;
        }
    }
}

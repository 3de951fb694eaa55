/*
 * User control that keeps a rolling list of fueling readings. IniciarProcessoEvento shows the
 * loading image. FinalizarProcessoEvento then hides it and adds an item for the reading, while
 * FinalizarProcessoEventoComErro only hides it. Each public method re-invokes itself on the UI
 * thread when called from another thread.
 */
using Veltatec.Bombas.Monitor.Args;
using Veltatec.Win.UI.Extensions;
using System.Drawing;
using System.Windows.Forms;

namespace Veltatec.Bombas.Monitor.UserControls
{
    public partial class UcAbastecimento : UserControl
    {
        public UcAbastecimento()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Takes the owner's font in regular style before InitComponent builds the top panel's font
        /// from its name. The parameterless constructor skips both steps.
        /// </summary>
        public UcAbastecimento(Control owner) : this()
        {
            Font = new Font(owner.Font, FontStyle.Regular);
            InitComponent();
        }

        private void InitComponent()
        {
            pnlTopo.Font = new Font(this.Font.Name, 9.75f, FontStyle.Regular);
        }

        private void PnlAbastecimento_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2);
        }

        public void FinalizarProcessoEvento(LeituraAbastecimentoEventArgs args)
        {
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the calling thread waits until the UI thread has added
                // the item.
                this.Invoke(new MethodInvoker(() => FinalizarProcessoEvento(args)));
                return;
            }

            imgLoader.Visible = false;

            // Caps the list at nine items. With nine already shown, a tenth reading disposes and
            // removes the oldest one at index 0 first.
            if (pnlAbastecimento.Controls.Count >= 9)
            {
                var control = pnlAbastecimento.Controls[0];
                control.Dispose();
                pnlAbastecimento.Controls.Remove(control);
            }

            var item = UcAbastecimentoItem.New(args.Bico, args.Volume, args.PrecoUnitario, args.TotalPagar, args.Encerrante, args.DataHora);
            pnlAbastecimento.Controls.Add(item);
            pnlAbastecimento.ScrollControlIntoView(item);
        }

        public void IniciarProcessoEvento()
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(IniciarProcessoEvento));
                return;
            }

            imgLoader.Visible = true;
        }

        public void FinalizarProcessoEventoComErro()
        {
            if (InvokeRequired)
            {
                this.Invoke(new MethodInvoker(FinalizarProcessoEventoComErro));
                return;
            }

            imgLoader.Visible = false;
        }
    }
}

/*
 * Lets the user pick where a report is sent, from a list filled with RelatorioDestinoImpressao
 * values. The three shorter overloads fill in the main form as owner and "Cancelar" as the cancel
 * caption, then call the full overload. The full overload shows the dialog and reads the selection
 * back only when the result is OK. The list is filled on Shown and read through GetSelectedItem
 * with the same enum type argument, which keeps filling and reading consistent.
 */
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Report
{
    public class FrmDestinoImpressaoMenu : FrmSelecionaOpcao
    {
        private IContainer components = null;

        public static bool SelecionarDestinoImpressao(
            string btnCancelarText,
            out RelatorioDestinoImpressao? destinoImpressao)
        {
            return SelecionarDestinoImpressao(Global.FrmMain, btnCancelarText, out destinoImpressao);
        }

        public static bool SelecionarDestinoImpressao(out RelatorioDestinoImpressao? destinoImpressao)
        {
            return SelecionarDestinoImpressao(Global.FrmMain, out destinoImpressao);
        }

        public static bool SelecionarDestinoImpressao(
            IWin32Window owner,
            out RelatorioDestinoImpressao? destinoImpressao)
        {
            // Supplies the default cancel caption for callers that do not choose one.
            return SelecionarDestinoImpressao(owner, "Cancelar", out destinoImpressao);
        }

        public static bool SelecionarDestinoImpressao(
            IWin32Window owner,
            string btnCancelarText,
            out RelatorioDestinoImpressao? destinoImpressao)
        {
            destinoImpressao = null;
            using (var frm = new FrmDestinoImpressaoMenu())
            {
                // Runs after the constructor has set BtnCancelarText, so the caller's caption is
                // the one left on the button.
                frm.BtnCancelar.Text = btnCancelarText;

                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    // The non-nullable selection is wrapped in a nullable, so HasValue is true
                    // whenever the dialog returns OK.
                    destinoImpressao = frm.DestinoImpressao;
                }
            }

            return destinoImpressao.HasValue;
        }

        public FrmDestinoImpressaoMenu()
        {
            InitializeComponent();
            this.Title = "Destino da Impressão";
            this.BtnCancelarText = "Cancelar";
        }

        /// <summary>
        /// Reads the selection with the same type argument that PopulateListBox used to fill the
        /// list.
        /// </summary>
        private RelatorioDestinoImpressao DestinoImpressao
        {
            get
            {
                return GetSelectedItem<RelatorioDestinoImpressao>();
            }
        }

        private void FrmDestinoImpressaoMenu_Shown(object sender, EventArgs e)
        {
            try
            {
                // Filled on Shown, after the dialog is on screen; an exception here is shown to
                // the user instead of propagating.
                this.PopulateListBox<RelatorioDestinoImpressao>();
            }
            catch (Exception exc)
            {
                this.ShowError(exc);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // FrmDestinoImpressaoMenu
            // 
            this.ClientSize = new Size(398, 338);
            this.Name = "FrmDestinoImpressaoMenu";
            this.Shown += new EventHandler(this.FrmDestinoImpressaoMenu_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

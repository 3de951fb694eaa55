/*
 * Asks the operator whether the sale subtotal gets a discount or a surcharge, using two
 * numpad-bound buttons from the shared option base. It returns the choice to the caller and logs
 * that the operation was opened.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmSubtotalizaVenda1 : FrmSelecionaOpcaoPorBotoes<VendaSubtotalizacaoTipoEnum?>
    {
        
        /// <summary>
        /// formulario para selecionar os totalizadores da venda
        /// </summary>     
        /// <returns></returns>
        public static bool EfetuarSubtotalizacao(out VendaSubtotalizacaoTipoEnum? tipoSubtotalizacao)
        {
            tipoSubtotalizacao = null;

            using (FrmSubtotalizaVenda1 frm = new FrmSubtotalizaVenda1())
            {
                // The main window is always the owner, so the dialog centres and stays modal over
                // it no matter who calls.
                DialogResult result = frm.ShowDialog(Global.FrmMain);

                if (result == DialogResult.OK)
                {
                    tipoSubtotalizacao = frm.Result;
                }
            }

            // A cancelled or closed dialog leaves the out value null and returns false.
            return tipoSubtotalizacao != null;
        }

        #region ==================================================== CONSTRUTOR

        public FrmSubtotalizaVenda1()
        {
            InitializeComponent();
            InitComponent();
        }

        #region ====================================================== CONFIGS

        private void InitComponent()
        {
            this.Title = "Subtotalização da Venda";
            this.Shown += Frm_Shown;
        }

        private void OnMontarTela()
        {
            // NumPad1 maps to discount and NumPad2 to surcharge. The order here also sets the
            // button order on screen.
            AddButton(VendaSubtotalizacaoTipoEnum.Desconto, Keys.NumPad1);
            AddButton(VendaSubtotalizacaoTipoEnum.Acrescimo, Keys.NumPad2);           
        }

        #endregion

        #region ================================================= OPERAÇÕES

        private void Frm_Shown(object sender, EventArgs e)
        {
            try
            {
                // Buttons are built on Shown rather than in the constructor, so they exist only
                // once the dialog is visible.
                this.MontarTela(OnMontarTela);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
			finally
            {
                // Runs in finally, so the operator access is logged even when building the buttons
                // fails and an error is shown.
                GravarLogOperadorTask("Acessou operação: EfetuarSubtotalizacao - FrmSubtotalizaVenda1");
            }
		}

		#endregion

		#endregion

		#region ===================================================== DESIGN

		private IContainer components = null;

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
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // FrmSubtotalizaVenda1
            // 
            this.Name = "FrmSubtotalizaVenda1";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}

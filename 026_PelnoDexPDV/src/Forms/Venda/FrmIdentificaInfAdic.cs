/*
 * Shows a modal dialog for editing a sale's complementary information, prefilled from the sale
 * when the form is shown, and writes the confirmed text back to that sale. IdentificarInfAdic
 * opens it and reports whether the operator confirmed. The confirm button, also fired by Enter in
 * the text box, rejects an empty text. Otherwise it hands the text to
 * VendaBusiness.AtribuirInformacoesComplementares before closing with OK, so the sale is changed
 * only on confirmation.
 */
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmIdentificaInfAdic : PelnoDex.PDV.Gui.Forms.FrmDialogConfirm
    {
        #region Atributos

        /// <summary>
        /// Venda atual
        /// </summary>
        private readonly VendaVO venda;

        #endregion
        #region Controles

        private TableLayoutPanel pnlLayout;

        private Label lblInfAdic;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtInfAdic;

        #endregion
        #region Construtores

        /// <summary>
        /// Método chamado para identificar informações complementares 
        /// </summary>
        /// <returns>True se informações complementares confirmadas</returns>
        public static bool IdentificarInfAdic(VendaVO venda)
        {
            // The sale is not returned; a true result means the confirm handler has already
            // updated it.
            using (var frm = new FrmIdentificaInfAdic(venda))
            {
                var dialogResult = frm.ShowDialog(Global.FrmMain);

                return dialogResult == DialogResult.OK;
            }
        }
        /// <summary>
        /// Construtor
        /// </summary>
        public FrmIdentificaInfAdic()
        {
            InitializeComponent();
            InitComponent();
        }
        /// <summary>
        /// Construtor com venda informada
        /// </summary>
        public FrmIdentificaInfAdic(VendaVO venda): this()
        {
            // Assigned after this() has run InitializeComponent and InitComponent; the text box is
            // filled from this field later, in the Shown handler.
            this.venda = venda;
        }

        #endregion
        #region Métodos

        private void InitComponent()
        {
            // Titulo da tela
            Title = "Informações Complementares";
            ActiveControl = txtInfAdic;
            pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmIdentificaInfAdic_Shown(object sender, EventArgs e)
        {
            try
            {
                // With the parameterless constructor venda stays null and the box starts empty;
                // selecting the loaded text lets typing replace it.
                if (venda != null)
                {
                    txtInfAdic.Text = venda.InformacoesComplementares;
                    txtInfAdic.SelectAll();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                if (PdvControlUtils.IsEmpty(txtInfAdic, lblInfAdic))
                {
                    return;
                }

                // Runs before DialogResult is set, so an exception from it is shown and the dialog
                // stays open.
                VendaBusiness.AtribuirInformacoesComplementares(venda, txtInfAdic.Text);

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter is routed to the confirm button, so it goes through the same empty check and save
        /// path as a click.
        /// </summary>
        private void TxtInfAdic_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Se for apertar enter
                if (e.KeyCode == Keys.Return)
                {
                    // Impede a tecla enter
                    e.Handled = true;

                    // Simula o click do botão confirmar
                    BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        #endregion
    }
}

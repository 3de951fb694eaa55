/*
 * Shows a modal dialog where the operator types the reason for cancelling a sale, prefilled with
 * any reason the sale already holds, and returns the trimmed text. The confirm button, also fired
 * by Enter in the text box, closes with OK only when the text is not empty. The length of
 * StringUtils.OnlyAlphaChars applied to the text must also lie between 10 and 60. The cancel
 * button is relabelled Ignorar. The sale itself is not modified here; the caller receives the
 * reason through the out parameter.
 */
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmIdentificaMotivoCancelamento : PelnoDex.PDV.Gui.Forms.FrmDialogConfirm
    {

        #region Controles

        private TableLayoutPanel pnlLayout;

        private Label lblMotivo;
        private Veltatec.Util.Lib.Windows.Controls.PMemoBox txtMotivo;

        #endregion
        #region Construtores

        /// <summary>
        /// Método chamado para identificar o motivo do cancelamento do cupom
        /// </summary>
        /// <returns>True se identificado</returns>
        public static bool IdentificaMotivoCancelamento(VendaVO venda, out string motivo)
        {
            motivo = null;

            // A null sale passes a null reason, which the constructor turns into an empty text
            // box.
            using (var frm = new FrmIdentificaMotivoCancelamento(venda?.MotivoCancelamento))
            {
                if (frm.ShowDialog(Global.FrmMain) == DialogResult.OK)
                    motivo = frm.Motivo;

                // True only after OK with a non-empty trimmed reason; any other close returns
                // false with motivo null.
                return !string.IsNullOrEmpty(motivo);
            }
        }
        /// <summary>
        /// Motivo informado
        /// </summary>
        private string Motivo => txtMotivo.Text.Trim();
        /// <summary>
        /// Construtor
        /// </summary>
        public FrmIdentificaMotivoCancelamento()
        {
            InitializeComponent();
            InitComponent();
        }
        /// <summary>
        /// Construtor com texto inicial informado
        /// </summary>
        public FrmIdentificaMotivoCancelamento(string motivo): this()
        {
            txtMotivo.Text = motivo ?? string.Empty;
        }

        #endregion
        #region Métodos

        private void InitComponent()
        {
            // Titulo da tela
            Title = "Motivo do Cancelamento";
            ActiveControl = txtMotivo;
            pnlLayout.Font = new System.Drawing.Font(Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            // Only the cancel button's text and image change here; what it does comes from the
            // base dialog.
            BtnCancelar.Text = "Ignorar";
            BtnCancelar.Image = (System.Drawing.Image)Veltatec.Win.UI.Properties.Resources.ImgBtnSair;

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmIdentificaMotivoCancelamento_Shown(object sender, EventArgs e)
        {
            try
            {
                // Writes the trimmed reason back, so "  estorno  " becomes "estorno", and selects
                // it so typing replaces it; an empty or blank box is left as it is.
                if (!string.IsNullOrEmpty(Motivo))
                {
                    txtMotivo.Text = Motivo;
                    txtMotivo.SelectAll();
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
                if (PdvControlUtils.IsEmpty(txtMotivo, lblMotivo))
                {
                    return;
                }

                var alfaChar = Veltatec.Base.Utils.StringUtils.OnlyAlphaChars(txtMotivo.Text);

                // Bounds are inclusive: a count of 9 or 61 shows the warning and refocuses the
                // box, while 10 or 60 closes with OK.
                if(!(alfaChar.Length >= 10 &&
                     alfaChar.Length <= 60))
                {
                    ShowWarning("Motivo inválido." + NewLine(2) + 
                                "É necessário contém, no mínino dez (10) e no máximo sessenta (60), caracteres alfabéticos.");

                    txtMotivo.Focus();
                    txtMotivo.SelectAll();
                    return;
                }

                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Enter is routed to the confirm button, so it goes through the same empty and length
        /// checks as a click.
        /// </summary>
        private void TxtMotivo_KeyDown(object sender, KeyEventArgs e)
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

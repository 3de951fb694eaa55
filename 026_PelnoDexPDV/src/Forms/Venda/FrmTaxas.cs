/*
 * Edits the sale's service charges in a confirm dialog: waiter percentage, artist cover charge,
 * and a delivery fee given as a percentage or as a fixed amount. Values come in through ref
 * parameters and go back only when the operator confirms. Each property reads or writes its text
 * box directly, so the fields hold the only copy of the values. The delivery rows are shown only
 * for gourmet delivery service. Confirm validates every field before closing with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Veltatec.Win.UI.Properties;
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Forms.Venda
{
    public partial class FrmTaxas : FrmDialogConfirm
    {
        /// <summary>
        /// Set only by the full constructor. The parameterless one leaves it false, which hides the
        /// delivery rows.
        /// </summary>
        private readonly bool isAtendimentoGourmetDelivery;

        #region ==================================================== CONSTRUTOR

        /// <summary>
        /// metodo para exibir o formulario para informar as taxas da venda
        /// </summary>     
        /// <returns></returns>
        public static bool InformaTaxas(ref decimal taxaGarcomPercentual, ref decimal couvertArtisticoValor, ref decimal taxaEntregaPercentual,
            ref decimal taxaEntregaValor, bool isAtendimentoGourmetDelivery)
        {
            using (FrmTaxas frm = new FrmTaxas(taxaGarcomPercentual, couvertArtisticoValor, taxaEntregaPercentual, taxaEntregaValor, isAtendimentoGourmetDelivery))
            {
                DialogResult result = frm.ShowDialog(Global.FrmMain);

                // Copied back only on confirm, so on cancel the caller keeps the values passed in.
                if (result == DialogResult.OK)
                {
                    taxaGarcomPercentual = frm.TaxaGarcomPercentual;
                    couvertArtisticoValor = frm.CouvertArtisticoValor;
                    taxaEntregaPercentual = frm.TaxaEntregaPercentual;
                    taxaEntregaValor = frm.TaxaEntregaValor;
                }

                // Cancel ("Ignorar") returns false, and the caller then keeps its original
                // amounts.
                return result == DialogResult.OK;
            }
        }

        internal decimal TaxaGarcomPercentual
        {
            // The value is parsed from the currency box on every read, so validation and the copy
            // back both see what is on screen.
            get { return txtTaxaGarcom.GetValue<decimal>(); }
            set { txtTaxaGarcom.SetValue(value); }
        }

        internal decimal CouvertArtisticoValor
        {
            get { return txtCouvertArtistico.GetValue<decimal>(); }
            set { txtCouvertArtistico.SetValue(value); }
        }

        internal decimal TaxaEntregaPercentual
        {
            get { return txtTaxaEntrega.GetValue<decimal>(); }
            set { txtTaxaEntrega.SetValue(value); }
        }

        internal decimal TaxaEntregaValor
        {
            get { return txtTaxaEntregaValor.GetValue<decimal>(); }
            set { txtTaxaEntregaValor.SetValue(value); }
        }

        public FrmTaxas()
        {
            InitializeComponent();
            IniComponent();
        }

        /// <summary>
        /// Chains to this() first so the text boxes exist before the property setters write the
        /// values into them.
        /// </summary>
        public FrmTaxas(decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor, bool isAtendimentoGourmetDelivery) : this()
        {
            this.isAtendimentoGourmetDelivery = isAtendimentoGourmetDelivery;

            this.TaxaGarcomPercentual = taxaGarcomPercentual;
            this.CouvertArtisticoValor = couvertArtisticoValor;
            this.TaxaEntregaPercentual = taxaEntregaPercentual;
            this.TaxaEntregaValor = taxaEntregaValor;
        }

        private void IniComponent()
        {
            this.Title = "Taxas/Serviços";
            ActiveControl = txtTaxaGarcom;
            // The larger font goes on the layout panel only. The auto-size mode on the panel and
            // its parents lets the dialog grow and shrink to fit.
            pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            ControlUtils.SetAutoSizeModelWhithAllParents(pnlLayout, AutoSizeMode.GrowAndShrink);
            BtnConfirmar.Click += BtnConfirmar_Click;
            BtnCancelar.Text = "Ignorar";
            // Cancel is relabelled "Ignorar", which means skip the fees and keep the current
            // values.
            BtnCancelar.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnVoltar;
        }

        private void FrmTaxas_Shown(object sender, EventArgs e)
        {
            // Visibility is set on Shown, after the constructor has run and the flag is known.
            txtTaxaEntrega.Visible = isAtendimentoGourmetDelivery;
            lblTaxaEntrega.Visible = isAtendimentoGourmetDelivery;

            txtTaxaEntregaValor.Visible = isAtendimentoGourmetDelivery;
            lblTaxaEntregaValor.Visible = isAtendimentoGourmetDelivery;

            // The form is centred after the rows are hidden, because the auto-sizing panels have
            // shrunk by then and the final size is known.
            PdvControlUtils.CenterForm(this);
        }


        #endregion

        #region ====================================================== EVENTOS

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks run top to bottom. The first failure alerts, focuses that field and
                // returns without setting DialogResult, so the dialog stays open. Hidden delivery
                // fields are still checked, holding the values passed in.
                if(TaxaGarcomPercentual < 0)
                {
                    Alerta(RemoveCaracteres(lblTaxaGarcom) + " (" + txtTaxaGarcom.Text + ") inválida.");
                    txtTaxaGarcom.Focus();
                    return;
                }
                if (CouvertArtisticoValor < 0)
                {
                    Alerta(RemoveCaracteres(lblCouvertArtistico) + " (" + txtCouvertArtistico.Text + ") inválido.");
                    txtCouvertArtistico.Focus();
                    return;
                }
                if (TaxaEntregaPercentual < 0)
                {
                    Alerta(RemoveCaracteres(lblTaxaEntrega) + " (" + txtTaxaEntrega.Text + ") inválida.");
                    txtTaxaEntrega.Focus();
                    return;
                }
                if (TaxaEntregaValor < 0)
                {
                    Alerta(RemoveCaracteres(lblTaxaEntregaValor) + " (" + txtTaxaEntregaValor.Text + ") inválida.");
                    txtTaxaEntregaValor.Focus();
                    return;
                }
                // A delivery fee is accepted as a percentage or as an amount, not both. For
                // example, 10 and 5,00 are rejected, while 10 and 0,00 pass.
                if (TaxaEntregaPercentual > 0 && TaxaEntregaValor > 0)
                {
                    Alerta("Informe somente a " + RemoveCaracteres(lblTaxaEntrega) + " ou a " + RemoveCaracteres(lblTaxaEntregaValor) + ".");
                    txtTaxaEntrega.Focus();
                    return;
                }

                // Setting DialogResult on a modal form closes it with OK.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtCouvertArtistico_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // With the delivery rows hidden, the cover charge is the last visible field, so
                // Enter confirms. Otherwise Enter moves on to the next field.
                if (!txtTaxaEntrega.Visible)
                    ConfirmarCasoPressionarEnter(e);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtTaxaEntregaValor_KeyPress(object sender, KeyPressEventArgs e)
        {
            try
            {
                // The fixed delivery amount is the last field when the delivery rows are visible,
                // so Enter there always confirms.
                ConfirmarCasoPressionarEnter(e);
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void ConfirmarCasoPressionarEnter(KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                // Marking the key handled stops the text box from processing Enter itself before
                // the confirm runs.
                e.Handled = true;
                // Goes through the same click handler, so the keyboard path gets the full
                // validation.
                BtnConfirmar.PerformClick();
            }
        }

        private void Alerta(string pMsg)
        {
            ShowWarning("BtnConfirmar_Click", pMsg);
        }

        internal static string RemoveCaracteres(Label label)
        {
            // Turns a label such as "Taxa do Garçom (%):" into "Taxa do Garçom (%)" for use inside
            // the alert messages.
            return label.Text.Replace(":", string.Empty).Trim();
        }

        #endregion
    }
}

/*
 * A modal dialog that collects the vehicle, plate, km, driver and additional information for a
 * sale. On Shown it loads any stored identification through VendaBusiness.GetIdentificacaoVeiculo
 * and takes the additional information from the sale itself. On confirm it passes the fields to
 * VendaBusiness.IdentificarVeiculo and closes with OK. The static IdentificarVeiculo shows the
 * dialog over Global.FrmMain and returns whether it closed with OK. Pressing Enter in the
 * additional-information memo runs the same confirm handler.
 */
using System;
using System.Windows.Forms;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Util.Lib.Windows.Controls;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using static Veltatec.Win.UI.Utils.ControlUtils;

namespace PelnoDex.PDV.Forms.Venda
{
    public class FrmIdentificaVeiculo : FrmDialogConfirm
    {
        private readonly VendaVO venda;

        private TableLayoutPanel pnlLayout;
        private Label lblVeiculo;
        private Label lblPlaca;
        private PTextBox txtVeiculo;
        private PTextBox txtPlaca;
        private Label lblKm;
        private PTextBox txtKm;
        private Label lblCondutor;
        private PTextBox txtCondutor;
        private Label lblInfAdic;
        private PMemoBox txtInfAdic;

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Returns true only after VendaBusiness.IdentificarVeiculo succeeded and set OK. A load
        /// failure or a cancel returns false. The using block disposes the form afterwards.
        /// </summary>
        public static bool IdentificarVeiculo(VendaVO venda)
        {
            using (FrmIdentificaVeiculo frm = new FrmIdentificaVeiculo(venda))
            {
                DialogResult result = frm.ShowDialog(Global.FrmMain);
                return result.Equals(DialogResult.OK);
            }
        }

        public FrmIdentificaVeiculo()
        {
            InitializeComponent();
            InitComponent();
        }

        public FrmIdentificaVeiculo(VendaVO venda)
            : this()
        {
            this.venda = venda;
        }

        private void InitComponent()
        {
            this.Title = "Identificação de Veículo";
            // The vehicle field gets focus first, matching the SelectAll done in the Shown
            // handler.
            this.ActiveControl = txtVeiculo;

            this.pnlLayout.Font = new System.Drawing.Font(this.Font.Name, FONT_SIZE_LARGE, System.Drawing.FontStyle.Regular);

            this.pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            this.BtnConfirmar.Click += BtnConfirmar_Click;
        }

        private void FrmIdentificaVeiculo_Shown(object sender, EventArgs e)
        {
            try
            {
                // Without a sale nothing is loaded, and every field stays empty.
                if (venda == null)
                {
                    return;
                }

                // Update repaints the form before the business lookup runs, so the dialog is drawn
                // while its data is fetched.
                this.Update();

                var vendaIdentificacaoVeiculo = VendaBusiness.GetIdentificacaoVeiculo(venda);

                if (vendaIdentificacaoVeiculo != null)
                {
                    this.txtVeiculo.Text = vendaIdentificacaoVeiculo.Veiculo;
                    this.txtPlaca.Text = vendaIdentificacaoVeiculo.Placa;
                    // A Km of zero or less shows as an empty box instead of a number. For example,
                    // Km 0 gives "" and Km 1250 gives "1250".
                    this.txtKm.Text = (vendaIdentificacaoVeiculo.Km > 0 ? Convert.ToString(vendaIdentificacaoVeiculo.Km) : string.Empty);
                    this.txtCondutor.Text = vendaIdentificacaoVeiculo.Condutor;
                }

                // This is set even when no identification record exists, because it comes from the
                // sale rather than from the lookup result.
                this.txtInfAdic.Text = venda.InformacoesComplementares;

                this.txtVeiculo.SelectAll();
            }
            catch (Exception ex)
            {
                ShowError(ex);
                // Any load error closes the dialog. It then does not close with OK, so
                // IdentificarVeiculo returns false.
                this.Close();
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // Vehicle and plate are trimmed, while driver and additional information are
                // passed exactly as typed. The km text is converted with ToInteger.
                VendaBusiness.IdentificarVeiculo(venda, this.txtVeiculo.Text.Trim(), this.txtPlaca.Text.Trim(), this.txtKm.Text.ToInteger(), this.txtCondutor.Text, this.txtInfAdic.Text);
                // This is reached only when the business call did not throw. Otherwise the error
                // is shown and the dialog stays open for correction.
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        private void TxtInfAdic_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Enter in the memo calls the confirm handler directly, so it saves and closes the
                // same way the button does.
                if (e.KeyCode == Keys.Enter)
                {
                    e.Handled = true;
                    BtnConfirmar_Click(this.BtnConfirmar, e);
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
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
            this.pnlLayout = new TableLayoutPanel();
            this.txtInfAdic = new PMemoBox();
            this.lblInfAdic = new Label();
            this.lblCondutor = new Label();
            this.lblKm = new Label();
            this.lblVeiculo = new Label();
            this.lblPlaca = new Label();
            this.txtVeiculo = new PTextBox();
            this.txtPlaca = new PTextBox();
            this.txtKm = new PTextBox();
            this.txtCondutor = new PTextBox();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(583, 410);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(583, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(583, 322);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 354);
            this.bottomBar.Size = new System.Drawing.Size(583, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 2;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.txtInfAdic, 1, 4);
            this.pnlLayout.Controls.Add(this.lblInfAdic, 0, 4);
            this.pnlLayout.Controls.Add(this.lblCondutor, 0, 3);
            this.pnlLayout.Controls.Add(this.lblKm, 0, 2);
            this.pnlLayout.Controls.Add(this.lblVeiculo, 0, 0);
            this.pnlLayout.Controls.Add(this.lblPlaca, 0, 1);
            this.pnlLayout.Controls.Add(this.txtVeiculo, 1, 0);
            this.pnlLayout.Controls.Add(this.txtPlaca, 1, 1);
            this.pnlLayout.Controls.Add(this.txtKm, 1, 2);
            this.pnlLayout.Controls.Add(this.txtCondutor, 1, 3);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new Padding(0, 10, 0, 10);
            this.pnlLayout.RowCount = 6;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(563, 302);
            this.pnlLayout.TabIndex = 1;
            // 
            // txtInfAdic
            // 
            this.txtInfAdic.BorderColor = System.Drawing.Color.Silver;
            this.txtInfAdic.BorderStyle = BorderStyle.FixedSingle;
            this.txtInfAdic.BorderWidth = 1;
            this.txtInfAdic.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtInfAdic.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtInfAdic.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtInfAdic.Dock = DockStyle.Fill;
            this.txtInfAdic.IsRequired = false;
            this.txtInfAdic.Location = new System.Drawing.Point(100, 137);
            this.txtInfAdic.Multiline = true;
            this.txtInfAdic.Name = "txtInfAdic";
            this.txtInfAdic.Size = new System.Drawing.Size(460, 135);
            this.txtInfAdic.TabIndex = 9;
            this.txtInfAdic.TextMaxLength = 0;
            this.txtInfAdic.KeyDown += new KeyEventHandler(this.TxtInfAdic_KeyDown);
            // 
            // lblInfAdic
            // 
            this.lblInfAdic.AutoSize = true;
            this.lblInfAdic.Location = new System.Drawing.Point(3, 135);
            this.lblInfAdic.Margin = new Padding(3, 1, 3, 1);
            this.lblInfAdic.Name = "lblInfAdic";
            this.lblInfAdic.Size = new System.Drawing.Size(91, 18);
            this.lblInfAdic.TabIndex = 8;
            this.lblInfAdic.Text = "Inf. Adicionais:";
            this.lblInfAdic.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // lblCondutor
            // 
            this.lblCondutor.AutoSize = true;
            this.lblCondutor.Dock = DockStyle.Fill;
            this.lblCondutor.Location = new System.Drawing.Point(3, 106);
            this.lblCondutor.Margin = new Padding(3);
            this.lblCondutor.Name = "label4";
            this.lblCondutor.Size = new System.Drawing.Size(91, 25);
            this.lblCondutor.TabIndex = 3;
            this.lblCondutor.Text = "Condutor:";
            this.lblCondutor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblKm
            // 
            this.lblKm.AutoSize = true;
            this.lblKm.Dock = DockStyle.Fill;
            this.lblKm.Location = new System.Drawing.Point(3, 75);
            this.lblKm.Margin = new Padding(3);
            this.lblKm.Name = "label2";
            this.lblKm.Size = new System.Drawing.Size(91, 25);
            this.lblKm.TabIndex = 2;
            this.lblKm.Text = "KM:";
            this.lblKm.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblVeiculo
            // 
            this.lblVeiculo.AutoSize = true;
            this.lblVeiculo.Dock = DockStyle.Fill;
            this.lblVeiculo.Location = new System.Drawing.Point(3, 13);
            this.lblVeiculo.Margin = new Padding(3);
            this.lblVeiculo.Name = "label1";
            this.lblVeiculo.Size = new System.Drawing.Size(91, 25);
            this.lblVeiculo.TabIndex = 0;
            this.lblVeiculo.Text = "Veículo:";
            this.lblVeiculo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblPlaca
            // 
            this.lblPlaca.AutoSize = true;
            this.lblPlaca.Dock = DockStyle.Fill;
            this.lblPlaca.Location = new System.Drawing.Point(3, 44);
            this.lblPlaca.Margin = new Padding(3);
            this.lblPlaca.Name = "label3";
            this.lblPlaca.Size = new System.Drawing.Size(91, 25);
            this.lblPlaca.TabIndex = 1;
            this.lblPlaca.Text = "Placa:";
            this.lblPlaca.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtVeiculo
            // 
            this.txtVeiculo.BorderColor = System.Drawing.Color.Silver;
            this.txtVeiculo.BorderStyle = BorderStyle.FixedSingle;
            this.txtVeiculo.BorderWidth = 1;
            this.txtVeiculo.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtVeiculo.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtVeiculo.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtVeiculo.DataType = DataType.String;
            this.txtVeiculo.Decimals = 2;
            this.txtVeiculo.IsEnterTab = true;
            this.txtVeiculo.IsRequired = false;
            this.txtVeiculo.IsSelctAllOnEnter = true;
            this.txtVeiculo.Location = new System.Drawing.Point(100, 13);
            this.txtVeiculo.Name = "txtVeiculo";
            this.txtVeiculo.Size = new System.Drawing.Size(237, 25);
            this.txtVeiculo.TabIndex = 4;
            this.txtVeiculo.TextMaxLength = 0;
            // 
            // txtPlaca
            // 
            this.txtPlaca.BorderColor = System.Drawing.Color.Silver;
            this.txtPlaca.BorderStyle = BorderStyle.FixedSingle;
            this.txtPlaca.BorderWidth = 1;
            this.txtPlaca.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtPlaca.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtPlaca.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtPlaca.DataType = DataType.String;
            this.txtPlaca.Decimals = 2;
            this.txtPlaca.IsEnterTab = true;
            this.txtPlaca.IsRequired = false;
            this.txtPlaca.IsSelctAllOnEnter = true;
            this.txtPlaca.Location = new System.Drawing.Point(100, 44);
            this.txtPlaca.Name = "txtPlaca";
            this.txtPlaca.Size = new System.Drawing.Size(237, 25);
            this.txtPlaca.TabIndex = 5;
            this.txtPlaca.TextMaxLength = 0;
            // 
            // txtKm
            // 
            this.txtKm.BorderColor = System.Drawing.Color.Silver;
            this.txtKm.BorderStyle = BorderStyle.FixedSingle;
            this.txtKm.BorderWidth = 1;
            this.txtKm.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtKm.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtKm.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtKm.DataType = DataType.Integer;
            this.txtKm.Decimals = 2;
            this.txtKm.IsEnterTab = true;
            this.txtKm.IsRequired = false;
            this.txtKm.IsSelctAllOnEnter = true;
            this.txtKm.Location = new System.Drawing.Point(100, 75);
            this.txtKm.Name = "txtKm";
            this.txtKm.Size = new System.Drawing.Size(237, 25);
            this.txtKm.TabIndex = 6;
            this.txtKm.TextMaxLength = 0;
            // 
            // txtCondutor
            // 
            this.txtCondutor.BorderColor = System.Drawing.Color.Silver;
            this.txtCondutor.BorderStyle = BorderStyle.FixedSingle;
            this.txtCondutor.BorderWidth = 1;
            this.txtCondutor.ColorEnabled = System.Drawing.SystemColors.Window;
            this.txtCondutor.ColorError = System.Drawing.Color.FromArgb(255, 198, 186);
            this.txtCondutor.ColorFocused = System.Drawing.Color.FromArgb(255, 250, 210);
            this.txtCondutor.DataType = DataType.String;
            this.txtCondutor.Decimals = 2;
            this.txtCondutor.Dock = DockStyle.Fill;
            this.txtCondutor.IsEnterTab = true;
            this.txtCondutor.IsRequired = false;
            this.txtCondutor.IsSelctAllOnEnter = true;
            this.txtCondutor.Location = new System.Drawing.Point(100, 106);
            this.txtCondutor.Name = "txtCondutor";
            this.txtCondutor.Size = new System.Drawing.Size(460, 25);
            this.txtCondutor.TabIndex = 7;
            this.txtCondutor.TextMaxLength = 0;
            // 
            // FrmIdentificaVeiculo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(585, 412);
            this.Name = "FrmIdentificaVeiculo";
            this.Text = "FrmIdentificaConsumidor";
            this.Shown += new EventHandler(this.FrmIdentificaVeiculo_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

/*
 * Shows a modal dialog where the operator picks one of three exit actions (exit, log off or lock)
 * and returns the choice as a SistemaSaidaTipoEnum. SelecionaTipoSaida opens the form over
 * Global.FrmMain and reads TipoSaidaEnum once it closes. Each radio button stores its enum value
 * in Tag. The confirm handler finds the checked radio, copies its Tag into TipoSaidaEnum and
 * closes with OK. All three radios share one KeyDown handler: Enter confirms the current choice,
 * and 1–3 selects and confirms in one step.
 */
using Veltatec.Win.UI.Utils;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Sistema;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Forms.Sistema
{
    public class FrmSistemaSelecionaTipoSaida : FrmDialogConfirm
    {
        #region Controls

        private TableLayoutPanel pnlLayout;
        private Label lblMsg;
        private PictureBox imgSair;
        private PictureBox imgEfetuarLogOff;
        private PictureBox ImgBloquearAmbiente;

        private RadioButton radioBloquearAmbiente;
        private RadioButton radioEfetuarLogOff;
        private RadioButton radioSair;

        #endregion

        /// <summary>
        /// Returns true only on OK. On cancel, tipoSaidaEnum is still assigned, but it holds the
        /// property's default value because only BtnConfirmar_Click sets it.
        /// </summary>
        public static bool SelecionaTipoSaida(out SistemaSaidaTipoEnum tipoSaidaEnum)
        {
            using (var frm = new FrmSistemaSelecionaTipoSaida())
            {
                var dialogResult = frm.ShowDialog(Global.FrmMain);
                // The value is read inside the using block, before the form is disposed.
                tipoSaidaEnum = frm.TipoSaidaEnum;
                return dialogResult == DialogResult.OK;
            }
        }
        internal SistemaSaidaTipoEnum TipoSaidaEnum { get; private set; }

        private System.ComponentModel.IContainer components = null;

        public FrmSistemaSelecionaTipoSaida()
        {
            InitializeComponent();
            InitComponent();
        }

        private void InitComponent()
        {
            Title = "Opções";
            ActiveControl = radioSair;

            // The designer width becomes the minimum width. A minimum height of 0 leaves
            // GrowAndShrink free to fit the height to the content.
            MinimumSize = new Size(Width, 0);
            pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            pnlLayout.SetAutoSizeModelWhithAllParents(AutoSizeMode.GrowAndShrink);

            // GetTipoSaida unboxes these Tags. A checked radio with no Tag, or a Tag of another
            // type, throws, and the confirm handler's ShowError reports it.
            radioSair.Tag = SistemaSaidaTipoEnum.Sair;
            radioEfetuarLogOff.Tag = SistemaSaidaTipoEnum.EfetuarLogOff;
            radioBloquearAmbiente.Tag = SistemaSaidaTipoEnum.BloquearAmbiente;

            imgSair.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnSair.ApplyColorSubstitution();
            imgEfetuarLogOff.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnlogout.ApplyColorSubstitution();
            ImgBloquearAmbiente.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnLockedOutline.ApplyColorSubstitution();

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        /// <summary>
        /// Returns the Tag of the first checked RadioButton in pnlLayout.Controls order. Other
        /// controls become null through "as" and are skipped. If nothing is checked, the result
        /// falls back to Sair.
        /// </summary>
        private SistemaSaidaTipoEnum GetTipoSaida()
        {
            var tipoSaidaEnum = SistemaSaidaTipoEnum.Sair;
            foreach (var control in this.pnlLayout.Controls)
            {
                var radio = control as RadioButton;
                if (radio?.Checked == true)
                {
                    tipoSaidaEnum = (SistemaSaidaTipoEnum)radio.Tag;
                    break;
                }
            }
            return tipoSaidaEnum;
        }

        #region EventHandlers
        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                TipoSaidaEnum = GetTipoSaida();
                // DialogResult is set before Close so that ShowDialog in SelecionaTipoSaida
                // returns OK.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// The designer wires this handler to all three radios. For example, pressing D2 while
        /// radioSair has focus checks radioEfetuarLogOff and clicks confirm, so TipoSaidaEnum
        /// becomes EfetuarLogOff. Any other key falls through unhandled.
        /// </summary>
        private void RadioSair_KeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    e.Handled = true;
                    BtnConfirmar.PerformClick();
                }
                else if (e.KeyCode == Keys.NumPad1 || e.KeyCode == Keys.D1)
                {
                    e.Handled = true;
                    radioSair.Checked = true;
                    BtnConfirmar.PerformClick();
                }
                else if (e.KeyCode == Keys.NumPad2 || e.KeyCode == Keys.D2)
                {
                    e.Handled = true;
                    radioEfetuarLogOff.Checked = true;
                    BtnConfirmar.PerformClick();
                }
                else if (e.KeyCode == Keys.NumPad3 || e.KeyCode == Keys.D3)
                {
                    e.Handled = true;
                    radioBloquearAmbiente.Checked = true;
                    BtnConfirmar.PerformClick();
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion
        #region InitializeComponent
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// pnlLayout has four columns. The outer two take 50% each, which centres the icon column
        /// (1) and the radio column (2). Row 0 holds the prompt across three columns, and rows 1–3
        /// hold the icon/radio pairs.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.radioEfetuarLogOff = new System.Windows.Forms.RadioButton();
            this.lblMsg = new System.Windows.Forms.Label();
            this.imgSair = new System.Windows.Forms.PictureBox();
            this.imgEfetuarLogOff = new System.Windows.Forms.PictureBox();
            this.ImgBloquearAmbiente = new System.Windows.Forms.PictureBox();
            this.radioSair = new System.Windows.Forms.RadioButton();
            this.radioBloquearAmbiente = new System.Windows.Forms.RadioButton();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgSair)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgEfetuarLogOff)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBloquearAmbiente)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new System.Drawing.Size(403, 271);
            // 
            // titleBar
            // 
            this.titleBar.Size = new System.Drawing.Size(403, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new System.Drawing.Size(403, 183);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new System.Drawing.Point(0, 215);
            this.bottomBar.Size = new System.Drawing.Size(403, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 4;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.pnlLayout.Controls.Add(this.radioEfetuarLogOff, 2, 2);
            this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
            this.pnlLayout.Controls.Add(this.imgSair, 1, 1);
            this.pnlLayout.Controls.Add(this.imgEfetuarLogOff, 1, 2);
            this.pnlLayout.Controls.Add(this.ImgBloquearAmbiente, 1, 3);
            this.pnlLayout.Controls.Add(this.radioSair, 2, 1);
            this.pnlLayout.Controls.Add(this.radioBloquearAmbiente, 2, 3);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(10, 10);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.Size = new System.Drawing.Size(383, 163);
            this.pnlLayout.TabIndex = 1;
            // 
            // radioEfetuarLogOff
            // 
            this.radioEfetuarLogOff.AutoSize = true;
            this.radioEfetuarLogOff.Location = new System.Drawing.Point(132, 73);
            this.radioEfetuarLogOff.Margin = new System.Windows.Forms.Padding(1);
            this.radioEfetuarLogOff.Name = "radioEfetuarLogOff";
            this.radioEfetuarLogOff.Size = new System.Drawing.Size(125, 22);
            this.radioEfetuarLogOff.TabIndex = 5;
            this.radioEfetuarLogOff.TabStop = true;
            this.radioEfetuarLogOff.Text = "Efetuar Logoff (2)";
            this.radioEfetuarLogOff.UseVisualStyleBackColor = true;
            this.radioEfetuarLogOff.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RadioSair_KeyDown);
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.pnlLayout.SetColumnSpan(this.lblMsg, 3);
            this.lblMsg.Location = new System.Drawing.Point(11, 11);
            this.lblMsg.Margin = new System.Windows.Forms.Padding(1, 1, 1, 10);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new System.Drawing.Size(144, 18);
            this.lblMsg.TabIndex = 0;
            this.lblMsg.Text = "O que você deseja fazer?";
            // 
            // imgSair
            // 
            this.imgSair.Location = new System.Drawing.Point(99, 40);
            this.imgSair.Margin = new System.Windows.Forms.Padding(1);
            this.imgSair.Name = "imgSair";
            this.imgSair.Size = new System.Drawing.Size(31, 31);
            this.imgSair.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgSair.TabIndex = 1;
            this.imgSair.TabStop = false;
            // 
            // imgEfetuarLogOff
            // 
            this.imgEfetuarLogOff.Location = new System.Drawing.Point(99, 73);
            this.imgEfetuarLogOff.Margin = new System.Windows.Forms.Padding(1);
            this.imgEfetuarLogOff.Name = "imgEfetuarLogOff";
            this.imgEfetuarLogOff.Size = new System.Drawing.Size(31, 31);
            this.imgEfetuarLogOff.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.imgEfetuarLogOff.TabIndex = 2;
            this.imgEfetuarLogOff.TabStop = false;
            // 
            // ImgBloquearAmbiente
            // 
            this.ImgBloquearAmbiente.Location = new System.Drawing.Point(99, 106);
            this.ImgBloquearAmbiente.Margin = new System.Windows.Forms.Padding(1);
            this.ImgBloquearAmbiente.Name = "ImgBloquearAmbiente";
            this.ImgBloquearAmbiente.Size = new System.Drawing.Size(31, 31);
            this.ImgBloquearAmbiente.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.ImgBloquearAmbiente.TabIndex = 3;
            this.ImgBloquearAmbiente.TabStop = false;
            // 
            // radioSair
            // 
            this.radioSair.AutoSize = true;
            this.radioSair.Location = new System.Drawing.Point(132, 40);
            this.radioSair.Margin = new System.Windows.Forms.Padding(1);
            this.radioSair.Name = "radioSair";
            this.radioSair.Size = new System.Drawing.Size(66, 22);
            this.radioSair.TabIndex = 4;
            this.radioSair.TabStop = true;
            this.radioSair.Text = "Sair (1)";
            this.radioSair.UseVisualStyleBackColor = true;
            this.radioSair.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RadioSair_KeyDown);
            // 
            // radioBloquearAmbiente
            // 
            this.radioBloquearAmbiente.AutoSize = true;
            this.radioBloquearAmbiente.Location = new System.Drawing.Point(132, 106);
            this.radioBloquearAmbiente.Margin = new System.Windows.Forms.Padding(1);
            this.radioBloquearAmbiente.Name = "radioBloquearAmbiente";
            this.radioBloquearAmbiente.Size = new System.Drawing.Size(152, 22);
            this.radioBloquearAmbiente.TabIndex = 6;
            this.radioBloquearAmbiente.TabStop = true;
            this.radioBloquearAmbiente.Text = "Bloquear Ambiente (3)";
            this.radioBloquearAmbiente.UseVisualStyleBackColor = true;
            this.radioBloquearAmbiente.KeyDown += new System.Windows.Forms.KeyEventHandler(this.RadioSair_KeyDown);
            // 
            // FrmSistemaSelecionaTipoSaida
            // 
            this.ClientSize = new System.Drawing.Size(405, 273);
            this.Name = "FrmSistemaSelecionaTipoSaida";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imgSair)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgEfetuarLogOff)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ImgBloquearAmbiente)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}

/*
 * Shows a modal dialog where the user picks a print destination, one of the installed printers and
 * a page orientation, and hands the choices back in a DestinoImpressaoResult. Callers enter
 * through the static SelecionarDestinoImpressao overloads. These resolve an owner form, move onto
 * its UI thread when needed and run SelecionarDestinoImpressaoInternal to show the form. While the
 * dialog is open, the Shown handler fills the printer list from the args, and the radio handlers
 * write the chosen destination and orientation into form state. A true return means OK was pressed
 * and, for the printer destination, a printer name exists.
 */
#region usings

using Veltatec.Base.Utils;
using FastReport.WinForms.Enums;
using FastReport.WinForms.Utils;
using System;
using System.Drawing.Printing;
using System.Windows.Forms;

#endregion

namespace FastReport.WinForms.Forms
{
    public class FrmSelecionaDestinoImpressao : Form
    {
        #region Atributos Privados

        /// <summary>
        /// Argumentos de configuração
        /// </summary>
        private readonly DestinoImpressaoArgs args;

        /// <summary>
        /// Destino para Impressão
        /// </summary>
        private DestinoImpressaoTipo? destinoImpressaoTipo = null;

        #endregion

        #region Propriedades Privadas

        /// <summary>
        /// Only RadioOrientacao_CheckedChanged writes this, so it holds the value of the last
        /// orientation radio that raised CheckedChanged; it starts false.
        /// </summary>
        private bool Paisagem { get; set; }

        /// <summary>
        /// Read after the dialog closes; null when no printer is installed.
        /// </summary>
        private string Impressora => this.GetImpressora();

        /// <summary>
        /// When no destination radio was ever checked, GetValueOrDefault yields Impressora, the
        /// enum's zero value, so the result falls back to the printer.
        /// </summary>
        private DestinoImpressaoTipo DestinoImpressaoTipo => this.destinoImpressaoTipo.GetValueOrDefault();

        #endregion

        #region Métodos Estáticos


        /// <summary>
        /// Seeds the dialog with the given printer name and with the Landscape flag of the report's
        /// first page, cast to ReportPage.
        /// </summary>
        public static bool SelecionarDestinoImpressao(Report report, string impressora, out DestinoImpressaoResult destinoImpressaoResult)
        {
            ReportPage reportPage = report.Pages[0] as ReportPage;
            var args = new DestinoImpressaoArgs() { Impressora = impressora, Paisagem = reportPage.Landscape };
            return FrmSelecionaDestinoImpressao.SelecionarDestinoImpressao(args, out destinoImpressaoResult);
        }   

        /// <summary>
        /// The owner is whatever FormUtils reports as the active form; the next overload throws
        /// ArgumentNullException if that is null.
        /// </summary>
        internal static bool SelecionarDestinoImpressao(DestinoImpressaoArgs args, out DestinoImpressaoResult destinoImpressaoResult)
        {
            Form owner = FormUtils.GetActiveForm();
            return FrmSelecionaDestinoImpressao.SelecionarDestinoImpressao(owner, args, out destinoImpressaoResult);
        }


        internal static bool SelecionarDestinoImpressao(Form owner, DestinoImpressaoArgs args, out DestinoImpressaoResult destinoImpressaoResult)
        {
            if(owner == null)
                throw new ArgumentNullException("owner não pode ser nulo.");
            
            destinoImpressaoResult = null;
            DestinoImpressaoResult result = null;
            bool ok;

            // Invoke runs the dialog synchronously on the thread that owns the owner form; the
            // lambda writes result through its closure, so result is read only after Invoke
            // returns.
            if (owner?.InvokeRequired ?? false)
            {
                ok = (bool)owner.Invoke(new Func<bool>(() => FrmSelecionaDestinoImpressao.SelecionarDestinoImpressaoInternal(owner, args, out result)));
            }
            else
            {
                   ok = FrmSelecionaDestinoImpressao.SelecionarDestinoImpressaoInternal(owner, args, out result);
            }

            // The out value stays null on cancel or failure, even though the internal call always
            // builds a result object.
            if (ok)
                destinoImpressaoResult = result;

            return ok;
        }


        internal static bool SelecionarDestinoImpressaoInternal(Form owner, DestinoImpressaoArgs args, out DestinoImpressaoResult destinoImpressaoResult)
        {
            destinoImpressaoResult = new DestinoImpressaoResult();

            using (FrmSelecionaDestinoImpressao frm = new FrmSelecionaDestinoImpressao(args))
            {
                if(owner != null)
                {
                    // Keeps the owner's font family but fixes the size at 9.75 points; with
                    // AutoSize on, the form resizes to fit.
                    frm.Font = new System.Drawing.Font(owner.Font.Name, 9.75F);
                }

                // The using block disposes the form only after the property reads below, which
                // still need its live controls.
                if (frm.ShowDialog(owner) != DialogResult.OK)
                    return false;

                destinoImpressaoResult.Impressora = frm.Impressora;
                destinoImpressaoResult.DestinoImpressaoTipo = frm.DestinoImpressaoTipo;
                destinoImpressaoResult.Paisagem = frm.Paisagem;

                // A printer destination with no printer name counts as failure, as when none is
                // installed and GetImpressora returns null.
                if (destinoImpressaoResult.DestinoImpressaoTipo == DestinoImpressaoTipo.Impressora && string.IsNullOrEmpty(destinoImpressaoResult.Impressora))
                    return false;

                return true;
            }
        }

        #endregion

        public FrmSelecionaDestinoImpressao()
        {
            // InitializeComponent must run first because InitComponent sets tags and DialogResults
            // on the controls it creates.
            this.InitializeComponent();
            this.InitComponent();
        }


        public FrmSelecionaDestinoImpressao(DestinoImpressaoArgs args) : this()
        {
            FormUtils.SetIcon(this);
            // args is assigned after the chained constructor, and nothing reads it before the
            // Shown handler. Forms built with the parameterless constructor have null args.
            this.args = args;
        }

        #region DestinoImpressao

        private void InitComponent()
        {
            this.Shown += this.FrmSelecionaImpressora_Shown;
            // MinimumSize keeps the designed width, while GrowAndShrink lets the height follow the
            // orientation group as it is shown or hidden.
            this.MinimumSize = new System.Drawing.Size(this.Width, 100);
            this.AutoSize = pnlLayout.AutoSize = true;
            this.AutoSizeMode = pnlLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // These DialogResults let both buttons close the modal dialog, and callers treat only
            // OK as success.
            btnOk.DialogResult = DialogResult.OK;
            btnCancelar.DialogResult = DialogResult.Cancel;
            // Each Tag is the value the CheckedChanged handlers store: an enum value for a
            // destination, a bool for landscape.
            radioImpressora.Tag = DestinoImpressaoTipo.Impressora;
            radioTela.Tag = DestinoImpressaoTipo.Tela;
            radioPdf.Tag = DestinoImpressaoTipo.Pdf;
            radioPaisagem.Tag = true;
            radioRetrato.Tag = false;

            // Stays hidden until the user clicks the "Mais Opções" label.
            groupOrientacao.Visible = false;
        }

        private void FrmSelecionaImpressora_Shown(Object sender, EventArgs e)
        {
            try
            {
                lblMaisMenos.Font = new System.Drawing.Font(lblMaisMenos.Font, System.Drawing.FontStyle.Bold);
                this.ListarImpressoras();
                // Setting Checked raises RadioOrientacao_CheckedChanged, which is what copies the
                // initial orientation into Paisagem.
                radioRetrato.Checked = !this.args.Paisagem;
                radioPaisagem.Checked = this.args.Paisagem;
            }
            catch
            {
                // On failure the half-initialised dialog is closed before the exception is
                // rethrown.
                this.Close();
                throw;
            }
        }

        public void ListarImpressoras()
        {
            // Clearing first keeps repeated calls from duplicating names. With no printers
            // installed the list stays empty and GetImpressora returns null.
            cbxImpressoraNome.Items.Clear();

            if (PrinterSettings.InstalledPrinters.Count == 0)
            {
                return;
            }

            foreach (String nomeImpressora in PrinterSettings.InstalledPrinters)
            {
                cbxImpressoraNome.Items.Add(nomeImpressora);
            }

            if(string.IsNullOrEmpty(this.args.Impressora) == false)
            {
                // The combo is DropDownList, so assigning Text selects only a matching installed
                // name. For example, a name "X" that is not installed leaves SelectedIndex at -1,
                // and the first printer is chosen below.
                this.cbxImpressoraNome.Text = this.args.Impressora;
            }

            if (cbxImpressoraNome.SelectedIndex == -1)
            {
                cbxImpressoraNome.Text = cbxImpressoraNome.Items[0].ToString();
            }

        }

        private string GetImpressora()
        {
            // Whenever items exist, ListarImpressoras has made a selection, so SelectedItem is set
            // in the non-empty branch.
            return cbxImpressoraNome.Items.Count > 0 ? cbxImpressoraNome.SelectedItem.ToString() : null;
        }

        #endregion

        #region Eventos de Destino e Orientação

        private void RadioDestino_CheckedChanged(Object sender, EventArgs e)
        {
            try
            {
                RadioButton radioAtual = (RadioButton)sender;
                // Tag holds a boxed DestinoImpressaoTipo, so the as-cast yields it as a nullable
                // value.
                this.destinoImpressaoTipo = radioAtual.Tag as DestinoImpressaoTipo?;
                // The printer list and orientation stay enabled for printer and screen, and are
                // disabled for PDF.
                bool enabled = CollectionUtils.In(this.destinoImpressaoTipo, DestinoImpressaoTipo.Impressora, DestinoImpressaoTipo.Tela);
                cbxImpressoraNome.Enabled = enabled;
                radioRetrato.Enabled = enabled;
                radioPaisagem.Enabled = enabled;

            }
            catch
            {
            }
        } 

        private void RadioOrientacao_CheckedChanged(Object sender, EventArgs e)
        {
            try
            {
                RadioButton radioAtual = (RadioButton)sender;
                // Tag is true on radioPaisagem and false on radioRetrato, as set in InitComponent.
                this.Paisagem = Convert.ToBoolean(radioAtual.Tag);
            }
            catch
            {
            }
        }

        private void FrmSelecionaDestinoImpressao_KeyDown(Object sender, KeyEventArgs e)
        {
            try
            {
                // KeyPreview is on, so these keys reach the form whichever control has focus.
                switch (e.KeyCode)
                {
                    case Keys.Return:
                        {
                            // A focused button handles Enter itself. Elsewhere, Enter moves focus
                            // to the next tab stop and wraps around at the end.
                            if (btnOk.Focused || btnCancelar.Focused)
                                return;

                            base.SelectNextControl(this.ActiveControl, true, true, true, true);
                            break;
                        }
                    case Keys.Escape:
                        btnCancelar.PerformClick();
                        break;
                    case Keys.F12:
                        btnOk.PerformClick();
                        break;
                    // Digit keys match the (1), (2), (3) hints in the destination radio captions.
                    case Keys.D1:
                    case Keys.NumPad1:
                        radioImpressora.Checked = true;
                        break;
                    case Keys.D2:
                    case Keys.NumPad2:
                        radioTela.Checked = true;
                        break;
                    case Keys.D3:
                    case Keys.NumPad3:
                        radioPdf.Checked = true;
                        break;
                }
            }
            catch
            {
            }
        }

        private void LblMaisMenos_Click(Object sender, EventArgs e)
        {
            Label lbl = (Label)sender;

            // A ">" in the caption marks the collapsed state; each click swaps the caption and
            // shows or hides the orientation group.
            if (lbl.Text.Contains(">"))
            {
                lbl.Text = "Menos Opções <<";
                groupOrientacao.Visible = true;
            }
            else
            {
                lbl.Text = "Mais Opções >>";
                groupOrientacao.Visible = false;
            }
            // Recentering is needed because AutoSize changes the form height when the group
            // appears or disappears.
            this.CenterForm();
        }

        private void CenterForm()
        {
            // Owner is set when ShowDialog received a non-null owner.
            if(this.Owner == null)
            {
                this.CenterToScreen();
            }
            else
            {
                this.CenterToParent();
            }
        }

        #endregion

        #region designer

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.groupDestino = new System.Windows.Forms.GroupBox();
            this.pnllayoutDestino = new System.Windows.Forms.TableLayoutPanel();
            this.radioImpressora = new System.Windows.Forms.RadioButton();
            this.radioTela = new System.Windows.Forms.RadioButton();
            this.radioPdf = new System.Windows.Forms.RadioButton();
            this.groupImpressora = new System.Windows.Forms.GroupBox();
            this.pnlLayoutImpressora = new System.Windows.Forms.TableLayoutPanel();
            this.lblImpressoraNome = new System.Windows.Forms.Label();
            this.cbxImpressoraNome = new System.Windows.Forms.ComboBox();
            this.pnlBotoes = new System.Windows.Forms.FlowLayoutPanel();
            this.btnCancelar = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.groupOrientacao = new System.Windows.Forms.GroupBox();
            this.pnlLayoutOrientacao = new System.Windows.Forms.TableLayoutPanel();
            this.radioPaisagem = new System.Windows.Forms.RadioButton();
            this.radioRetrato = new System.Windows.Forms.RadioButton();
            this.lblMaisMenos = new System.Windows.Forms.Label();
            this.pnlLayout.SuspendLayout();
            this.groupDestino.SuspendLayout();
            this.pnllayoutDestino.SuspendLayout();
            this.groupImpressora.SuspendLayout();
            this.pnlLayoutImpressora.SuspendLayout();
            this.pnlBotoes.SuspendLayout();
            this.groupOrientacao.SuspendLayout();
            this.pnlLayoutOrientacao.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.groupDestino, 0, 0);
            this.pnlLayout.Controls.Add(this.groupImpressora, 0, 1);
            this.pnlLayout.Controls.Add(this.pnlBotoes, 0, 4);
            this.pnlLayout.Controls.Add(this.groupOrientacao, 0, 3);
            this.pnlLayout.Controls.Add(this.lblMaisMenos, 0, 2);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10);
            this.pnlLayout.RowCount = 6;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(448, 289);
            this.pnlLayout.TabIndex = 0;
            // 
            // groupDestino
            // 
            this.groupDestino.AutoSize = true;
            this.groupDestino.Controls.Add(this.pnllayoutDestino);
            this.groupDestino.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupDestino.Location = new System.Drawing.Point(10, 10);
            this.groupDestino.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.groupDestino.Name = "groupDestino";
            this.groupDestino.Padding = new System.Windows.Forms.Padding(10);
            this.groupDestino.Size = new System.Drawing.Size(428, 56);
            this.groupDestino.TabIndex = 0;
            this.groupDestino.TabStop = false;
            this.groupDestino.Text = "Destino";
            // 
            // pnllayoutDestino
            // 
            this.pnllayoutDestino.AutoSize = true;
            this.pnllayoutDestino.ColumnCount = 3;
            this.pnllayoutDestino.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnllayoutDestino.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnllayoutDestino.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnllayoutDestino.Controls.Add(this.radioImpressora, 0, 0);
            this.pnllayoutDestino.Controls.Add(this.radioTela, 1, 0);
            this.pnllayoutDestino.Controls.Add(this.radioPdf, 2, 0);
            this.pnllayoutDestino.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnllayoutDestino.Location = new System.Drawing.Point(10, 23);
            this.pnllayoutDestino.Margin = new System.Windows.Forms.Padding(0);
            this.pnllayoutDestino.Name = "pnllayoutDestino";
            this.pnllayoutDestino.RowCount = 1;
            this.pnllayoutDestino.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnllayoutDestino.Size = new System.Drawing.Size(408, 23);
            this.pnllayoutDestino.TabIndex = 0;
            // 
            // radioImpressora
            // 
            this.radioImpressora.AutoSize = true;
            this.radioImpressora.Location = new System.Drawing.Point(3, 3);
            this.radioImpressora.Name = "radioImpressora";
            this.radioImpressora.Size = new System.Drawing.Size(88, 17);
            this.radioImpressora.TabIndex = 0;
            this.radioImpressora.TabStop = true;
            this.radioImpressora.Text = "Impressora(1)";
            this.radioImpressora.UseVisualStyleBackColor = true;
            this.radioImpressora.CheckedChanged += new System.EventHandler(this.RadioDestino_CheckedChanged);
            // 
            // radioTela
            // 
            this.radioTela.AutoSize = true;
            this.radioTela.Location = new System.Drawing.Point(97, 3);
            this.radioTela.Name = "radioTela";
            this.radioTela.Size = new System.Drawing.Size(58, 17);
            this.radioTela.TabIndex = 1;
            this.radioTela.TabStop = true;
            this.radioTela.Text = "Tela(2)";
            this.radioTela.UseVisualStyleBackColor = true;
            this.radioTela.CheckedChanged += new System.EventHandler(this.RadioDestino_CheckedChanged);
            // 
            // radioPdf
            // 
            this.radioPdf.AutoSize = true;
            this.radioPdf.Location = new System.Drawing.Point(161, 3);
            this.radioPdf.Name = "radioPdf";
            this.radioPdf.Size = new System.Drawing.Size(58, 17);
            this.radioPdf.TabIndex = 2;
            this.radioPdf.TabStop = true;
            this.radioPdf.Text = "PDF(3)";
            this.radioPdf.UseVisualStyleBackColor = true;
            this.radioPdf.CheckedChanged += new System.EventHandler(this.RadioDestino_CheckedChanged);
            // 
            // groupImpressora
            // 
            this.groupImpressora.AutoSize = true;
            this.groupImpressora.Controls.Add(this.pnlLayoutImpressora);
            this.groupImpressora.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupImpressora.Location = new System.Drawing.Point(10, 76);
            this.groupImpressora.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.groupImpressora.Name = "groupImpressora";
            this.groupImpressora.Padding = new System.Windows.Forms.Padding(10);
            this.groupImpressora.Size = new System.Drawing.Size(428, 60);
            this.groupImpressora.TabIndex = 1;
            this.groupImpressora.TabStop = false;
            this.groupImpressora.Text = "Impressora";
            // 
            // pnlLayoutImpressora
            // 
            this.pnlLayoutImpressora.AutoSize = true;
            this.pnlLayoutImpressora.ColumnCount = 2;
            this.pnlLayoutImpressora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutImpressora.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutImpressora.Controls.Add(this.lblImpressoraNome, 0, 0);
            this.pnlLayoutImpressora.Controls.Add(this.cbxImpressoraNome, 1, 0);
            this.pnlLayoutImpressora.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutImpressora.Location = new System.Drawing.Point(10, 23);
            this.pnlLayoutImpressora.Name = "pnlLayoutImpressora";
            this.pnlLayoutImpressora.RowCount = 1;
            this.pnlLayoutImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayoutImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutImpressora.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayoutImpressora.Size = new System.Drawing.Size(408, 27);
            this.pnlLayoutImpressora.TabIndex = 0;
            // 
            // lblImpressoraNome
            // 
            this.lblImpressoraNome.AutoSize = true;
            this.lblImpressoraNome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblImpressoraNome.Location = new System.Drawing.Point(1, 1);
            this.lblImpressoraNome.Margin = new System.Windows.Forms.Padding(1);
            this.lblImpressoraNome.Name = "lblImpressoraNome";
            this.lblImpressoraNome.Size = new System.Drawing.Size(38, 25);
            this.lblImpressoraNome.TabIndex = 0;
            this.lblImpressoraNome.Text = "Nome:";
            this.lblImpressoraNome.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cbxImpressoraNome
            // 
            this.cbxImpressoraNome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cbxImpressoraNome.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbxImpressoraNome.FormattingEnabled = true;
            this.cbxImpressoraNome.Location = new System.Drawing.Point(43, 3);
            this.cbxImpressoraNome.Name = "cbxImpressoraNome";
            this.cbxImpressoraNome.Size = new System.Drawing.Size(362, 21);
            this.cbxImpressoraNome.TabIndex = 1;
            // 
            // pnlBotoes
            // 
            this.pnlBotoes.AutoSize = true;
            this.pnlBotoes.Controls.Add(this.btnCancelar);
            this.pnlBotoes.Controls.Add(this.btnOk);
            this.pnlBotoes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlBotoes.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.pnlBotoes.Location = new System.Drawing.Point(10, 235);
            this.pnlBotoes.Margin = new System.Windows.Forms.Padding(0);
            this.pnlBotoes.Name = "pnlBotoes";
            this.pnlBotoes.Size = new System.Drawing.Size(428, 36);
            this.pnlBotoes.TabIndex = 4;
            // 
            // btnCancelar
            // 
            this.btnCancelar.Location = new System.Drawing.Point(288, 0);
            this.btnCancelar.Margin = new System.Windows.Forms.Padding(0);
            this.btnCancelar.Name = "btnCancelar";
            this.btnCancelar.Size = new System.Drawing.Size(140, 36);
            this.btnCancelar.TabIndex = 1;
            this.btnCancelar.Text = "&Cancelar (Esc)";
            this.btnCancelar.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(143, 0);
            this.btnOk.Margin = new System.Windows.Forms.Padding(0, 0, 5, 0);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(140, 36);
            this.btnOk.TabIndex = 0;
            this.btnOk.Text = "&Imprimir (F12)";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // groupOrientacao
            // 
            this.groupOrientacao.AutoSize = true;
            this.groupOrientacao.Controls.Add(this.pnlLayoutOrientacao);
            this.groupOrientacao.Dock = System.Windows.Forms.DockStyle.Top;
            this.groupOrientacao.Location = new System.Drawing.Point(10, 169);
            this.groupOrientacao.Margin = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.groupOrientacao.Name = "groupOrientacao";
            this.groupOrientacao.Padding = new System.Windows.Forms.Padding(10);
            this.groupOrientacao.Size = new System.Drawing.Size(428, 56);
            this.groupOrientacao.TabIndex = 2;
            this.groupOrientacao.TabStop = false;
            this.groupOrientacao.Text = "Orientação";
            // 
            // pnlLayoutOrientacao
            // 
            this.pnlLayoutOrientacao.AutoSize = true;
            this.pnlLayoutOrientacao.ColumnCount = 2;
            this.pnlLayoutOrientacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.pnlLayoutOrientacao.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutOrientacao.Controls.Add(this.radioPaisagem, 1, 0);
            this.pnlLayoutOrientacao.Controls.Add(this.radioRetrato, 0, 0);
            this.pnlLayoutOrientacao.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayoutOrientacao.Location = new System.Drawing.Point(10, 23);
            this.pnlLayoutOrientacao.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayoutOrientacao.Name = "pnlLayoutOrientacao";
            this.pnlLayoutOrientacao.RowCount = 1;
            this.pnlLayoutOrientacao.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayoutOrientacao.Size = new System.Drawing.Size(408, 23);
            this.pnlLayoutOrientacao.TabIndex = 0;
            // 
            // radioPaisagem
            // 
            this.radioPaisagem.AutoSize = true;
            this.radioPaisagem.Location = new System.Drawing.Point(69, 3);
            this.radioPaisagem.Name = "radioPaisagem";
            this.radioPaisagem.Size = new System.Drawing.Size(71, 17);
            this.radioPaisagem.TabIndex = 2;
            this.radioPaisagem.TabStop = true;
            this.radioPaisagem.Text = "Paisagem";
            this.radioPaisagem.UseVisualStyleBackColor = true;
            this.radioPaisagem.CheckedChanged += new System.EventHandler(this.RadioOrientacao_CheckedChanged);
            // 
            // radioRetrato
            // 
            this.radioRetrato.AutoSize = true;
            this.radioRetrato.Location = new System.Drawing.Point(3, 3);
            this.radioRetrato.Name = "radioRetrato";
            this.radioRetrato.Size = new System.Drawing.Size(60, 17);
            this.radioRetrato.TabIndex = 1;
            this.radioRetrato.TabStop = true;
            this.radioRetrato.Text = "Retrato";
            this.radioRetrato.UseVisualStyleBackColor = true;
            this.radioRetrato.CheckedChanged += new System.EventHandler(this.RadioOrientacao_CheckedChanged);
            // 
            // lblMaisMenos
            // 
            this.lblMaisMenos.AutoSize = true;
            this.lblMaisMenos.Location = new System.Drawing.Point(13, 146);
            this.lblMaisMenos.Margin = new System.Windows.Forms.Padding(3, 0, 3, 10);
            this.lblMaisMenos.Name = "lblMaisMenos";
            this.lblMaisMenos.Size = new System.Drawing.Size(84, 13);
            this.lblMaisMenos.TabIndex = 5;
            this.lblMaisMenos.Text = "Mais Opções >>";
            this.lblMaisMenos.Click += new System.EventHandler(this.LblMaisMenos_Click);
            // 
            // FrmSelecionaDestinoImpressao
            // 
            this.ClientSize = new System.Drawing.Size(448, 289);
            this.Controls.Add(this.pnlLayout);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSelecionaDestinoImpressao";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Imprimir";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FrmSelecionaDestinoImpressao_KeyDown);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.groupDestino.ResumeLayout(false);
            this.groupDestino.PerformLayout();
            this.pnllayoutDestino.ResumeLayout(false);
            this.pnllayoutDestino.PerformLayout();
            this.groupImpressora.ResumeLayout(false);
            this.groupImpressora.PerformLayout();
            this.pnlLayoutImpressora.ResumeLayout(false);
            this.pnlLayoutImpressora.PerformLayout();
            this.pnlBotoes.ResumeLayout(false);
            this.groupOrientacao.ResumeLayout(false);
            this.groupOrientacao.PerformLayout();
            this.pnlLayoutOrientacao.ResumeLayout(false);
            this.pnlLayoutOrientacao.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        #endregion

        #region Designer generated code

        private System.Windows.Forms.TableLayoutPanel pnlLayout;
        private System.Windows.Forms.GroupBox groupDestino;
        private System.Windows.Forms.TableLayoutPanel pnllayoutDestino;
        private System.Windows.Forms.RadioButton radioImpressora;
        private System.Windows.Forms.RadioButton radioTela;
        private System.Windows.Forms.RadioButton radioPdf;
        private System.Windows.Forms.GroupBox groupImpressora;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutImpressora;
        private System.Windows.Forms.Label lblImpressoraNome;
        /// <summary>
        /// The DropDownList style limits the value to listed printer names, which ListarImpressoras
        /// relies on when it assigns Text.
        /// </summary>
        private System.Windows.Forms.ComboBox cbxImpressoraNome;
        private System.Windows.Forms.FlowLayoutPanel pnlBotoes;
        private System.Windows.Forms.Button btnCancelar;
        /// <summary>
        /// Its OK DialogResult, set in InitComponent, is the only outcome
        /// SelecionarDestinoImpressaoInternal accepts.
        /// </summary>
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.GroupBox groupOrientacao;
        private System.Windows.Forms.TableLayoutPanel pnlLayoutOrientacao;
        private System.Windows.Forms.RadioButton radioPaisagem;
        private System.Windows.Forms.RadioButton radioRetrato;
        private System.Windows.Forms.Label lblMaisMenos;

        #endregion
    }
}

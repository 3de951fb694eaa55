/*
 * Shows the outcome of an e-Pharma authorization in a modal dialog: the patient, the validity
 * date, one grid row per medicine and four money totals. In sale mode it also lets the operator
 * attach prescription images and confirm the sale, or cancel the authorization. The two static
 * MostrarRetorno entry points build it either in consult mode, with no callbacks and close-only
 * behaviour, or in sale mode with the callbacks. The constructor works out once whether the
 * authorization is valid. That flag and isConsulta together decide which buttons and hotkeys the
 * Shown handler reveals, whether OnFormClosing blocks closing, and whether key presses reach the
 * base form. Attached files exist only as UcEpharmaCopiaReceitaTemplate controls inside
 * pnlReceitas, and confirming collects their paths for the sale callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Epharma;
using PelnoDex.PDV.Epharma.Enums;
using PelnoDex.PDV.Epharma.Model;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Gui.UserControls;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Sistema;

namespace PelnoDex.PDV.Forms.Epharma
{
    /// <summary>
    /// Reuses BtnConfirmar, BtnCancelar, titleBar and the panel layout inherited from
    /// FrmDialogConfirm, changing their text, visibility and key bindings per mode.
    /// </summary>
    public class FrmEpharmaAutorizacaoRetorno : FrmDialogConfirm
    {
        private readonly string numeroAutorizacao;
        private readonly string paciente;
        private readonly DateTime? validade;
        private readonly CopiaReceitaEnum copiaReceita;
        /// <summary>
        /// Bound to the grid and summed for the totals; every line counts toward the totals,
        /// rejected ones included.
        /// </summary>
        private readonly IList<MedicamentoRetorno> informacoesMedicamentos;
        /// <summary>
        /// Receives the distinct full paths of the attached prescription images when the sale is
        /// confirmed.
        /// </summary>
        private readonly Action<IList<string>> onConfirmaEfetuacaoVenda;
        /// <summary>
        /// Invoked when the operator cancels a valid authorization, and also when a sale-mode
        /// dialog showing an invalid result closes.
        /// </summary>
        private readonly Action onAutorizacaoCancelada;
        /// <summary>
        /// True only through the MostrarRetorno overload without callbacks.
        /// </summary>
        private readonly bool isConsulta;
        /// <summary>
        /// Computed once in the constructor and never changed afterwards, so every handler sees the
        /// same mode.
        /// </summary>
        private readonly bool isAutorizacaoValida;

        private Veltatec.Util.Lib.Windows.Controls.PDataGridView dataGrid;
        private TableLayoutPanel pnlLayout;
        private TableLayoutPanel pnlTopo;
        private Label lblUsuarioInfo;
        private Label lblUsuario;
        private Label lblValidadeInfo;
        private Label lblValidade;
        private TableLayoutPanel pnlTotais;
        private Label label1;
        private Label label2;
        private Label lblTotalPrecoPagarInfo;
        private Label lblTotalPrecoMaximo;
        private Label lblTotalPrecoVenda;
        private Label lblTotalPrecoPagar;
        private Label label3;
        private Label lblTotalValorRepasse;
        private Panel pnlReceitas;
        private Button btnAnexarReceita;
        private TableLayoutPanel pnlAnexarReceita;
        private Label lblTotalReceitas;

        /// <summary>
        /// Consult overload: passes null callbacks and isConsulta true, so the dialog only displays
        /// the data and closes.
        /// </summary>
        public static void MostrarRetorno(string numeroAutorizacao, string codigoResposta, string paciente, DateTime? validade, CopiaReceitaEnum copiaReceita, IList<MedicamentoRetorno> informacoesMedicamentos)
        {
            using (var frm = new FrmEpharmaAutorizacaoRetorno(numeroAutorizacao, codigoResposta, paciente, validade, copiaReceita, informacoesMedicamentos, null, null, true))
            {
                frm.ShowDialog(Global.FrmMain);
            }
        }

        /// <summary>
        /// Sale overload: the dialog stays open until the operator confirms the sale or cancels the
        /// authorization, unless the result is invalid.
        /// </summary>
        public static void MostrarRetorno(string numeroAutorizacao, string codigoResposta, string paciente, DateTime? validade, CopiaReceitaEnum copiaReceita, IList<MedicamentoRetorno> informacoesMedicamentos, Action<IList<string>> onConfirmaEfetuacaoVenda, Action onAutorizacaoCancelada)
        {
            using (var frm = new FrmEpharmaAutorizacaoRetorno(numeroAutorizacao, codigoResposta, paciente, validade, copiaReceita, informacoesMedicamentos, onConfirmaEfetuacaoVenda, onAutorizacaoCancelada, false))
            {
                frm.ShowDialog(Global.FrmMain);
            }
        }

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first because InitComponent configures the controls it
        /// creates.
        /// </summary>
        public FrmEpharmaAutorizacaoRetorno()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the controls exist before these fields are
        /// set; the fields are read only when the Shown event fires.
        /// </summary>
        public FrmEpharmaAutorizacaoRetorno(string numeroAutorizacao, string codigoResposta, string paciente, DateTime? validade, CopiaReceitaEnum copiaReceita, IList<MedicamentoRetorno> informacoesMedicamentos, Action<IList<string>> onConfirmaEfetuacaoVenda, Action onAutorizacaoCancelada, bool isConsulta)
            : this()
        {
            this.numeroAutorizacao = numeroAutorizacao;
            this.paciente = paciente;
            this.validade = validade;
            this.copiaReceita = copiaReceita;
            this.informacoesMedicamentos = informacoesMedicamentos;
            this.onConfirmaEfetuacaoVenda = onConfirmaEfetuacaoVenda;
            this.onAutorizacaoCancelada = onAutorizacaoCancelada;
            this.isConsulta = isConsulta;

            // The authorization is valid only when the response code is "00" and no line has a
            // rejection reason. A "00" response with one line carrying a non-empty MotivoRejeicao
            // is therefore invalid, as is any other code.
            var medicamentosRejeitados = informacoesMedicamentos.Where(m => !String.IsNullOrEmpty(m.MotivoRejeicao)).ToArray();
            this.isAutorizacaoValida = codigoResposta == "00" && !medicamentosRejeitados.Any();
        }

        /// <summary>
        /// Starts with every action control hidden or disabled; the Shown handler reveals them
        /// according to mode and validity.
        /// </summary>
        private void InitComponent()
        {
            Title = "e-Pharma";
            // The default action keys are turned off so that the Shown handler can register keys
            // per mode itself.
            createDefaultActionsKeys = false;

            // Eventos
            Shown += FrmEpharmaMostraMedicamentosAutorizados_Shown;
            KeyDown += FrmEpharmaMostraMedicamentosAutorizados_KeyDown;

            // Inicializações
            lblUsuario.Font = new Font(lblUsuario.Font.Name, FONT_SIZE_LARGE, FontStyle.Bold);
            lblValidade.Font = new Font(lblUsuario.Font.Name, FONT_SIZE_LARGE, FontStyle.Bold);
            lblTotalPrecoPagarInfo.Font = new Font(lblTotalPrecoPagarInfo.Font, FontStyle.Bold);
            lblTotalPrecoPagar.Font = new Font(lblTotalPrecoPagar.Font, FontStyle.Bold);

            // The attach button stays hidden unless the Shown handler finds sale mode with a valid
            // authorization and a prescription flag above zero.
            btnAnexarReceita.Enabled = false;
            btnAnexarReceita.Visible = false;
            btnAnexarReceita.Image = Veltatec.Win.UI.Properties.Resources.ImgBtnMais;
            btnAnexarReceita.Click += BtnAnexarReceita_Click;

            pnlAnexarReceita.Visible = false;
            pnlReceitas.Visible = false;

            BtnConfirmar.Text = "Efetuar Venda";
            BtnConfirmar.Width = 150;
            // Confirming is offered only for a valid authorization in sale mode.
            BtnConfirmar.Visible = false;
            BtnConfirmar.Enabled = false;
            BtnConfirmar.Click += BtnConfirmar_Click;
            BtnCancelar.Text = "Sair";

            dataGrid.ConfigureDefaultAttributes();
            dataGrid.SetDefaultFontSize(FontStyle.Regular);
            // Colunas
            var colName = "CodigoMedicamento";
            var colEan = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "EAN",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            };
            dataGrid.Columns.Add(colEan);

            colName = "NomeMedicamento";
            var colDescricao = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "Descrição",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            };
            dataGrid.Columns.Add(colDescricao);

            colName = "QuantidadeAprovada";
            // The "00" format pads the quantity, so 5 shows as "05".
            var colQtdeAprov = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "Qtde",
                Width = 50,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "00"
                }
            };
            dataGrid.Columns.Add(colQtdeAprov);

            colName = "PrecoMaximoConsumidor";
            var colPreco = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "PMC",
                Width = 80,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };
            dataGrid.Columns.Add(colPreco);

            // The "PV" column shows PrecoFabricaUnitario, the same value summed into
            // lblTotalPrecoVenda.
            colName = "PrecoFabricaUnitario";
            var colRepasse = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "PV",
                Width = 80,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };
            dataGrid.Columns.Add(colRepasse);

            colName = "PrecoVenda";
            var colTotal = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "Valor Pagar",
                Width = 80,
                DefaultCellStyle = new DataGridViewCellStyle
                {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };
            dataGrid.Columns.Add(colTotal);

            // Shows the raw rejection code; clicking the row, when the authorization is invalid,
            // shows its description.
            colName = "MotivoRejeicao";
            var colMotivoRejeicao = new DataGridViewTextBoxColumn
            {
                DataPropertyName = colName,
                Name = colName,
                HeaderText = "Mensagem",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            };
            dataGrid.Columns.Add(colMotivoRejeicao);

            // Padrão de colunas
            dataGrid.ConfigureHeaderStyle();
        }

        /// <summary>
        /// Fills the header, the totals and the grid, then sets up buttons and keys through one of
        /// three branches: valid consult, valid sale, or invalid.
        /// </summary>
        private void FrmEpharmaMostraMedicamentosAutorizados_Shown(object sender, EventArgs e)
        {
            try
            {
                var text = "Nº Autorização: " + numeroAutorizacao;
                // The title tells the operator whether a prescription copy is required or
                // optional.
                if (copiaReceita == CopiaReceitaEnum.ExigeReceita)
                {
                    text += " - " + "copiar receita";
                }
                else if (copiaReceita == CopiaReceitaEnum.ReceitaOpcional)
                {
                    text += " - " + "copiar receita (opcional)";
                }

                Title = text;
                lblUsuario.Text = paciente;
                // A null validity date leaves the label empty.
                lblValidade.Text = validade == null ? "" : FormaterUtils.FormatDate(validade);
                // Repaints the header before the totals and grid are computed and bound.
                Update();

                // Each total multiplies a unit value by QuantidadeAprovada. For example, PMC 10.50
                // × 2 plus 4.00 × 1 gives 25.00. ValorRepasseVarejo is totalled here but has no
                // grid column.
                lblTotalPrecoMaximo.Text = FormaterUtils.FormatDecimal(informacoesMedicamentos.Sum(x => x.PrecoMaximoConsumidor * x.QuantidadeAprovada));
                lblTotalPrecoVenda.Text = FormaterUtils.FormatDecimal(informacoesMedicamentos.Sum(x => x.PrecoFabricaUnitario * x.QuantidadeAprovada));
                lblTotalValorRepasse.Text = FormaterUtils.FormatDecimal(informacoesMedicamentos.Sum(x => x.ValorRepasseVarejo * x.QuantidadeAprovada));
                lblTotalPrecoPagar.Text = FormaterUtils.FormatDecimal(informacoesMedicamentos.Sum(x => x.PrecoVenda * x.QuantidadeAprovada));
                MostrarTotalCopias();

                if (isAutorizacaoValida)
                {
                    if (isConsulta)
                    {
                        this.AddNewActionKey(BtnCancelar, Keys.Escape, true);
                        BtnCancelar.Focus();
                    }
                    else
                    {
                        // Hiding the close box, together with OnFormClosing, leaves confirm or
                        // cancel as the only ways out.
                        titleBar.CloseBox = false;

                        BtnConfirmar.Visible = true;
                        BtnConfirmar.Enabled = true;
                        BtnCancelar.Text = "Cancelar Autorização";
                        BtnCancelar.Width = 180;
                        // This handler is attached only in this branch, so in consult mode and for
                        // invalid results the button keeps whatever behaviour the base gives it.
                        BtnCancelar.Click += BtnCancelar_Click;

                        this.AddNewActionKey(BtnConfirmar, Keys.F12, true);
                        this.AddNewActionKey(BtnCancelar, Keys.F11, true);

                        // Any flag value above zero enables attaching; only ExigeReceita later
                        // makes an attachment mandatory.
                        if (copiaReceita > 0)
                        {
                            btnAnexarReceita.Visible = true;
                            btnAnexarReceita.Enabled = true;
                            pnlAnexarReceita.Visible = true;
                            pnlReceitas.Visible = true;

                            this.AddNewActionKey(btnAnexarReceita, Keys.F10, true);
                        }

                        BtnConfirmar.Focus();
                    }
                }
                else
                {
                    this.AddNewActionKey(BtnCancelar, Keys.Escape, true);
                    BtnCancelar.Focus();
                }

                // The grid is bound last, after the buttons and keys are in place.
                dataGrid.DataSource = informacoesMedicamentos;
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Enter on the focused grid closes the dialog. In valid sale mode OnFormClosing cancels
        /// that close unless DialogResult is already OK.
        /// </summary>
        private void FrmEpharmaMostraMedicamentosAutorizados_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return && dataGrid.Focused)
            {
                e.SuppressKeyPress = true;
                this.Close();
            }
        }

        /// <summary>
        /// In valid sale mode, key presses are not passed to the base form, so only the registered
        /// F10/F11/F12 bindings act.
        /// </summary>
        public override void OnFormKeyPress(object sender, KeyPressEventArgs e)
        {
            if (isConsulta || !isAutorizacaoValida)
            {
                base.OnFormKeyPress(sender, e);
            }
        }

        /// <summary>
        /// Valid sale mode refuses to close unless a handler set DialogResult to OK. Sale mode with
        /// an invalid result fires the cancellation callback and reports OK. Consult mode closes
        /// normally.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (!isConsulta && isAutorizacaoValida && DialogResult != DialogResult.OK)
            {
                e.Cancel = true;
            }
            else
            {
                if (!isConsulta && !isAutorizacaoValida)
                {
                    onAutorizacaoCancelada?.Invoke();
                    // Setting OK here means a caller sees OK even when an invalid result was
                    // merely dismissed.
                    DialogResult = DialogResult.OK;
                }
                base.OnFormClosing(e);
            }
        }

        private void BtnCancelar_Click(object sender, EventArgs e)
        {
            try
            {
                // Asks for confirmation before firing the cancellation callback; answering No
                // leaves the dialog open.
                if (isAutorizacaoValida)
                {
                    var dr = PMessageBox.Show(this, "Deseja realmente cancelar a autorização?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr != DialogResult.Yes)
                    {
                        return;
                    }

                    onAutorizacaoCancelada?.Invoke();
                    // Setting DialogResult closes the modal dialog, and OnFormClosing lets it
                    // through because the result is OK.
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // The set drops duplicates, so the same file attached twice yields one path.
                var arquivos = new HashSet<string>();
                if (pnlReceitas.Controls.Count > 0)
                {
                    // Every child of pnlReceitas is expected to be a template, since only
                    // BtnAnexarReceita_Click adds to it.
                    var templates = pnlReceitas.Controls.Cast<UcEpharmaCopiaReceitaTemplate>().Where(t => t.FileInfo != null).ToList();
                    foreach (var template in templates)
                    {
                        arquivos.Add(template.FileInfo.FullName);
                    }
                }

                // Only ExigeReceita blocks confirming without an attachment; ReceitaOpcional
                // allows an empty array.
                if (copiaReceita == CopiaReceitaEnum.ExigeReceita && !arquivos.Any())
                {
                    this.ShowWarning("BtnConfirmar_Click", "É necessário anexar/copiar uma receita.");
                    return;
                }

                // The callback runs before DialogResult is set, so if it throws, the error is
                // shown and the dialog stays open.
                onConfirmaEfetuacaoVenda?.Invoke(arquivos.ToArray());
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        private void BtnAnexarReceita_Click(object sender, EventArgs e)
        {
            try
            {
                // The prompt tells the operator to attach again for a back side or another copy;
                // each attachment becomes its own template.
                var dr = PMessageBox.Show(this, $"Deseja anexar/copiar uma receita? (Caso a receita possua verso ou outra via, anexe a receita novamente).", "Anexar Receita", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr != DialogResult.Yes)
                {
                    return;
                }

                var openFile = new OpenFileDialog()
                {
                    Title = "Anexar Receita",
                    InitialDirectory = "MyPictures",
                    RestoreDirectory = true,
                    ShowReadOnly = true,
                    CheckFileExists = true,
                    CheckPathExists = true,
                    DefaultExt = "jpg",
                    Filter = "Arquivos de imagens|*.jpg;*.jpeg;*.bmp;*.tif;*.png"
                };
                dr = openFile.ShowDialog(this);
                if (dr != DialogResult.OK)
                {
                    return;
                }

                var fileInfo = new FileInfo(openFile.FileName);
                var template = UcEpharmaCopiaReceitaTemplate.Make(fileInfo);
                template.RemoverClick = RemoverCopiaReceita;
                // The colour is based on the count before adding: the first template is white, the
                // second keeps its own colour, and so on.
                template.BackColor = pnlReceitas.Controls.Count % 2 == 0 ? Color.White : template.BackColor;

                pnlReceitas.Controls.Add(template);
                pnlReceitas.Update();
                // Refreshes the attachment count label after the panel changes.
                MostrarTotalCopias();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Handed to each template as its remove callback. The template is removed from the panel,
        /// disposed and the count is refreshed; the remaining templates keep their colours.
        /// </summary>
        private void RemoverCopiaReceita(UcEpharmaCopiaReceitaTemplate template)
        {
            try
            {
                pnlReceitas.Controls.Remove(template);
                pnlReceitas.Update();
                template.Dispose();
                MostrarTotalCopias();
            }
            catch (Exception ex)
            {
                this.ShowError(ex);
            }
        }

        /// <summary>
        /// Counts the children of pnlReceitas, which are the attached templates.
        /// </summary>
        private void MostrarTotalCopias()
        {
            lblTotalReceitas.Text = $"{pnlReceitas.Controls.Count} cópia(s)";
            lblTotalReceitas.Update();
        }

        /// <summary>
        /// Draws a silver border around the attachment panel.
        /// </summary>
        private void PnlReceitas_Paint(object sender, PaintEventArgs e)
        {
            ((Control)sender).DrawRectangle(e.Graphics, Color.Silver, 2f);
        }

        private void DataGrid_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Rejection descriptions are shown only for invalid results, and only when the code
            // exists in the configured reason table; unknown codes show nothing.
            if (!isAutorizacaoValida)
            {
                var codigoMotivo = dataGrid.GetCurrentDataRow<MedicamentoRetorno>().MotivoRejeicao;
                if (!String.IsNullOrEmpty(codigoMotivo))
                {
                    var motivo = AppConfig.Epharma.Parametros.TabelaMotivos.FirstOrDefault(m => m.CodigoMotivo == codigoMotivo);
                    if (motivo != null)
                    {
                        this.ShowWarning("DataGrid_CellClick", motivo.DescricaoMotivo);
                    }
                }
            }
        }

        /// <summary>
        /// Disposes the designer container before the base form's own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout in five rows: header, attach bar, attachment panel (34 to 130 pixels
        /// tall), grid taking the remaining height, and totals.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FrmEpharmaAutorizacaoRetorno));
            this.pnlLayout = new TableLayoutPanel();
            this.dataGrid = new Veltatec.Util.Lib.Windows.Controls.PDataGridView();
            this.pnlTopo = new TableLayoutPanel();
            this.lblValidade = new Label();
            this.lblValidadeInfo = new Label();
            this.lblUsuarioInfo = new Label();
            this.lblUsuario = new Label();
            this.pnlTotais = new TableLayoutPanel();
            this.label3 = new Label();
            this.label1 = new Label();
            this.label2 = new Label();
            this.lblTotalPrecoPagarInfo = new Label();
            this.lblTotalPrecoMaximo = new Label();
            this.lblTotalPrecoVenda = new Label();
            this.lblTotalPrecoPagar = new Label();
            this.lblTotalValorRepasse = new Label();
            this.pnlReceitas = new Panel();
            this.pnlAnexarReceita = new TableLayoutPanel();
            this.btnAnexarReceita = new Button();
            this.lblTotalReceitas = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            ((ISupportInitialize)(this.dataGrid)).BeginInit();
            this.pnlTopo.SuspendLayout();
            this.pnlTotais.SuspendLayout();
            this.pnlAnexarReceita.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(799, 597);
            // 
            // titleBar
            // 
            this.titleBar.Size = new Size(799, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new Size(799, 509);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 541);
            this.bottomBar.Size = new Size(799, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.dataGrid, 0, 3);
            this.pnlLayout.Controls.Add(this.pnlTopo, 0, 0);
            this.pnlLayout.Controls.Add(this.pnlTotais, 0, 4);
            this.pnlLayout.Controls.Add(this.pnlReceitas, 0, 2);
            this.pnlLayout.Controls.Add(this.pnlAnexarReceita, 0, 1);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.pnlLayout.Size = new Size(779, 489);
            this.pnlLayout.TabIndex = 5;
            // 
            // dataGrid
            // 
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.AllowUserToOrderColumns = true;
            this.dataGrid.AllowUserToResizeRows = false;
            this.dataGrid.AlternatingRowsDefaultCellBackColor = Color.Empty;
            this.dataGrid.BackgroundColor = Color.White;
            this.dataGrid.ColumnHeadersHeight = 30;
            this.dataGrid.DataSourceType = null;
            this.dataGrid.DefaultCellSelectionBackColor = SystemColors.Highlight;
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.EditMode = DataGridViewEditMode.EditProgrammatically;
            this.dataGrid.EnableHeadersVisualStyles = false;
            this.dataGrid.GridColor = Color.Silver;
            this.dataGrid.ImageCheckAll = ((Bitmap)(resources.GetObject("dataGrid.ImageCheckAll")));
            this.dataGrid.ImageUncheckAll = ((Bitmap)(resources.GetObject("dataGrid.ImageUncheckAll")));
            this.dataGrid.Location = new Point(0, 120);
            this.dataGrid.Margin = new Padding(0);
            this.dataGrid.MousingOverRowsDefaultCellSelectionBackColor = Color.Empty;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.RowTemplate.Height = 30;
            this.dataGrid.ScrollBars = ScrollBars.Vertical;
            this.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGrid.Size = new Size(779, 279);
            this.dataGrid.TabIndex = 3;
            this.dataGrid.TabStop = false;
            this.dataGrid.CellClick += new DataGridViewCellEventHandler(this.DataGrid_CellClick);
            // 
            // pnlTopo
            // 
            this.pnlTopo.AutoSize = true;
            this.pnlTopo.ColumnCount = 4;
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle());
            this.pnlTopo.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlTopo.Controls.Add(this.lblValidade, 3, 0);
            this.pnlTopo.Controls.Add(this.lblValidadeInfo, 2, 0);
            this.pnlTopo.Controls.Add(this.lblUsuarioInfo, 0, 0);
            this.pnlTopo.Controls.Add(this.lblUsuario, 1, 0);
            this.pnlTopo.Dock = DockStyle.Top;
            this.pnlTopo.Location = new Point(0, 0);
            this.pnlTopo.Margin = new Padding(0, 0, 0, 10);
            this.pnlTopo.Name = "pnlTopo";
            this.pnlTopo.RowCount = 1;
            this.pnlTopo.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlTopo.Size = new Size(779, 20);
            this.pnlTopo.TabIndex = 0;
            // 
            // lblValidade
            // 
            this.lblValidade.AutoSize = true;
            this.lblValidade.Location = new Point(191, 1);
            this.lblValidade.Margin = new Padding(3, 1, 3, 1);
            this.lblValidade.Name = "lblValidade";
            this.lblValidade.Size = new Size(56, 18);
            this.lblValidade.TabIndex = 3;
            this.lblValidade.Text = "Validade";
            // 
            // lblValidadeInfo
            // 
            this.lblValidadeInfo.AutoSize = true;
            this.lblValidadeInfo.Dock = DockStyle.Left;
            this.lblValidadeInfo.Location = new Point(124, 1);
            this.lblValidadeInfo.Margin = new Padding(3, 1, 3, 1);
            this.lblValidadeInfo.Name = "lblValidadeInfo";
            this.lblValidadeInfo.Size = new Size(61, 18);
            this.lblValidadeInfo.TabIndex = 2;
            this.lblValidadeInfo.Text = "Validade:";
            this.lblValidadeInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblUsuarioInfo
            // 
            this.lblUsuarioInfo.AutoSize = true;
            this.lblUsuarioInfo.Dock = DockStyle.Left;
            this.lblUsuarioInfo.Location = new Point(3, 1);
            this.lblUsuarioInfo.Margin = new Padding(3, 1, 3, 1);
            this.lblUsuarioInfo.Name = "lblUsuarioInfo";
            this.lblUsuarioInfo.Size = new Size(57, 18);
            this.lblUsuarioInfo.TabIndex = 0;
            this.lblUsuarioInfo.Text = "Usuário:";
            this.lblUsuarioInfo.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lblUsuario
            // 
            this.lblUsuario.AutoSize = true;
            this.lblUsuario.Location = new Point(66, 1);
            this.lblUsuario.Margin = new Padding(3, 1, 3, 1);
            this.lblUsuario.Name = "lblUsuario";
            this.lblUsuario.Size = new Size(52, 18);
            this.lblUsuario.TabIndex = 1;
            this.lblUsuario.Text = "Usuário";
            // 
            // pnlTotais
            // 
            this.pnlTotais.AutoSize = true;
            this.pnlTotais.ColumnCount = 3;
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle());
            this.pnlTotais.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 131F));
            this.pnlTotais.Controls.Add(this.label3, 1, 2);
            this.pnlTotais.Controls.Add(this.label1, 1, 0);
            this.pnlTotais.Controls.Add(this.label2, 1, 1);
            this.pnlTotais.Controls.Add(this.lblTotalPrecoPagarInfo, 1, 3);
            this.pnlTotais.Controls.Add(this.lblTotalPrecoMaximo, 2, 0);
            this.pnlTotais.Controls.Add(this.lblTotalPrecoVenda, 2, 1);
            this.pnlTotais.Controls.Add(this.lblTotalPrecoPagar, 2, 3);
            this.pnlTotais.Controls.Add(this.lblTotalValorRepasse, 2, 2);
            this.pnlTotais.Dock = DockStyle.Bottom;
            this.pnlTotais.Location = new Point(0, 409);
            this.pnlTotais.Margin = new Padding(0, 10, 0, 0);
            this.pnlTotais.Name = "pnlTotais";
            this.pnlTotais.RowCount = 4;
            this.pnlTotais.RowStyles.Add(new RowStyle());
            this.pnlTotais.RowStyles.Add(new RowStyle());
            this.pnlTotais.RowStyles.Add(new RowStyle());
            this.pnlTotais.RowStyles.Add(new RowStyle());
            this.pnlTotais.Size = new Size(779, 80);
            this.pnlTotais.TabIndex = 4;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Dock = DockStyle.Fill;
            this.label3.Location = new Point(474, 41);
            this.label3.Margin = new Padding(3, 1, 3, 1);
            this.label3.Name = "label3";
            this.label3.Size = new Size(171, 18);
            this.label3.TabIndex = 2;
            this.label3.Text = "Total Valor do Repasse (R$):";
            this.label3.TextAlign = ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = DockStyle.Fill;
            this.label1.Location = new Point(474, 1);
            this.label1.Margin = new Padding(3, 1, 3, 1);
            this.label1.Name = "label1";
            this.label1.Size = new Size(171, 18);
            this.label1.TabIndex = 0;
            this.label1.Text = "Total Preço Máx. (R$):";
            this.label1.TextAlign = ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Dock = DockStyle.Fill;
            this.label2.Location = new Point(474, 21);
            this.label2.Margin = new Padding(3, 1, 3, 1);
            this.label2.Name = "label2";
            this.label2.Size = new Size(171, 18);
            this.label2.TabIndex = 1;
            this.label2.Text = "Total Preço de Venda (R$):";
            this.label2.TextAlign = ContentAlignment.TopRight;
            // 
            // lblTotalPrecoPagarInfo
            // 
            this.lblTotalPrecoPagarInfo.AutoSize = true;
            this.lblTotalPrecoPagarInfo.Dock = DockStyle.Fill;
            this.lblTotalPrecoPagarInfo.Location = new Point(474, 61);
            this.lblTotalPrecoPagarInfo.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalPrecoPagarInfo.Name = "lblTotalPrecoPagarInfo";
            this.lblTotalPrecoPagarInfo.Size = new Size(171, 18);
            this.lblTotalPrecoPagarInfo.TabIndex = 3;
            this.lblTotalPrecoPagarInfo.Text = "Total a Pagar (R$):";
            this.lblTotalPrecoPagarInfo.TextAlign = ContentAlignment.TopRight;
            // 
            // lblTotalPrecoMaximo
            // 
            this.lblTotalPrecoMaximo.AutoSize = true;
            this.lblTotalPrecoMaximo.Location = new Point(651, 1);
            this.lblTotalPrecoMaximo.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalPrecoMaximo.Name = "lblTotalPrecoMaximo";
            this.lblTotalPrecoMaximo.Size = new Size(34, 18);
            this.lblTotalPrecoMaximo.TabIndex = 4;
            this.lblTotalPrecoMaximo.Text = "0,00";
            // 
            // lblTotalPrecoVenda
            // 
            this.lblTotalPrecoVenda.AutoSize = true;
            this.lblTotalPrecoVenda.Location = new Point(651, 21);
            this.lblTotalPrecoVenda.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalPrecoVenda.Name = "lblTotalPrecoVenda";
            this.lblTotalPrecoVenda.Size = new Size(34, 18);
            this.lblTotalPrecoVenda.TabIndex = 5;
            this.lblTotalPrecoVenda.Text = "0,00";
            // 
            // lblTotalPrecoPagar
            // 
            this.lblTotalPrecoPagar.AutoSize = true;
            this.lblTotalPrecoPagar.Location = new Point(651, 61);
            this.lblTotalPrecoPagar.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalPrecoPagar.Name = "lblTotalPrecoPagar";
            this.lblTotalPrecoPagar.Size = new Size(34, 18);
            this.lblTotalPrecoPagar.TabIndex = 7;
            this.lblTotalPrecoPagar.Text = "0,00";
            // 
            // lblTotalValorRepasse
            // 
            this.lblTotalValorRepasse.AutoSize = true;
            this.lblTotalValorRepasse.Location = new Point(651, 41);
            this.lblTotalValorRepasse.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalValorRepasse.Name = "lblTotalValorRepasse";
            this.lblTotalValorRepasse.Size = new Size(34, 18);
            this.lblTotalValorRepasse.TabIndex = 6;
            this.lblTotalValorRepasse.Text = "0,00";
            // 
            // pnlReceitas
            // 
            this.pnlReceitas.AutoSize = true;
            this.pnlReceitas.Dock = DockStyle.Top;
            this.pnlReceitas.Location = new Point(0, 76);
            this.pnlReceitas.Margin = new Padding(0, 10, 0, 10);
            this.pnlReceitas.MaximumSize = new Size(0, 130);
            this.pnlReceitas.MinimumSize = new Size(0, 34);
            this.pnlReceitas.Name = "pnlReceitas";
            this.pnlReceitas.Padding = new Padding(1);
            this.pnlReceitas.Size = new Size(779, 34);
            this.pnlReceitas.TabIndex = 2;
            this.pnlReceitas.Paint += new PaintEventHandler(this.PnlReceitas_Paint);
            // 
            // pnlAnexarReceita
            // 
            this.pnlAnexarReceita.AutoSize = true;
            this.pnlAnexarReceita.ColumnCount = 2;
            this.pnlAnexarReceita.ColumnStyles.Add(new ColumnStyle());
            this.pnlAnexarReceita.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlAnexarReceita.Controls.Add(this.btnAnexarReceita, 0, 0);
            this.pnlAnexarReceita.Controls.Add(this.lblTotalReceitas, 1, 0);
            this.pnlAnexarReceita.Dock = DockStyle.Top;
            this.pnlAnexarReceita.Location = new Point(0, 30);
            this.pnlAnexarReceita.Margin = new Padding(0);
            this.pnlAnexarReceita.Name = "pnlAnexarReceita";
            this.pnlAnexarReceita.RowCount = 1;
            this.pnlAnexarReceita.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlAnexarReceita.Size = new Size(779, 36);
            this.pnlAnexarReceita.TabIndex = 1;
            // 
            // btnAnexarReceita
            // 
            this.btnAnexarReceita.BackColor = Color.White;
            this.btnAnexarReceita.FlatStyle = FlatStyle.Flat;
            this.btnAnexarReceita.ForeColor = Color.Black;
            this.btnAnexarReceita.ImageAlign = ContentAlignment.MiddleLeft;
            this.btnAnexarReceita.Location = new Point(0, 0);
            this.btnAnexarReceita.Margin = new Padding(0);
            this.btnAnexarReceita.Name = "btnAnexarReceita";
            this.btnAnexarReceita.Size = new Size(200, 36);
            this.btnAnexarReceita.TabIndex = 1;
            this.btnAnexarReceita.Text = "Anexar/Copiar Receita";
            this.btnAnexarReceita.UseVisualStyleBackColor = true;
            // 
            // lblTotalReceitas
            // 
            this.lblTotalReceitas.AutoSize = true;
            this.lblTotalReceitas.Dock = DockStyle.Fill;
            this.lblTotalReceitas.Location = new Point(203, 1);
            this.lblTotalReceitas.Margin = new Padding(3, 1, 3, 1);
            this.lblTotalReceitas.Name = "lblTotalReceitas";
            this.lblTotalReceitas.Size = new Size(573, 34);
            this.lblTotalReceitas.TabIndex = 2;
            this.lblTotalReceitas.Text = "Total: 0 cópia(s)";
            this.lblTotalReceitas.TextAlign = ContentAlignment.BottomRight;
            // 
            // FrmEpharmaAutorizacaoRetorno
            // 
            this.ClientSize = new Size(801, 599);
            this.Name = "FrmEpharmaAutorizacaoRetorno";
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            ((ISupportInitialize)(this.dataGrid)).EndInit();
            this.pnlTopo.ResumeLayout(false);
            this.pnlTopo.PerformLayout();
            this.pnlTotais.ResumeLayout(false);
            this.pnlTotais.PerformLayout();
            this.pnlAnexarReceita.ResumeLayout(false);
            this.pnlAnexarReceita.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

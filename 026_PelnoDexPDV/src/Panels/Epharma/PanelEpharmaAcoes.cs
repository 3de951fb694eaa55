/*
 * A popup panel offering four e-pharma actions as buttons stacked in a one-column table: balance
 * query, authorization query, authorization cancel and sale cancel. The panel is wrapped in a
 * FrmPopup1 and shown above the centre of a given control. Each button only hides the popup here.
 * The internal getters hand the buttons to other code in the assembly, which can attach its own
 * click handlers. Auto-sizing is set on the panel, pnlMain and the layout so the popup grows and
 * shrinks to fit the buttons.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Veltatec.Win.UI.Gui.Forms;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Properties;
using PelnoDex.PDV.Utils;

namespace PelnoDex.PDV.Panels.Epharma
{
    public class PanelEpharmaAcoes : PanelGenerico
    {
        private FrmPopup1 popupAcoes;
        private TableLayoutPanel pnlLayout;
        private IContainer components = null;
        private Button btnCancelarVenda;
        private Button btnCancelarAutorizacao;
        private Button btnConsultarSaldo;
        private Button btnConsultarAutorizacao;

        public PanelEpharmaAcoes()
        {
            InitializeComponent();
            // Must run after InitializeComponent, because it uses the designer-created layout and
            // buttons.
            InitComponent();
        }

        private void InitComponent()
        {
            // The popup takes this panel as its content. It is created once and reused by every
            // Show call.
            popupAcoes = new FrmPopup1(this);

            // AutoSize
            AutoSize = true;
            pnlMain.AutoSize = true;
            pnlLayout.AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlMain.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            pnlLayout.AutoSizeMode = AutoSizeMode.GrowAndShrink;

            // These hide handlers are subscribed in the constructor, so they run before any
            // handler that a caller later attaches through the getters.
            btnConsultarSaldo.Click += (sender, e) => popupAcoes.Hide();
            btnConsultarAutorizacao.Click += (sender, e) => popupAcoes.Hide();
            btnCancelarAutorizacao.Click += (sender, e) => popupAcoes.Hide();
            btnCancelarVenda.Click += (sender, e) => popupAcoes.Hide();
        }

        /// <summary>
        /// The given control is the anchor, and the popup opens above and centred on it.
        /// </summary>
        public void Show(Control control)
        {
            popupAcoes.Show(control, FrmPopup1.PopUpPosition.AboveCenter);
        }

        internal Button GetBtnConsultarSaldo() => btnConsultarSaldo;

        internal Button GetBtnConsultarAutorizacao() => btnConsultarAutorizacao;

        internal Button GetBtnCancelarAutorizacao() => btnCancelarAutorizacao;

        internal Button GetBtnCancelarVenda() => btnCancelarVenda;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlLayout = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancelarVenda = new System.Windows.Forms.Button();
            this.btnCancelarAutorizacao = new System.Windows.Forms.Button();
            this.btnConsultarSaldo = new System.Windows.Forms.Button();
            this.btnConsultarAutorizacao = new System.Windows.Forms.Button();
            this.pnlMain.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Controls.Add(this.pnlLayout);
            this.pnlMain.Size = new System.Drawing.Size(239, 199);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.btnCancelarVenda, 0, 3);
            this.pnlLayout.Controls.Add(this.btnCancelarAutorizacao, 0, 2);
            this.pnlLayout.Controls.Add(this.btnConsultarSaldo, 0, 0);
            this.pnlLayout.Controls.Add(this.btnConsultarAutorizacao, 0, 1);
            this.pnlLayout.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLayout.Location = new System.Drawing.Point(0, 0);
            this.pnlLayout.Margin = new System.Windows.Forms.Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.Padding = new System.Windows.Forms.Padding(10, 10, 10, 5);
            this.pnlLayout.RowCount = 5;
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.pnlLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.pnlLayout.Size = new System.Drawing.Size(239, 199);
            this.pnlLayout.TabIndex = 1;
            // 
            // btnCancelarVenda
            // 
            this.btnCancelarVenda.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelarVenda.BackColor = System.Drawing.Color.White;
            this.btnCancelarVenda.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelarVenda.ForeColor = System.Drawing.Color.Black;
            this.btnCancelarVenda.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancelarVenda.Location = new System.Drawing.Point(10, 151);
            this.btnCancelarVenda.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.btnCancelarVenda.Name = "btnCancelarVenda";
            this.btnCancelarVenda.Size = new System.Drawing.Size(219, 42);
            this.btnCancelarVenda.TabIndex = 3;
            this.btnCancelarVenda.Text = "Cancelar Venda";
            this.btnCancelarVenda.UseVisualStyleBackColor = true;
            // 
            // btnCancelarAutorizacao
            // 
            this.btnCancelarAutorizacao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancelarAutorizacao.BackColor = System.Drawing.Color.White;
            this.btnCancelarAutorizacao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnCancelarAutorizacao.ForeColor = System.Drawing.Color.Black;
            this.btnCancelarAutorizacao.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnCancelarAutorizacao.Location = new System.Drawing.Point(10, 104);
            this.btnCancelarAutorizacao.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.btnCancelarAutorizacao.Name = "btnCancelarAutorizacao";
            this.btnCancelarAutorizacao.Size = new System.Drawing.Size(219, 42);
            this.btnCancelarAutorizacao.TabIndex = 2;
            this.btnCancelarAutorizacao.Text = "Cancelar Autorização";
            this.btnCancelarAutorizacao.UseVisualStyleBackColor = true;
            // 
            // btnConsultarSaldo
            // 
            this.btnConsultarSaldo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConsultarSaldo.BackColor = System.Drawing.Color.White;
            this.btnConsultarSaldo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConsultarSaldo.ForeColor = System.Drawing.Color.Black;
            this.btnConsultarSaldo.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConsultarSaldo.Location = new System.Drawing.Point(10, 10);
            this.btnConsultarSaldo.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.btnConsultarSaldo.Name = "btnConsultarSaldo";
            this.btnConsultarSaldo.Size = new System.Drawing.Size(219, 42);
            this.btnConsultarSaldo.TabIndex = 0;
            this.btnConsultarSaldo.Text = "Consultar Saldo";
            this.btnConsultarSaldo.UseVisualStyleBackColor = true;
            // 
            // btnConsultarAutorizacao
            // 
            this.btnConsultarAutorizacao.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnConsultarAutorizacao.BackColor = System.Drawing.Color.White;
            this.btnConsultarAutorizacao.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConsultarAutorizacao.ForeColor = System.Drawing.Color.Black;
            this.btnConsultarAutorizacao.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnConsultarAutorizacao.Location = new System.Drawing.Point(10, 57);
            this.btnConsultarAutorizacao.Margin = new System.Windows.Forms.Padding(0, 0, 0, 5);
            this.btnConsultarAutorizacao.Name = "btnConsultarAutorizacao";
            this.btnConsultarAutorizacao.Size = new System.Drawing.Size(219, 42);
            this.btnConsultarAutorizacao.TabIndex = 1;
            this.btnConsultarAutorizacao.Text = "Consultar Autorização";
            this.btnConsultarAutorizacao.UseVisualStyleBackColor = true;
            // 
            // PanelEpharmaAcoes
            // 
            this.Name = "PanelEpharmaAcoes";
            this.Size = new System.Drawing.Size(239, 199);
            this.pnlMain.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}

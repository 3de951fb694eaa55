/*
 * Shows a modal list of the customer's cheque history and hands back the index the operator picks.
 * SelecionaHistorico builds the form with the caller's list, and the Shown handler turns each
 * entry into a display line in the same order. The list box position therefore lines up with the
 * caller's list. Confirming runs through BtnConfirmar_Click, either by clicking or by pressing
 * Enter in the list, and that handler refuses to close while nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Sistema;
using System.Drawing;

namespace PelnoDex.PDV.Forms.Pagamento
{
    public class FrmPagamentoChequeHistoricoList : FrmDialogConfirm
    {
        private readonly IList<ClienteHistoricoCheque> financeiroHistoricoChequeList;
        private TableLayoutPanel pnlLayout;
        private Label lblMsg;
        private ListBox listBoxOptions;
        private IContainer components = null;

        /// <summary>
        /// The list box index doubles as the index into financeiroHistoricoChequeList because Shown
        /// fills the box in list order.
        /// </summary>
        private int SelectedItem
        {
            get
            {
                return this.listBoxOptions.SelectedIndex;
            }
        }

        /// <summary>
        /// Returns true with the chosen index only when the dialog ends with OK. For example,
        /// picking the second of three cheques yields 1. Any other result leaves selectedItem null
        /// and returns false.
        /// </summary>
        public static bool SelecionaHistorico(IList<ClienteHistoricoCheque> financeiroHistoricoChequeList, out int? selectedItem)
        {
            selectedItem = null;

            using (var frm = new FrmPagamentoChequeHistoricoList(financeiroHistoricoChequeList))
            {
                var dialogResult = frm.ShowDialog(Global.FrmMain);
                if (dialogResult == DialogResult.OK)
                {
                    selectedItem = frm.SelectedItem;
                }
            }

            return selectedItem.HasValue;
        }

        public FrmPagamentoChequeHistoricoList()
        {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor first so the controls exist; the list is read
        /// later, when Shown fires.
        /// </summary>
        public FrmPagamentoChequeHistoricoList(
            IList<ClienteHistoricoCheque> financeiroHistoricoChequeList)
            : this()
        {
            this.financeiroHistoricoChequeList = financeiroHistoricoChequeList;
        }

        private void InitComponent()
        {
            Title = "Histórico de Cheques Emitidos";

            pnlLayout.Font = new Font(Font.Name, FONT_SIZE_LARGE, FontStyle.Regular);
            // Wired here rather than in InitializeComponent, so this dialog's own selection check
            // runs when the base confirm button is clicked.
            BtnConfirmar.Click += BtnConfirmar_Click;

            // Starts keyboard focus on the list so arrow keys and Enter work without clicking.
            ActiveControl = listBoxOptions;
        }

        private void FrmPagamentoChequeHistoricoList_Shown(object sender, EventArgs e)
        {
            try
            {
                // Repaints the form before the list is filled, so the dialog appears complete
                // while the options are built.
                Update();

                // One string per history entry; an empty history gives an empty list, and
                // confirming then only shows the warning.
                var opcoes = new string[financeiroHistoricoChequeList.Count];
                for (int i = 0; i < financeiroHistoricoChequeList.Count; i++)
                {
                    var deposito = financeiroHistoricoChequeList[i];
                    opcoes[i] = $"Ag {deposito.Agencia} - CC {deposito.NumeroConta} ({deposito.NomeRazao})";
                }

                listBoxOptions.DataSource = opcoes;
            }
            catch (Exception exc)
            {
                this.ShowError(exc);
            }
        }

        private void BtnConfirmar_Click(object sender, EventArgs e)
        {
            try
            {
                // A negative index means no row is selected. Stopping here keeps OK from ever
                // carrying an index of -1.
                if (listBoxOptions.SelectedIndex < 0)
                {
                    ShowWarning("Selecione uma conta.");
                    listBoxOptions.Focus();
                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exc)
            {
                this.ShowError(exc);
            }
        }

        private void ListBoxOptions_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Marks Enter as consumed and reuses the confirm handler, so the keyboard path
                // applies the same selection check.
                e.Handled = true;
                this.BtnConfirmar_Click(BtnConfirmar, e);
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
            this.listBoxOptions = new ListBox();
            this.lblMsg = new Label();
            this.pnlMain.SuspendLayout();
            this.pnlContent.SuspendLayout();
            this.pnlLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlMain
            // 
            this.pnlMain.Size = new Size(437, 421);
            // 
            // titleBar
            // 
            this.titleBar.Size = new Size(437, 32);
            // 
            // pnlContent
            // 
            this.pnlContent.Controls.Add(this.pnlLayout);
            this.pnlContent.Size = new Size(437, 333);
            // 
            // bottomBar
            // 
            this.bottomBar.Location = new Point(0, 365);
            this.bottomBar.Size = new Size(437, 56);
            // 
            // pnlLayout
            // 
            this.pnlLayout.ColumnCount = 1;
            this.pnlLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.pnlLayout.Controls.Add(this.listBoxOptions, 0, 1);
            this.pnlLayout.Controls.Add(this.lblMsg, 0, 0);
            this.pnlLayout.Dock = DockStyle.Fill;
            this.pnlLayout.Location = new Point(10, 10);
            this.pnlLayout.Margin = new Padding(0);
            this.pnlLayout.Name = "pnlLayout";
            this.pnlLayout.RowCount = 2;
            this.pnlLayout.RowStyles.Add(new RowStyle());
            this.pnlLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.pnlLayout.Size = new Size(417, 313);
            this.pnlLayout.TabIndex = 0;
            // 
            // listBoxOptions
            // 
            this.listBoxOptions.Dock = DockStyle.Fill;
            this.listBoxOptions.FormattingEnabled = true;
            this.listBoxOptions.ItemHeight = 26;
            this.listBoxOptions.Location = new Point(3, 35);
            this.listBoxOptions.Name = "listBoxOptions";
            this.listBoxOptions.Size = new Size(411, 275);
            this.listBoxOptions.TabIndex = 2;
            this.listBoxOptions.KeyDown += new KeyEventHandler(this.ListBoxOptions_KeyDown);
            // 
            // lblMsg
            // 
            this.lblMsg.AutoSize = true;
            this.lblMsg.Location = new Point(3, 3);
            this.lblMsg.Margin = new Padding(3);
            this.lblMsg.Name = "lblMsg";
            this.lblMsg.Size = new Size(212, 26);
            this.lblMsg.TabIndex = 1;
            this.lblMsg.Text = "Selecione uma conta";
            // 
            // FrmPagamentoChequeHistoricoList
            // 
            this.ClientSize = new Size(439, 423);
            this.Name = "FrmPagamentoChequeHistoricoList";
            this.Shown += new EventHandler(this.FrmPagamentoChequeHistoricoList_Shown);
            this.pnlMain.ResumeLayout(false);
            this.pnlMain.PerformLayout();
            this.pnlContent.ResumeLayout(false);
            this.pnlLayout.ResumeLayout(false);
            this.pnlLayout.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}

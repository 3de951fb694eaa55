/*
 * Lets the user pick one buyer from a list bound to a one-column grid, and hands back only that
 * buyer's name. SelecionarComprador shows the dialog modally and reads Comprador after OK.
 * Confirmar is reached from the button or from Return with the grid focused; it stores the current
 * row and closes with OK. The list is attached only once the form is shown.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;

namespace PelnoDex.PDV.Forms.Consultas.Cliente
{
    /// <summary>
    /// Picks one of the buyers known for a phone; Return on the grid confirms like the button.
    /// </summary>
    public class FrmCompradorSelecionaItemList : FrmDialogConfirm
    {
        private readonly IList<ClienteComprador> compradores;
        private PDataGridView dataGrid;

        /// <summary>
        /// True only when the dialog ends with OK and the chosen buyer has a name; a null Comprador
        /// and a null Nome both give false with nomeComprador left null.
        /// </summary>
        public static bool SelecionarComprador(IWin32Window owner, string fone, IList<ClienteComprador> compradores, out string nomeComprador)
        {
            nomeComprador = null;
            using (var frm = new FrmCompradorSelecionaItemList(fone, compradores))
            {
                if (frm.ShowDialog(owner) != DialogResult.OK)
                    return false;

                nomeComprador = frm.Comprador?.Nome;
                return nomeComprador != null;
            }
        }

        public FrmCompradorSelecionaItemList()
        {
            InitializeComponent();
        }

        private FrmCompradorSelecionaItemList(string fone, IList<ClienteComprador> compradores) : this()
        {
            this.compradores = compradores;
            Title = $"Compradores do fone '{fone}'";

            dataGrid.ConfigureDefaultAttributes();
            FontSizeHelper.SetDefaultFontSize(dataGrid);
            // The single column binds Nome through nameof, so renaming the property keeps the
            // column name and the binding in step.
            dataGrid.Columns.Add(new DataGridViewTextBoxColumn
            {
                Name = nameof(ClienteComprador.Nome),
                DataPropertyName = nameof(ClienteComprador.Nome),
                HeaderText = "Comprador",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            });

            Shown += (sender, e) =>
            {
                dataGrid.DataSource = this.compradores;
                dataGrid.Focus();
            };
            KeyDown += (sender, e) =>
            {
                // The form sees Return first through KeyPreview; SuppressKeyPress stops the grid
                // from also handling the key.
                if (e.KeyCode == Keys.Return && dataGrid.Focused)
                {
                    e.SuppressKeyPress = true;
                    Confirmar();
                }
            };
            BtnConfirmar.Click += (sender, e) => Confirmar();
        }

        internal ClienteComprador Comprador { get; private set; }

        private void Confirmar()
        {
            // With MultiSelect off and full-row selection, the current row is the highlighted one,
            // and it becomes the result.
            Comprador = dataGrid.GetCurrentDataRow<ClienteComprador>();
            DialogResult = DialogResult.OK;
        }

        private void InitializeComponent()
        {
            this.dataGrid = new PDataGridView();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();
            this.dataGrid.AllowUserToAddRows = false;
            this.dataGrid.AllowUserToDeleteRows = false;
            this.dataGrid.Dock = DockStyle.Fill;
            this.dataGrid.MultiSelect = false;
            this.dataGrid.Name = "dataGrid";
            this.dataGrid.RowHeadersVisible = false;
            this.dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.pnlContent.Controls.Add(this.dataGrid);
            this.ClientSize = new System.Drawing.Size(480, 360);
            this.KeyPreview = true;
            this.Name = "FrmCompradorSelecionaItemList";
            this.pnlContent.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

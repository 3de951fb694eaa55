/*
 * Shows a modal grid of the customers passed in and returns the one on the current row.
 * SelecionarClientePorCpfCnpj builds the dialog, shows it, and reads Cliente back only when the
 * dialog ends with OK. Confirmar is reached from the button, or from Return while the grid has
 * focus; it stores the current row and sets OK. The columns are added in the constructor with
 * names taken from the entity's properties, so each binds by DataPropertyName once the list is
 * attached on Shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Veltatec.Util.Lib.Windows.Controls;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;

namespace PelnoDex.PDV.Forms.Consultas.Cliente
{
    /// <summary>
    /// Picks one of the customers sharing a CPF/CNPJ; Return on the grid confirms like the button.
    /// </summary>
    public class FrmClienteSelcionaItemList : FrmDialogConfirm
    {
        private readonly IList<ClienteVW> clientes;
        private PDataGridView dataGrid;

        /// <summary>
        /// True only when the dialog ends with OK and Cliente is not null, so a true result always
        /// comes with a customer; cancelling leaves cliente null and returns false.
        /// </summary>
        public static bool SelecionarClientePorCpfCnpj(IWin32Window owner, string cpfCnpj, IList<ClienteVW> clientes, out ClienteVW cliente)
        {
            cliente = null;
            using (var frm = new FrmClienteSelcionaItemList(cpfCnpj, clientes))
            {
                if (frm.ShowDialog(owner) != DialogResult.OK)
                    return false;

                cliente = frm.Cliente;
                return cliente != null;
            }
        }

        public FrmClienteSelcionaItemList()
        {
            InitializeComponent();
        }

        private FrmClienteSelcionaItemList(string cpfCnpj, IList<ClienteVW> clientes) : this()
        {
            this.clientes = clientes;
            Title = $"Clientes de '{cpfCnpj}'";

            dataGrid.ConfigureDefaultAttributes();
            FontSizeHelper.SetDefaultFontSize(dataGrid);
            var entity = new ClienteVW();
            // The throwaway instance only serves as the target of the lambdas passed to
            // GetColumnName. Nome/Razão takes the spare width while the other columns fit their
            // cells.
            AddColumn(dataGrid.GetColumnName(() => entity.Id), "Cliente", DataGridViewAutoSizeColumnMode.AllCells);
            AddColumn(dataGrid.GetColumnName(() => entity.NomeRazao), "Nome/Razão", DataGridViewAutoSizeColumnMode.Fill);
            AddColumn(dataGrid.GetColumnName(() => entity.ApelidoFantasia), "Apelido/Fantasia", DataGridViewAutoSizeColumnMode.AllCells);
            AddColumn(dataGrid.GetColumnName(() => entity.Fone), "Fone", DataGridViewAutoSizeColumnMode.AllCells);

            // The list is bound and the grid focused once the form is on screen, so Return works
            // at once without a click on the grid.
            Shown += (sender, e) =>
            {
                dataGrid.DataSource = this.clientes;
                dataGrid.Focus();
            };
            KeyDown += (sender, e) =>
            {
                // KeyPreview lets the form see Return before the grid does; suppressing the key
                // keeps the grid from also handling it after Confirmar.
                if (e.KeyCode == Keys.Return && dataGrid.Focused)
                {
                    e.SuppressKeyPress = true;
                    Confirmar();
                }
            };
            BtnConfirmar.Click += (sender, e) => Confirmar();
        }

        internal ClienteVW Cliente { get; private set; }

        private void AddColumn(string name, string header, DataGridViewAutoSizeColumnMode autoSize)
        {
            // Name and DataPropertyName are the same string, so the property name both binds the
            // cell and identifies the column.
            dataGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = name, DataPropertyName = name, HeaderText = header, AutoSizeMode = autoSize });
        }

        private void Confirmar()
        {
            Cliente = dataGrid.GetCurrentDataRow<ClienteVW>();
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
            this.ClientSize = new System.Drawing.Size(640, 426);
            this.KeyPreview = true;
            this.Name = "FrmClienteSelcionaItemList";
            this.pnlContent.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}

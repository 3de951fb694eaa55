/*
 * Lets the user pick one product from the candidates found for a searched code. SelecionarProduto
 * creates the dialog with the code and list, shows it modally and returns the chosen row through
 * its out parameter. InitComponent builds four columns before Shown binds the list. The confirm
 * button and Enter on the grid both go through Confirmar, which stores the current row in Produto
 * and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Gui.Forms;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Extensions;

namespace PelnoDex.PDV.Forms.Consultas.Produto {
    public partial class FrmProdutoSelcionaItemList : FrmDialogConfirm {
        /// <summary>
        /// Set only by the two-argument constructor. With the parameterless one, the title ends in
        /// empty quotes and the grid is bound to null.
        /// </summary>
        private readonly string codigo;
        private readonly IList<ProdutoVW> produtos;

        public FrmProdutoSelcionaItemList() {
            InitializeComponent();
            InitComponent();
        }

        public FrmProdutoSelcionaItemList(string codigo, IList<ProdutoVW> produtos) : this() {
            this.codigo = codigo;
            this.produtos = produtos;
        }

        private void InitComponent() {
            Title = "Lista de Produtos";

            dataGrid.ConfigureDefaultAttributes();
            FontSizeHelper.SetDefaultFontSize(dataGrid);
            
            var entity = new ProdutoVW();

            // The property name taken from the expression serves as both DataPropertyName and
            // Name. This keeps each column bound to the matching ProdutoVW property.
            var columnName = dataGrid.GetColumnName(() => entity.Id);
            var column = new DataGridViewTextBoxColumn {
                DataPropertyName = columnName,
                Name = columnName,
                HeaderText = "Produto",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            };

            dataGrid.Columns.Add(column);

            columnName = dataGrid.GetColumnName(() => entity.Ean);
            column = new DataGridViewTextBoxColumn {
                DataPropertyName = columnName,
                Name = columnName,
                HeaderText = "EAN",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells
            };

            dataGrid.Columns.Add(column);

            columnName = dataGrid.GetColumnName(() => entity.Descricao);
            // Fill gives the description all width left over after the id and EAN columns size
            // themselves to their cells.
            column = new DataGridViewTextBoxColumn {
                DataPropertyName = columnName,
                Name = columnName,
                HeaderText = "Descrição",
                AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill
            };

            dataGrid.Columns.Add(column);

            columnName = dataGrid.GetColumnName(() => entity.PrecoTabela);
            // The fixed 80-pixel column is right-aligned with two decimals and group separators.
            // For example, 1234.5 displays as 1,234.50, with separators following the current
            // culture.
            column = new DataGridViewTextBoxColumn
            {
                DataPropertyName = columnName,
                Name = columnName,
                HeaderText = "Pr. Venda",
                Width = 80,
                DefaultCellStyle = new DataGridViewCellStyle {
                    Alignment = DataGridViewContentAlignment.MiddleRight,
                    Format = "#,##0.00"
                }
            };

            dataGrid.Columns.Add(column);

            // Applied after all columns exist, so the header style covers each of them.
            dataGrid.ConfigureHeaderStyle();

            Shown += FrmProdutoSelcionaItemList_Shown;
            KeyDown += FrmProdutoSelcionaItemList_KeyDown;

            BtnConfirmar.Click += BtnConfirmar_Click;
        }

        #region [ Events ]

        private void FrmProdutoSelcionaItemList_Shown(object sender, EventArgs e) {
            try {
                // The code is set into the title only when the form is shown, after the
                // constructor has stored it.
                Title = "Lista de Produtos de '" + codigo + "'";

                dataGrid.DataSource = produtos;
                dataGrid.Focus();

            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void Confirmar() {
            // Both the button and Enter end here, so the selected row is read the same way either
            // way.
            Produto = dataGrid.GetCurrentDataRow<ProdutoVW>();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void BtnConfirmar_Click(object sender, EventArgs e) {
            try {
                Confirmar();
            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

        private void FrmProdutoSelcionaItemList_KeyDown(object sender, KeyEventArgs e) {
            try {
                // SuppressKeyPress stops the grid from moving to the next row before the current
                // one is read in Confirmar.
                if (e.KeyCode == Keys.Return && dataGrid.Focused) {
                    e.SuppressKeyPress = true;

                    Confirmar();
                }
            }
            catch (Exception ex) {
                ShowError(ex);
            }
        }

        #endregion

        public static bool SelecionarProduto(IWin32Window ouner, string codigo, IList<ProdutoVW> produtos, out ProdutoVW produtoResult) {
            // Cleared first so every path assigns the out parameter, including cancel.
            produtoResult = null;

            using (var frm = new FrmProdutoSelcionaItemList(codigo, produtos)) {
                if (frm.ShowDialog(ouner) == DialogResult.OK) {
                    produtoResult = frm.Produto;
                    // Even after OK, a null Produto makes the method return false.
                    return produtoResult != null;
                }
                return false;
            }
        }

        /// <summary>
        /// Written only by Confirmar; it stays null if the dialog is closed without confirming.
        /// </summary>
        internal ProdutoVW Produto { get; private set; }
    }
}

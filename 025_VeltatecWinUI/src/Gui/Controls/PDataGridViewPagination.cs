/*
 * Pairs a grid with a pagination bar but loads no data itself. The navigation buttons set
 * `paginaAtual` and `skip`, refresh the bar through `UpdateUI`, then raise `DataGridViewNavigate`
 * with the new offset so a handler can put that page's rows in the grid. Assigning
 * `dataGrid.DataSource` runs `UpdateUI` again. The host must set `TotalCount` (and `PageWidth` if
 * not 50) before the bar shows correct page counts. Header clicks raise `DataGridViewOrdinate` or
 * sort the loaded rows in memory, and arrow or page keys on the first or last row turn the page.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Win.UI.Args;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// DataGridView com paginação.
    /// </summary>
    public partial class PDataGridViewPagination : UserControl
    {
        #region Fields

        /// <summary>
        /// Offset of the first record on the current page, always computed as `paginaAtual *
        /// PageWidth`; `paginaAtual` is zero-based and `totalPaginas` is recomputed by `UpdateUI`.
        /// </summary>
        private int skip;
        private int totalPaginas;
        private int paginaAtual;

        #endregion

        #region Properties

        /// <summary>
        /// Rows per page, set to 50 in `InitComponent`; it must be greater than zero because
        /// `UpdateUI` divides by it.
        /// </summary>
        public int PageWidth { get; set; }

        /// <summary>
        /// Zero-based; the label shows this value plus one.
        /// </summary>
        public int CurrentPage { get { return paginaAtual; } }

        /// <summary>
        /// Total records across all pages, supplied by the host rather than counted from the grid;
        /// it drives the page count and the record-range label.
        /// </summary>
        public int TotalCount { get; set; }
        
        #endregion

        #region Events

        /// <summary>
        /// Raised after each button navigation with the inner grid as sender and the new offset in
        /// `Skip`.
        /// </summary>
        public event EventHandler<PDataGridViewPaginationEventArgs> DataGridViewNavigate;
        /// <summary>
        /// Raised on a sortable header click; a handler that sets `DataSource` on the args replaces
        /// the grid rows, otherwise the in-memory sort runs.
        /// </summary>
        public event EventHandler<PDataGridViewOrdinateEventArgs> DataGridViewOrdinate;
        
        #endregion

        #region Constructors

        public PDataGridViewPagination() {
            InitializeComponent();
            InitComponent();
        }

        /// <summary>
        /// The buttons start disabled until the first `UpdateUI`, and with `TotalCount` still 0 the
        /// label reads "nenhum registro".
        /// </summary>
        private void InitComponent() {
            PageWidth = 50;
            dataGrid.ConfigureDefaultAttributes();
            dataGrid.ColumnHeaderMouseClick += DataGrid_ColumnHeaderMouseClick;
            dataGrid.DataSourceChanged += DataGrid_DataSourceChanged;
            dataGrid.KeyDown += DataGrid_KeyDown;
            btnPrimeiraPagina.Enabled = false;
            btnVoltarPagina.Enabled = false;
            btnAvancarPagina.Enabled = false;
            btnUltimaPagina.Enabled = false;
            btnAvancarPagina.Click += new EventHandler(BtnAvancarPagina_Click);
            btnVoltarPagina.Click += new EventHandler(BtnVoltarPagina_Click);
            btnPrimeiraPagina.Click += new EventHandler(BtnPrimeiraPagina_Click);
            btnUltimaPagina.Click += new EventHandler(BtnUltimaPagina_Click);
            SetTotalRegistrosInfo();
        }

        #endregion

        #region Events

        private void PlnPaginacao_Paint(object sender, PaintEventArgs e) {
            Control control = (Control)sender;
            control.DrawLeftLine(e.Graphics);
            control.DrawRightLine(e.Graphics);
            control.DrawBottonLine(e.Graphics);
        }

        private void BtnVoltarPagina_Click(object sender, EventArgs e) {
            try {
                // Decrements the page and then multiplies: index 3 with width 50 becomes index 2
                // and skip 100. `UpdateUI` runs before the event, so the bar already shows the new
                // page while the handler loads it.
                skip = (paginaAtual -= 1) * PageWidth;
                UpdateUI();
                DataGridViewNavigate?.Invoke(dataGrid, new PDataGridViewPaginationEventArgs() { Skip = skip });
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        private void BtnAvancarPagina_Click(object sender, EventArgs e) {
            try {
                skip = (paginaAtual += 1) * PageWidth;
                UpdateUI();
                DataGridViewNavigate?.Invoke(dataGrid, new PDataGridViewPaginationEventArgs() { Skip = skip });
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        private void BtnUltimaPagina_Click(object sender, EventArgs e) {
            try {
                // Uses the count from the last `UpdateUI`: 120 records at width 50 gives 3 pages,
                // so index 2 and skip 100.
                paginaAtual = totalPaginas - 1;
                skip = paginaAtual * PageWidth;
                UpdateUI();
                DataGridViewNavigate?.Invoke(dataGrid, new PDataGridViewPaginationEventArgs() { Skip = skip });
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        private void BtnPrimeiraPagina_Click(object sender, EventArgs e) {
            try {
                paginaAtual = 0;
                skip = paginaAtual * PageWidth;
                UpdateUI();
                DataGridViewNavigate?.Invoke(dataGrid, new PDataGridViewPaginationEventArgs() { Skip = skip });
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        /// <summary>
        /// Column last sorted ascending; empty means the next click on any column sorts ascending.
        /// </summary>
        string lastOrderDataPropertyName = string.Empty;
        private void DataGrid_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e) {
            try {
                var column = dataGrid.Columns[e.ColumnIndex];
                // Image and check-box columns are never sorted.
                if (column.GetType() == typeof(DataGridViewImageColumn) || column.GetType() == typeof(DataGridViewCheckBoxColumn))
                    return;

                // A column's `Tag`, when set, names the property to sort by; otherwise its `Name`
                // is used.
                var dataPropertyName = (string)column.Tag ?? column.Name;
                if (string.IsNullOrEmpty(dataPropertyName) || dataPropertyName == "CheckBoxColumn")
                    return;

                OrdenarDataSource(dataPropertyName);

            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        private void DataGrid_DataSourceChanged(object sender, EventArgs e) {
            try {
                UpdateUI();
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        /// <summary>
        /// Down or Page Down on the last row, and Up or Page Up on the first row, turn the page
        /// instead of stopping at the edge.
        /// </summary>
        private void DataGrid_KeyDown(object sender, KeyEventArgs e) {
            try {
                if ((e.KeyCode == Keys.Down || e.KeyCode == Keys.Next) && CanNextPage()) {
                    NextPage(); 
                } else if ((e.KeyCode == Keys.Up || e.KeyCode == Keys.Prior) && CanPreviousPage()) {
                    PreviousPage();
                }
            } catch (Exception ex) {
                ControlUtils.ShowError(this.FindForm(), ex.Message);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies the font to the grid in regular style. `dataGrid` is null until
        /// `InitializeComponent` has run, so an earlier set only changes this control's own font.
        /// </summary>
        public override System.Drawing.Font Font {
            get {
                return base.Font;
            }
            set {
                base.Font = value;
                if (dataGrid == null) return;
                dataGrid.Font = new System.Drawing.Font(Font, System.Drawing.FontStyle.Regular);
                dataGrid.ConfigureDefaultAttributes();
            }
        }

        /// <summary>
        /// For example, skip 50, width 50 and 120 records gives "51 a 100 de 120 registro(s)".
        /// </summary>
        private void SetTotalRegistrosInfo(int registroDe = 0, int registroA = 0) {
            lblTotalRegistros.Text = TotalCount == 0 ? "nenhum registro" : string.Format("{0} a {1} de {2} registro(s)", registroDe, registroA, TotalCount);
        }

        /// <summary>
        /// Ceiling division: 120 / 50 = 2 with remainder 20, so 3 pages.
        /// </summary>
        private void UpdateUI() {
            totalPaginas = TotalCount / PageWidth;
            if ((TotalCount % PageWidth) > 0)
                totalPaginas = totalPaginas + 1;

            int paginaCorrente = paginaAtual + 1;
            btnAvancarPagina.Enabled = paginaCorrente < totalPaginas;
            btnUltimaPagina.Enabled = paginaCorrente < totalPaginas;
            btnVoltarPagina.Enabled = paginaCorrente > 1;
            btnPrimeiraPagina.Enabled = paginaCorrente > 1;
            lblPaginaAtual.Text = Convert.ToString(paginaCorrente);
            lblTotalPaginas.Text = Convert.ToString(totalPaginas);
            // Off the last page the range ends at `skip + PageWidth`; on it, it ends at
            // `TotalCount`, so index 2 reads "101 a 120 de 120".
            SetTotalRegistrosInfo(skip + 1, btnUltimaPagina.Enabled ? PageWidth + skip : TotalCount);
            // `BeginInvoke` needs a window handle, so the deferred repaint is queued only once the
            // handle exists.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(Update));
        }

        /// <summary>
        /// The first click on a column sorts ascending and remembers it. A second click on the same
        /// column sorts descending and clears the memory, so a third click is ascending again. The
        /// event path counts only when the handler supplies a data source.
        /// </summary>
        private void OrdenarDataSource(string dataPropertyName) {
            if (DataGridViewOrdinate != null) {
                var eventArgs = new PDataGridViewOrdinateEventArgs {
                    IsAscending = lastOrderDataPropertyName != dataPropertyName,
                    DataPropertyName = dataPropertyName
                };
                DataGridViewOrdinate(dataGrid, eventArgs);
                if (eventArgs.DataSource != null) {
                    dataGrid.DataSource = eventArgs.DataSource;
                    lastOrderDataPropertyName = lastOrderDataPropertyName != dataPropertyName  ? dataPropertyName : string.Empty;
                    return;
                }
            }

            // The fallback sorts only the rows now in the grid, that is, the current page. On an
            // exception, whatever `dataSource` holds is reassigned: the list read before sorting,
            // or null if reading it failed.
            IList<IManagedEntity> dataSource = null;
            try {
                dataSource = dataGrid.GetDataSource<IManagedEntity>();
                if (dataSource == null) return;
                if (lastOrderDataPropertyName != dataPropertyName) {
                    // Each entity's property is read by name through `GetPropertyValue`, and
                    // `ToArray` fixes the order before binding.
                    dataSource = ((IEnumerable<IManagedEntity>)dataGrid.DataSource).OrderBy((entity) => entity.GetPropertyValue(dataPropertyName)).ToArray();
                    lastOrderDataPropertyName = dataPropertyName;
                    
                } else {
                    dataSource = ((IEnumerable<IManagedEntity>)dataGrid.DataSource).OrderByDescending((entity) => entity.GetPropertyValue(dataPropertyName)).ToArray();
                    lastOrderDataPropertyName = string.Empty;
                }
                dataGrid.DataSource = dataSource;
            } catch {
                dataGrid.DataSource = dataSource;
            }
        }

        /// <summary>
        /// True only when the current row is the grid's last row and a later page exists.
        /// </summary>
        private bool CanNextPage() {
            if (dataGrid.RowCount > 0 && dataGrid.CurrentRow != null) {
                var currentIndex = dataGrid.CurrentRow.Index + 1;
                if (currentIndex == dataGrid.RowCount && btnAvancarPagina.Enabled ) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the current row is the first row and an earlier page exists.
        /// </summary>
        private bool CanPreviousPage() {
            if (dataGrid.RowCount > 0 && dataGrid.CurrentRow != null) {
                var currentIndex = dataGrid.CurrentRow.Index - 1;
                if (currentIndex == -1 && btnVoltarPagina.Enabled) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// At the last row this turns the page; otherwise the grid moves one row down.
        /// </summary>
        public void SelectNextRow() {
            if (CanNextPage()) {
                NextPage();
                return;
            }
            dataGrid.SelectNextRow();
        }

        public void SelectPreviousRow() {
            if (CanPreviousPage()) {
                PreviousPage();
                return;
            }
            dataGrid.SelectPreviousRow();
        }

        public void NextPage() {
            if (dataGrid.RowCount <= 0 || dataGrid.CurrentRow == null) return;
            var currentIndex = dataGrid.CurrentRow.Index + 1;
            if (currentIndex == dataGrid.RowCount && btnAvancarPagina.Enabled) {
                btnAvancarPagina.PerformClick();
            }
        }

        public void PreviousPage() { 
            if (dataGrid.RowCount <= 0 || dataGrid.CurrentRow == null) return;
            var currentIndex = dataGrid.CurrentRow.Index - 1;
            if (currentIndex == -1 && btnVoltarPagina.Enabled) {
                btnVoltarPagina.PerformClick();
                // `PerformClick` raises the navigate event synchronously, so if the handler
                // already replaced the rows this selects the last row of the earlier page in the
                // same column. Continued Up presses then climb through it.
                dataGrid.CurrentCell = dataGrid.Rows[dataGrid.Rows.Count - 1].Cells[dataGrid.CurrentCell.ColumnIndex];
            }
        }

        /// <summary>
        /// Going through the buttons means their enabled state guards against moving past the first
        /// or last page.
        /// </summary>
        public void FirstPage() {
            if (btnPrimeiraPagina.Enabled) {
                btnPrimeiraPagina.PerformClick();
            }
        }

        public void LastPage() { 
            if (btnUltimaPagina.Enabled) { 
                btnUltimaPagina.PerformClick();
            }
        }

        public Util.Lib.Windows.Controls.PDataGridView GetDataGrid() {
            return dataGrid;
        }

        #endregion
    }
}

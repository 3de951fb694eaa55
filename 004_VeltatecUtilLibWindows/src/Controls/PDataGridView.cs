using System ;
using System.Collections.Generic ;
using System.Collections ;
using System.ComponentModel ;
using System.Linq ;
using System.Reflection ;
using System.Windows.Forms ;
using System.Drawing ;
using Veltatec.Util.Lib.Windows.Properties;

namespace Veltatec.Util.Lib.Windows.Controls
{
    /// <summary>
    /// Grid de dados padrao com selecao de linhas por check box.
    /// </summary>
    public class PDataGridView : DataGridView
    {
        #region Public Constants

        /// <summary>
        /// Identifica a coluna de check box do grid.
        /// </summary>
        public const string CHECK_BOX_COLUMN_NAME = "CheckBoxColumn";
        #endregion
        #region Private Immutable Fields

        /// <summary>
        /// The state the next header click applies: true means check all. It starts true, with the
        /// unchecked image showing.
        /// </summary>
        private bool checkAll ;
        /// <summary>
        /// The image now drawn in the check box column header, either ImageCheckAll or
        /// ImageUncheckAll.
        /// </summary>
        private Bitmap imageCheckUncheckAll ;
        /// <summary>
        /// Row index to the back color captured when the row was first displayed, restored on mouse
        /// leave. It is cleared when DataSource changes.
        /// </summary>
        private readonly Dictionary<int, Color> gridRowColors ;
        /// <summary>
        /// Name of the column last sorted by Sort&lt;T&gt;. Null until the first sort, which is
        /// always ascending.
        /// </summary>
        private string sortedColumn ;

        #endregion

        #region Internal Properties
        /// <summary>
        /// Chaves relativas às linhas selecionadas.
        /// </summary>
        protected Dictionary<int, DataGridViewRow> CheckedRows { get; }
        #endregion


        #region Public Properties
        #region Desing Properties

        /// <summary>
        /// Identifica a cor padrão de seleção de linha.
        /// </summary>
        public Color DefaultCellSelectionBackColor
        {
            get
            {
                return this.DefaultCellStyle.SelectionBackColor ;
            }
            set
            {
                this.DefaultCellStyle.SelectionBackColor= value ;
            }
        }

        /// <summary>
        /// Identifica a cor padrão para linhas alternadas.
        /// </summary>
        public Color AlternatingRowsDefaultCellBackColor
        {
            get
            {
                return this.AlternatingRowsDefaultCellStyle.BackColor;
            }
            set
            {
                this.AlternatingRowsDefaultCellStyle.BackColor= value ;
            }
        }

        /// <summary>
        /// Identifica a cor padrão para linha onde o mouse se posiciona.
        /// </summary>
        public Color MousingOverRowsDefaultCellSelectionBackColor
        {
            // Starts as Color.Empty. Setting a row's BackColor to Empty makes it fall back to the
            // inherited style.
            get;
            set ;
        }


        /// <summary>
        /// Representação da imagem utilizada para marcar todas as linhas.
        /// </summary>
        public Bitmap ImageCheckAll { get; set; }

        /// <summary>
        /// Representação da imagem utilizada para desmarcar todas as linhas.
        /// </summary>
        public Bitmap ImageUncheckAll { get; set; }
        #endregion

        /// <summary>
        /// Fonte de dados no formato <see cref="Type"/>.
        /// </summary>
        public Type DataSourceType { get; set; }

        #endregion

        #region Public Events
        /// <summary>
        /// Ocorre após a marcação ou desmarcação de todas as linhas do grid através do 
        /// image header.
        /// </summary>
        public event EventHandler CheckedUncheckedAllRows ;

        /// <summary>
        /// Ocorre após a marcação ou desmarcação de uma linha do grid.
        /// </summary>
        public event EventHandler<DataGridViewCellEventArgs> CheckedUncheckedRow ;

        #endregion
        #region Public Overrides


        /// <summary>
        /// Identifica o estilo padrão de cada célula do grid.
        /// </summary>
        [Browsable(false)]
        public new DataGridViewCellStyle DefaultCellStyle
        {
            // Getter only and hidden from the designer, so the style object cannot be replaced,
            // though its members can still be set.
            get { return base.DefaultCellStyle;  }
        }

        /// <summary>
        /// Replaced by the first sort, so this starting value is never used for ordering.
        /// </summary>
        private SortOrder sortDirection = SortOrder.Descending ;

        #endregion

        #region Constructors
        /// <summary>
        /// Controle para exibição de grid.
        /// </summary>
        public PDataGridView()
            : base()
        {

            // Columns must be added by the caller. The check features need a column named
            // CHECK_BOX_COLUMN_NAME.
            this.Columns.Clear();

            this.AutoGenerateColumns = false;
            // With single selection SelectedRows holds at most one row, which SelectedRowIsChecked
            // expects.
            this.MultiSelect = false ;

            this.ColumnHeadersHeight = 30;
            this.RowTemplate.Height = 26;


            // Double buffering cuts the flicker from hover recoloring and from the full repaint on
            // every scroll.
            this.DoubleBuffered = true;
            this.BorderStyle = BorderStyle.FixedSingle ;
            this.CellBorderStyle = DataGridViewCellBorderStyle.None ;
            this.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            this.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.GridColor = Color.Silver ;

            this.DefaultCellStyle.BackColor = Color.White;
            this.DefaultCellStyle.ForeColor = Color.Black ;
            this.DefaultCellStyle.SelectionForeColor = Color.Black ;

            this.checkAll = true;
            this.CheckedRows= new Dictionary<int, DataGridViewRow>();

            this.gridRowColors= new Dictionary<int, Color>() ;

            // If the resources cannot be loaded, the images stay null, and both the check-all
            // header drawing and the header click are turned off.
            try
            {
                this.ImageCheckAll = Resources.ImgChecked;
                this.ImageUncheckAll = Resources.ImgUnchecked;
                this.imageCheckUncheckAll = this.ImageUncheckAll;
            }
            catch
            {
                this.ImageCheckAll = null ;
                this.ImageUncheckAll = null;
                this.imageCheckUncheckAll = null ;
            }


        }
        #endregion

        #region Private Helpers


        /// <summary>
        /// Zera o controle de linhas selecionadas.
        /// </summary>
        private void ResetCheckedRows()
        {
            // Puts the header back to "check all next" with the unchecked image. The checked-rows
            // map is emptied.
            try
            {
                this.checkAll = true;
                this.CheckedRows.Clear();

                if (this.ImageUncheckAll != null)
                {

                    this.imageCheckUncheckAll = this.ImageUncheckAll;
                }
            }
            catch
            {
                this.checkAll = true;
            }
        }

        /// <summary>
        /// Verifica se a linha selecionada está marcada.
        /// </summary>
        /// <returns></returns>
        public bool SelectedRowIsChecked()
        {
            // Throws a plain Exception when no row or more than one row is selected.
            if (this.SelectedRows.Count != 1)
                throw new Exception("Deve selecionar apenas uma linha do grid.");

            return this.RowIsChecked(this.SelectedRows[0]);
        }

        /// <summary>
        /// Verifica se a linha esta marcada. Utilizado através de um check box.
        /// </summary>
        /// <param name="rowIndex">Indice da linha.</param>
        /// <returns>Retorna <b>true</b> caso esteja marcada, <b>false</b> caso contrário.</returns>
        /// 
        public bool RowIsChecked(int rowIndex)
        {
            return this.RowIsChecked(this.Rows[rowIndex]);
        }

        /// <summary>
        /// Verifica se a linha esta marcada. Utilizado através de um check box.
        /// </summary>
        /// <param name="row">Linha.</param>
        /// <returns>Retorna <b>true</b> caso esteja marcada, <b>false</b> caso
        /// contrário </returns>
        /// 
        public bool RowIsChecked(DataGridViewRow row)
        {
            if (row == null)
                return false;

            DataGridViewColumn col = this.Columns[PDataGridView.CHECK_BOX_COLUMN_NAME];
            if (col == null)
                return false;

            object v = row.Cells[col.Index].Value;

            // A null value reads as unchecked. Convert.ToBoolean accepts bool, numbers and the
            // strings "True" and "False", and throws on anything else.
            return v == null ? false : Convert.ToBoolean(v);
        }
        #endregion

        #region Public Methods
        #region Grid Methods
        #region Check Uncheck Row
        /// <summary>
        /// Marca ou desmarca uma coluna. Utilizado através de um check box.
        /// </summary>
        /// <param name="rowIndex">Indice da coluna.</param>
        /// <returns>Retorna <b>true</b> caso esteja marcada, <b>false</b> caso contrário.</returns>
        /// 
        public bool CheckUncheckRow(int rowIndex)
        {
            DataGridViewRow row = this.Rows[rowIndex];
            return CheckUncheckRow(row);
        }

        /// <summary>
        /// Marca ou desmarca uma coluna. Utilizado através de um check box.
        /// </summary>
        /// <param name="row">Linha.</param>
        /// <returns>Retorna <b>true</b> caso esteja marcada, <b>false</b> caso contrário.</returns>
        public bool CheckUncheckRow(DataGridViewRow row)
        {
            if (row == null)
                return false;

            DataGridViewColumn col = this.Columns[PDataGridView.CHECK_BOX_COLUMN_NAME];
            if (col == null)
                return false;

            DataGridViewCell checkedCell = row.Cells[col.Index];

            if (checkedCell.GetType() != typeof(DataGridViewCheckBoxCell))
                return false;

            object v = checkedCell.Value ?? false ;

            bool newValue = !Convert.ToBoolean(v);
            checkedCell.Value = newValue;

            if (newValue == true)
            {
                // after this, we will check if we have all rows checked, in this way, we need to update the 
                // image header
                this.CheckedRows.Add(checkedCell.RowIndex, row);

                // Once every row is checked, the header shows the checked image and the next
                // header click unchecks all.
                if (this.CheckedRows.Count == this.Rows.Count)
                {
                    this.imageCheckUncheckAll = this.ImageCheckAll;
                    this.checkAll = false;

                    this.InvalidateColumn(checkedCell.ColumnIndex);
                }
            }
            else
            {
                // if we have all rows checked and one row gets unchecked, we must change the image
                this.CheckedRows.Remove(checkedCell.RowIndex);

                // The header returns to "check all" here only when no checked row is left.
                // OnCellClick also resets it on any uncheck.
                if (this.CheckedRows.Count == 0)
                {
                    this.imageCheckUncheckAll = this.ImageUncheckAll;
                    this.checkAll = true;

                    this.InvalidateColumn(checkedCell.ColumnIndex);
                }
            }
            return newValue;
        }

        /// <summary>
        /// Marca ou desmarca todas as linhas do grid. Utilizado quando o usuario clica 
        /// partes especificas do image cells header(se usar imagens).
        /// </summary>
        /// <param name="b">Flag a ser setado na propiedade Checked nas celulas do grid.</param>
        private void CheckUncheckAllRows(bool b)
        {
            foreach (DataGridViewRow row in this.Rows)
            {
                DataGridViewCell cell = row.Cells[PDataGridView.CHECK_BOX_COLUMN_NAME];
                if (cell == null)
                    continue;

                if (cell.GetType() != typeof(DataGridViewCheckBoxCell))
                    continue;

                // Set the value of the checkBox
                cell.Value = b;

                // add or remove this cell from the collection of checked cells
                if (b == true)
                {
                    // Skipping rows already in the map avoids a duplicate-key Add and a repeated
                    // event.
                    if (this.CheckedRows.ContainsKey(cell.RowIndex))
                        continue;
                    this.CheckedRows.Add(cell.RowIndex, row);
                }
                else
                {
                    if (!this.CheckedRows.ContainsKey(cell.RowIndex))
                        continue;
                    this.CheckedRows.Remove(cell.RowIndex);
                }

                //fire the event
                if (this.CheckedUncheckedRow != null)
                    this.CheckedUncheckedRow(b, new DataGridViewCellEventArgs(cell.ColumnIndex, cell.RowIndex));
            }
        }
        #endregion
        #endregion
        #endregion

        #region Overrides

        #region Events Overriden
        /// <summary>
        /// Desenha a cor de fundo do mouse atraves de eventos, sem unidate teste.
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnCellMouseEnter(DataGridViewCellEventArgs e)
        {
            try
            {
                // Header cells (index -1) are skipped. The row-level BackColor overrides the
                // alternating-row color while the mouse is over it.
                if (e.RowIndex >= 0)
                {
                    // hover colorizes the row
                    Color hover = this.MousingOverRowsDefaultCellSelectionBackColor;

                    DataGridViewRow row = this.Rows[e.RowIndex];
                    row.DefaultCellStyle.BackColor = hover;

                }
                base.OnCellMouseEnter(e);
            }
            catch
            {
                base.OnCellMouseEnter(e);
            }
        }



        /// <summary>
        /// Retorna a cor original da linha quando o mouse não está sobre a grid.
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnCellMouseLeave(DataGridViewCellEventArgs e)
        {
            try
            {
                // Restores the color captured in OnRowStateChanged. If no color was recorded for
                // the index, the lookup throws and the catch only calls the base.
                if (e.RowIndex >= 0)
                {

                    // endhover returns the color to what it once was
                    Color selected = this.gridRowColors[e.RowIndex];

                    DataGridViewRow row = this.Rows[e.RowIndex];
                    row.DefaultCellStyle.BackColor = selected;

                }
                base.OnCellMouseLeave(e);
            }
            catch
            {
                base.OnCellMouseLeave(e);
            }
        }



        /// <summary>
        /// Popula o dicinario <b>gridRowColors</b> com a lista de cores originais das linhas
        /// da grid. Este método é utilizado para poder retornar a cor original da linha na chamada do
        /// método <b>OnCellMouseLeave</b>.
        /// </summary>
        /// <param name="rowIndex">Indice da linha.</param>
        /// <param name="e">Parametros.</param>
        protected override void OnRowStateChanged(int rowIndex, DataGridViewRowStateChangedEventArgs e)
        {
            // Stores a row's color only the first time it becomes Displayed. That first value is
            // kept until DataSource changes.
            try
            {
                if (e.StateChanged == DataGridViewElementStates.Displayed)
                {
                    if (!this.gridRowColors.ContainsKey(rowIndex))
                        this.gridRowColors.Add(rowIndex, e.Row.DefaultCellStyle.BackColor);
                }
                base.OnRowStateChanged(rowIndex, e);
            }
            catch
            {
                base.OnRowStateChanged(rowIndex, e);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The whole control is repainted, so the border drawn in OnPaint follows the new size.
            this.Invalidate(); 
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (this.BorderStyle == BorderStyle.FixedSingle)

            {

                using (Pen p = new Pen(Color.Silver,

                    1.0f))

                {

                    // Width - 1 and Height - 1, because a 1-pixel pen draws one pixel past the
                    // given size. For example, width 200 covers pixels 0 to 199.
                    e.Graphics.DrawRectangle(p, 0, 0, this.Width - 1, this.Height - 1);

                }

            }
        }
        /// <summary>
        /// Pinta o check headser do grid com uma imagem.
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnCellPainting(DataGridViewCellPaintingEventArgs e)
        {
            base.OnCellPainting(e);
            try
            {
                // The image header is drawn only for column 0, so the check box column must be the
                // first column to get it.
                if (e.RowIndex < 0 && e.ColumnIndex == 0 && this.ImageCheckAll != null && this.ImageUncheckAll != null)
                {
                    DataGridViewColumn col = this.Columns[PDataGridView.CHECK_BOX_COLUMN_NAME];
                    if (col == null)
                        return;

                    // The fill starts at the control's origin and is one pixel larger than the
                    // cell.
                    using (SolidBrush brush = new SolidBrush(e.CellStyle.BackColor))
                        e.Graphics.FillRectangle(brush, 0, 0, e.CellBounds.Width + 1, e.CellBounds.Height + 1);

                    // The image is centered as a 16-pixel square. For example, column width 40 and
                    // header height 30 give offsets 12 and 7; the 15x15 image is then drawn one
                    // pixel further in.
                    int centeredPosX = e.CellBounds.X + (this.Columns[e.ColumnIndex].Width - 16) / 2;
                    int centeredPosY = e.CellBounds.Y + (this.ColumnHeadersHeight - 16 ) / 2;

                    Rectangle imageRectangle = new Rectangle(centeredPosX+1, centeredPosY+1, 15, 15);
                    e.Graphics.DrawImage(this.imageCheckUncheckAll, imageRectangle);
                    if (this.ColumnHeadersBorderStyle == DataGridViewHeaderBorderStyle.Single)
                    {
                        using (Pen p = new Pen(Color.Silver, 2.0f))
                        {
                            e.Graphics.DrawRectangle(p, e.CellBounds);
                        }
                    }
                    // Handled stops the default header painting of text and sort glyph. On an
                    // exception the default painting is used instead.
                    e.Handled = true;
                }
            }
            catch
            {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Executa os seguintes processos: marca ou desmarca todas as linhas do grid, marca ou desmarca uma 
        /// determinada linha, e muda as imagens (se utilizar imagens).
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnCellClick(DataGridViewCellEventArgs e)
        {
            try
            {

                DataGridViewColumn checkCol = this.Columns[PDataGridView.CHECK_BOX_COLUMN_NAME];
                if (checkCol != null && e.ColumnIndex == checkCol.Index)
                {
                    if (e.RowIndex == -1 && this.Rows.Count > 0)
                    {
                        if (this.ImageCheckAll != null && this.ImageUncheckAll != null)
                        {
                            // checkAll is read before the flip, so the rows, the image and the
                            // event all get the state actually applied.
                            this.CheckUncheckAllRows(this.checkAll);
                            this.imageCheckUncheckAll = this.checkAll ? this.ImageCheckAll : this.ImageUncheckAll;

                            this.Focus();

                            if (this.CheckedUncheckedAllRows != null)
                                this.CheckedUncheckedAllRows(this.checkAll, EventArgs.Empty);

                            this.checkAll = !this.checkAll;

                            // Row index -1 repaints the header cell only.
                            this.InvalidateCell(e.ColumnIndex, e.RowIndex);
                        }
                    }
                    else if (e.RowIndex > -1 && this.Rows.Count >= e.RowIndex)
                    {
                        bool b = this.CheckUncheckRow(e.RowIndex);

                        // The sender is the boxed new checked state of the row.
                        if (this.CheckedUncheckedRow != null)
                            this.CheckedUncheckedRow(b, e);

                        if (b == false)
                        {
                            // Any uncheck while fewer than all rows are checked makes the next
                            // header click check all.
                            if(this.CheckedRows.Count< this.Rows.Count
                                && this.ImageCheckAll != null
                                && this.ImageUncheckAll != null)
                            {
                                this.imageCheckUncheckAll = this.ImageUncheckAll ;
                                this.checkAll = true;
                            }
                        }
                    }
                }
                base.OnCellClick(e);
            }
            catch
            {
                base.OnCellClick(e);
            }
        }

        /// <summary>
        /// Evento que verifica se o usuário está utilizando a tecla de espaço.
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            try
            {
                // Moving CurrentCell to the check box column before the base runs makes the base's
                // Space handling act on that cell. Without such a column the lookup throws and
                // only the base runs.
                if (e.KeyCode == Keys.Space && this.SelectedRows.Count > 0)
                {
                    // Code to simulate click of spacce bar on checkbox
                    this.CurrentCell = Rows[this.CurrentCell.RowIndex].Cells[PDataGridView.CHECK_BOX_COLUMN_NAME];
                }
                base.OnKeyDown(e);
            }
            catch
            {
                base.OnKeyDown(e);
            }
        }

        /// <summary>
        /// CheckedRows and row colors are keyed by row index, which means nothing for new data, so
        /// both are cleared before the base raises DataSourceChanged. Sort&lt;T&gt; sets
        /// DataSource, so sorting clears them too.
        /// </summary>
        protected override void OnDataSourceChanged(EventArgs e)
        {
            // clear out the checked rows when someone changes the DataSource
            this.ResetCheckedRows();
            this.gridRowColors.Clear() ;
            base.OnDataSourceChanged(e);
        }

        #endregion

        #region Grid Methods

        #region Checked Rows
        /// <summary>
        /// Recupera o numero de linhas selecionadas.
        /// </summary>
        /// <returns>Retorna o numero de linhas selecionadas.</returns>
        public int CheckedRowsCount
        {
            get
            {
                return this.CheckedRows == null ? 0 : this.CheckedRows.Count;
            }
        }

        /// <summary>
        /// Recupera as linhas selecionadas.
        /// </summary>
        /// <typeparam name="T">Tipo dos dados da linha.</typeparam>
        /// <returns>Retorna uma lista de itens do tipo passado como parametro, ou uma lista vazia caso não
        /// exista nenhuma linha selecionada.</returns>
        public IList<T> GetCheckedRows<T>()
        {
            if (this.DataSource == null)
                return new T[] { };

            if (!(this.DataSource is IList<T>))
                return new T[] { };

            if (this.CheckedRows.Count == 0)
                return new T[] { };

            List<T> _list = new List<T>(this.CheckedRows.Count);
            foreach (KeyValuePair<int, DataGridViewRow> _keyVal in this.CheckedRows)
            {
                T _val = this.GetDataRow<T>(_keyVal.Key);
                _list.Add(_val);
            }
            return _list;
        }
        #endregion

        #region Data methods
        /// <summary>
        /// Recupera a Data Source como <see cref="IList"/>, caso contrario <b>null</b> .
        /// </summary>
        /// <typeparam name="T">Tipo dos dados do Grid.</typeparam>
        /// <returns>Retorna a Data Source como <see cref="IList"/>, caso contrario 
        /// <b>null</b>.</returns>
        public bool Any<T>()
        {

            if (this.DataSource == null)
                return false;

            if (!(this.DataSource is IList<T>))
                return false;

            return ((IList<T>)this.DataSource).Count > 0;
        }

        /// <summary>
        /// Recupera a Data Source como <see cref="IList"/>, caso contrario <b>null</b> .
        /// </summary>
        /// <typeparam name="T">Tipo dos dados do Grid.</typeparam>
        /// <returns>Retorna a Data Source como <see cref="IList"/>, caso contrario 
        /// <b>null</b>.</returns>
        public IList<T> GetDataSource<T>()
        {
            if (this.DataSource == null)
                return null;

            if (!(this.DataSource is IList<T>))
                return null;

            return (IList<T>)this.DataSource;
        }

        /// <summary>
        /// Recupera a linha indicada pelo indice <b>rowIndex</b>.
        /// </summary>
        /// <typeparam name="T">Tipo dos dados do Grid.</typeparam>
        /// <param name="rowIndex">Indice da linha.</param>
        /// <returns>Retorna a linha indicada pelo indice <b>rowIndex</b> do tipo passado como parametro caso
        /// exista alguma linha, caso contrario <b>null</b>.</returns>
        /// 
        public T GetDataRow<T>(int rowIndex)
        {
            // Returns default when no row is current, even though an index is given. An index
            // outside the list throws.
            if (this.CurrentRow == null || this.Rows.Count == 0)
                return default(T);

            IList<T> dataSource = this.GetDataSource<T>();
            if (dataSource == null)
                return default(T);

            return dataSource[rowIndex];
        }

        /// <summary>
        /// Recupera a linha atual como <typeparamref name="T"/>; caso não seja possível o retorno é a maneira "default" 
        /// de <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Tipo dos dados do Grid.</typeparam>
        /// <returns>Retorna a linha atual do tipo passado como parametro caso
        /// exista alguma linha, caso contrario <b>null</b>.</returns>
        /// 
        public T GetCurrentDataRow<T>()
        {
            if (this.CurrentRow == null || this.Rows.Count == 0)
                return default(T);

            IList<T> dataSource = this.GetDataSource<T>();
            if (dataSource == null)
                return default(T);

            // The current row's index is used directly as the list index.
            return dataSource[this.CurrentRow.Index];
        }

        /// <summary>
        /// Recupera o Indice da primeira linha selecionada do grid..
        /// </summary>
        /// <returns>Retorna o Indice da primeira linha selecionada do tipo passado como parametro caso
        /// exista alguma linha, caso contrario <b>null</b>.</returns>
        /// 
        public int? GetFirstSelectedRowInex()
        {
            // SelectedRows is filled only when whole rows are selected; selecting single cells
            // yields null here.
            DataGridViewSelectedRowCollection rows = this.SelectedRows;
            if (rows.Count == 0)
                return null;

            return rows[0].Index;
        }

        /// <summary>
        /// Recupera a primeira linha selecionada do grid.
        /// </summary>
        /// <typeparam name="T">Tipo dos dados do Grid.</typeparam>
        /// <returns>Retorna a primeira linha selecionada do tipo passado como parametro caso
        /// exista alguma linha, caso contrario <b>null</b>.</returns>
        /// 
        public T GetFirstSelectedRow<T>()
        {
            int? firstRow = GetFirstSelectedRowInex();

            if (firstRow == null)
                return default(T);

            return this.GetDataRow<T>(firstRow.Value);
        }

        /// <summary>
        /// Seta a linha no Indice index.
        /// </summary>
        /// <param name="index">Indice de onde o CurrentCell deverá ficar.</param>
        /// 
        public void SelectRow(int index)
        {

            if (this.RowCount == 0 || index >= this.RowCount || index < 0)
                return;

            if (this.Rows[index].Cells == null)
                return;

            this.CurrentCell = this.Rows[index].Cells[CurrentCell.ColumnIndex];
        }

        /// <summary>
        /// Moves one row and stops at the first and last row without wrapping. Update repaints at
        /// once.
        /// </summary>
        private void SelectRow(bool forward)
        {

            if (this.CurrentRow == null || this.RowCount <= 0)
                return;

            if (forward)
            {
                int current = this.CurrentRow.Index;
                int newIndex = current + 1;

                if (newIndex < this.RowCount)
                {
                    this.CurrentCell = this.Rows[newIndex].Cells[CurrentCell.ColumnIndex];
                    this.Update(); ;
                }
            }
            else
            {
                int current = this.CurrentRow.Index;
                int newIndex = current - 1;

                if (newIndex >= 0)
                {
                    this.CurrentCell = this.Rows[newIndex].Cells[CurrentCell.ColumnIndex];
                    this.Update() ;
                }
            }
        }

        /// <summary>
        /// Seta a proxima linha.
        /// </summary>
        public void SelectNextRow()
        {
            this.SelectRow(true);
        }

        /// <summary>
        /// Seta a linha anterior.
        /// </summary>
        public void SelectPreviousRow()
        {
            this.SelectRow(false);
        }


        #endregion

        #region Columns

        /// <summary>
        /// Recupera o valor de uma celula do tipo <typeparamref name="T"/>.
        /// </summary>
        /// <typeparam name="T">Tipo da celula.</typeparam>
        /// <param name="column">Indice da coluna.</param>
        /// <param name="rowIndex">Indice da linha.</param>
        /// <returns>Retorna o valor da celula indexada no parametro <b>column</b> caso exista,
        /// caso contrario o proprio valor do parametro.</returns>
        public T GetCellValue<T>(DataGridViewColumn column, int rowIndex)
        {
            try
            {
                if (column == null)
                    return default(T);

                DataGridViewRow row = this.Rows[rowIndex];
                object obj = row.Cells[column.Index].Value;

                if (obj == null)
                    return default(T);

                return (T)obj;
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Ordena a Grid pelo indice da coluna.
        /// </summary>
        /// <param name="columnIndex">Indice da coluna por qual será ordenado o grid.</param>
        public void Sort<T>(int columnIndex)
        {
            this.Sort<T>(this.Columns[columnIndex]);
        }

        /// <summary>
        /// Ordena a Grid atraves da coluna.
        /// </summary>
        /// <param name="column">coluna por qual será ordenado o grid.</param>
        public void Sort<T>(DataGridViewColumn column)
        {
            if (column == null || column.GetType() == typeof(DataGridViewImageColumn)
                || column.GetType() == typeof(DataGridViewCheckBoxColumn)
                )
                return;

            IList<T> dataSource = GetDataSource<T>();
            if (dataSource == null)
                return;

            if (String.IsNullOrEmpty(this.sortedColumn))
            {
                // The column's Name, not its DataPropertyName, must be a public property of each
                // item. Otherwise GetProperty returns null and the sort throws.
                this.DataSource = dataSource.OrderBy(o => o.GetType().GetProperty(column.Name).GetValue(o, null)).ToList();

                this.sortDirection = SortOrder.Ascending;
            }
            else
            {

                if (this.sortedColumn == column.Name
                    && this.sortDirection == SortOrder.Ascending)
                {

                    this.DataSource = dataSource.OrderByDescending(o => o.GetType().GetProperty(column.Name).GetValue(o, null)).ToList();

                    this.sortDirection = SortOrder.Descending;
                }
                else
                {

                    this.DataSource = dataSource.OrderBy(o => o.GetType().GetProperty(column.Name).GetValue(o, null)).ToList();

                    this.sortDirection = SortOrder.Ascending;
                }

            }

            this.sortedColumn = column.Name;
        }




        /// <summary>
        /// Formata o valor da celula a partir da propriedade vinculada à coluna.
        /// </summary>
        /// <param name="e">Parametros.</param>
        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            try
            {
                // The base runs first so CellFormatting handlers see the cell, then the value is
                // replaced by the nested lookup. Only bound rows with a DataPropertyName are
                // changed.
                base.OnCellFormatting(e);

                if (this.Rows[e.RowIndex].DataBoundItem != null && !string.IsNullOrEmpty(this.Columns[e.ColumnIndex].DataPropertyName))
                {
                    e.Value = BindProperty(e.Value, this.Rows[e.RowIndex].DataBoundItem
                                                  , this.Columns[e.ColumnIndex].DataPropertyName, e.CellStyle);
                }
            }
            catch
            {
                base.OnCellFormatting(e);
            }
        }

        /// <summary>
        /// "A__B" and "A.B" both mean property B of property A. For example,
        /// "Customer__Address.City" reads Customer.Address.City, dropping the first segment at each
        /// recursion.
        /// </summary>
        private object BindProperty(object actualValue, object property, string propertyName, DataGridViewCellStyle cellStyle)
        {
            object returnValue = null;

            if (propertyName.Contains("__"))
            {
                propertyName = propertyName.Replace("__", ".");
            }

            if (propertyName.Contains("."))
            {
                string member = propertyName.Substring(0, propertyName.IndexOf("."));
                // The match is on the exact name. If no property matches, null is returned; a null
                // intermediate value reaches the leaf step, which returns the current value or "".
                PropertyInfo[] properties = property.GetType().GetProperties();
                foreach (PropertyInfo subPropertyInfo in properties)
                {
                    if (subPropertyInfo.Name == member)
                    {
                        returnValue = BindProperty(actualValue, subPropertyInfo.GetValue(property, null), propertyName.Substring(propertyName.IndexOf(".") + 1), cellStyle);
                        break;
                    }
                }
            }
            else
            {
                // A value that is already text is returned unchanged, so Format is not applied to
                // it.
                if (actualValue is string)
                    return actualValue;

                if (property == null)
                    return actualValue == null ? "" : actualValue;

                Type type = property.GetType();


                PropertyInfo prop = type.GetProperty(propertyName);

                if (prop == null)
                    return actualValue == null ? "" : actualValue;

                object value = prop.GetValue(property, null);
                if (value == null)
                    return actualValue == null ? "" : actualValue;

                // Format applies only to short, int, long, decimal, double and DateTime; boxed
                // nullables arrive as those types. For example, decimal 1234.5 with "N2" and a
                // pt-BR provider gives "1.234,50".
                if (!string.IsNullOrEmpty(cellStyle.Format))
                {
                    if (value is short)
                    {
                        return ((short)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                    else if (value is int)
                    {
                        return ((int)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                    else if (value is long)
                    {
                        return ((long)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                    else if (value is decimal)
                    {
                        return ((decimal)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                    else if (value is double)
                    {
                        return ((double)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                    else if (value is DateTime)
                    {
                        return ((DateTime)value).ToString(cellStyle.Format, cellStyle.FormatProvider);
                    }
                }

                // Bool and image values are kept as they are for check box and image cells. Every
                // other type uses plain ToString with the current culture.
                returnValue = value is bool || value is Image || value is byte[] ? value : value.ToString();
            }

            return returnValue;
        }

        #region Natives
        private const int WM_HSCROLL = 0x114;
        private const int WM_VSCROLL = 0x115;

        /// <summary>
        /// Each scroll repaints the whole control, so the custom border and header image are
        /// redrawn in place.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HSCROLL || m.Msg == WM_VSCROLL)
            {
                this.Invalidate();
            }
            base.WndProc(ref m);
        }
        #endregion


        #endregion
        #endregion
        #endregion


    }
}

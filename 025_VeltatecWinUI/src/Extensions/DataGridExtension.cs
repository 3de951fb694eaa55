using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Forms;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using Veltatec.Win.UI.Constants;

namespace Veltatec.Win.UI.Extensions
{
    /// <summary>
    /// Grid look and the columns bound to entity properties given as lambdas, such as
    /// () =&gt; entity.Descricao.
    /// </summary>
    public static class DataGridExtension
    {
        /// <summary>
        /// Read-only full-row selection without the row headers or the new-row line, and columns
        /// created only by AddColumn.
        /// </summary>
        public static void ConfigureDefaultAttributes(this DataGridView dataGrid)
        {
            dataGrid.AutoGenerateColumns = false;
            dataGrid.ReadOnly = true;
            dataGrid.AllowUserToAddRows = false;
            dataGrid.AllowUserToDeleteRows = false;
            dataGrid.AllowUserToResizeRows = false;
            dataGrid.MultiSelect = false;
            dataGrid.RowHeadersVisible = false;
            dataGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dataGrid.BackgroundColor = Color.White;
            dataGrid.BorderStyle = BorderStyle.None;
            ConfigureHeaderStyle(dataGrid);
        }

        public static void ConfigureHeaderStyle(this DataGridView dataGrid)
        {
            dataGrid.EnableHeadersVisualStyles = false;
            dataGrid.ColumnHeadersDefaultCellStyle.BackColor = Color.WhiteSmoke;
            dataGrid.ColumnHeadersDefaultCellStyle.Font = new Font(dataGrid.Font ?? new Font(Consts.FONT_NAME, Consts.CONTENT_FONT_SIZE), FontStyle.Bold);
        }

        /// <summary>
        /// The property path of the lambda, "Descricao" or "Registradora.Descricao", which is also
        /// the name and the bound property of its column.
        /// </summary>
        public static string GetColumnName(this DataGridView dataGrid, Expression<Func<object>> expression)
            => GetPropertyPath(expression);

        internal static string GetPropertyPath(Expression<Func<object>> expression)
        {
            var names = new List<string>();

            for (var member = expression.GetMemberExpression(); member != null && !(member.Member is FieldInfo); member = member.Expression as MemberExpression)
                names.Insert(0, member.Member.Name);

            return string.Join(".", names);
        }

        public static DataGridViewColumn AddColumn(this DataGridView dataGrid, DataGridViewColumn column)
        {
            dataGrid.Columns.Add(column);
            return column;
        }

        public static DataGridViewColumn AddColumn(this DataGridView dataGrid, DataGridViewColumn column, DataGridViewContentAlignment alignment)
        {
            column.DefaultCellStyle.Alignment = alignment;
            return AddColumn(dataGrid, column);
        }

        /// <summary>
        /// Column of the property; the header falls back to the Header of its [Column] mapping.
        /// </summary>
        public static DataGridViewColumn AddColumn(this DataGridView dataGrid, Expression<Func<object>> expression, string headerText,
            DataGridViewAutoSizeColumnMode autoSizeMode, string format, DataGridViewContentAlignment alignment)
        {
            var name = GetPropertyPath(expression);
            var column = new DataGridViewTextBoxColumn
            {
                Name = name,
                DataPropertyName = name,
                HeaderText = headerText ?? GetHeader(expression, name),
                AutoSizeMode = autoSizeMode,
            };

            column.DefaultCellStyle.Format = format;
            return AddColumn(dataGrid, column, alignment);
        }

        public static DataGridViewColumn AddColumn(this DataGridView dataGrid, Expression<Func<object>> expression, string headerText,
            DataGridViewAutoSizeColumnMode autoSizeMode, DataGridViewContentAlignment alignment)
            => AddColumn(dataGrid, expression, headerText, autoSizeMode, null, alignment);

        /// <summary>
        /// Unbound image column showing the image until the grid's formatting changes it.
        /// </summary>
        public static DataGridViewColumn AddColumn(this DataGridView dataGrid, string name, string headerText, Image image)
        {
            var column = new DataGridViewImageColumn
            {
                Name = name,
                HeaderText = headerText,
                Image = image,
                AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells,
            };

            return AddColumn(dataGrid, column, DataGridViewContentAlignment.MiddleCenter);
        }

        internal static string GetHeader(Expression<Func<object>> expression, string name)
        {
            var header = ManagedEntityUtils.GetColumnAttribute(expression)?.Header;
            return string.IsNullOrEmpty(header) ? name : header;
        }
    }
}

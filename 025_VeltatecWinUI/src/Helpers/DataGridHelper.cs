/*
 * Sorts a PDataGridView's bound items when a column header is clicked and writes them back to
 * DataSource as a new array. Both handlers share one static lastDataPropertyName across all grids
 * and types. Clicking a new column sorts ascending and remembers it, and clicking it again sorts
 * descending and forgets it.
 */
#region

using Veltatec.Data.Framework.Util;
using Veltatec.Util.Lib.Windows.Controls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace Veltatec.Win.UI.Helpers
{
    public static class DataGridHelper
    {
        /// <summary>
        /// Shared by both handlers and every grid, so a click on one grid decides the direction of
        /// the next click on any grid with the same column key.
        /// </summary>
        static string lastDataPropertyName = null;

        /// <summary>
        /// Keys are read by reflection from each item's runtime type. If the property is missing,
        /// every key is null, and the stable OrderBy leaves the order unchanged.
        /// </summary>
        public static void DataGrid_ColumnHeaderMouseClickGeneric<T>(object sender, DataGridViewCellMouseEventArgs e)
            where T : class
        {
            // Fallback for the catch: the grid gets an empty array if GetDataSource fails,
            // otherwise the list it returned.
            var entities = (IList<T>)new T[0];
            var dgManager = (PDataGridView)sender;

            try
            {
                entities = dgManager.GetDataSource<T>();
                var column = dgManager.Columns[e.ColumnIndex];
                // A string Tag names the property, and the column name is used when Tag is null. A
                // non-string Tag makes the cast throw and ends in the catch.
                var dataPropertyName = (string)column.Tag ?? column.Name;

                if (string.IsNullOrEmpty(dataPropertyName) || string.Equals(dataPropertyName, "CheckBoxColumn")) return;
                if (lastDataPropertyName != dataPropertyName)
                {
                    // Example: clicking Name three times gives ascending, descending, ascending,
                    // while Name then Date gives ascending both times.
                    entities = ((IEnumerable<T>)dgManager.DataSource).OrderBy(entity => entity.GetType().GetProperty(dataPropertyName)?.GetValue(entity, null)).ToArray();
                    lastDataPropertyName = dataPropertyName;
                }
                else
                {
                    entities = ((IEnumerable<T>)dgManager.DataSource).OrderByDescending(entity => entity.GetType().GetProperty(dataPropertyName)?.GetValue(entity, null)).ToArray();
                    lastDataPropertyName = null;
                }
                dgManager.DataSource = entities;
            }
            catch
            {
                dgManager.DataSource = entities;
            }
        }

        /// <summary>
        /// Sorts only keys for which ManagedEntityUtils.GetColumnAttribute returns a value, with
        /// values read through GetPropertyValue. If GetDataSource fails, null is bound.
        /// </summary>
        public static void DataGrid_ColumnHeaderMouseClickGenericEntity<T>(object sender, DataGridViewCellMouseEventArgs e) where T : Data.Framework.Manager.IManagedEntity
        {
            IList<T> entities = null;
            var dgManager = (PDataGridView)sender;

            try
            {
                entities = dgManager.GetDataSource<T>();
                var column = dgManager.Columns[e.ColumnIndex];
                var dataPropertyName = (string)column.Tag ?? column.Name;
                if (string.IsNullOrEmpty(dataPropertyName) || ManagedEntityUtils.GetColumnAttribute(dataPropertyName) == null) return;
                if (lastDataPropertyName != dataPropertyName)
                {
                    entities = ((IEnumerable<T>)dgManager.DataSource).OrderBy(entity => ManagedEntityUtils.GetPropertyValue(entity, dataPropertyName)).ToArray();
                    lastDataPropertyName = dataPropertyName;
                }
                else
                {
                    entities = ((IEnumerable<T>)dgManager.DataSource).OrderByDescending(entity => ManagedEntityUtils.GetPropertyValue(entity, dataPropertyName)).ToArray();
                    lastDataPropertyName = null;
                }
                dgManager.DataSource = entities;
            }
            catch
            {
                dgManager.DataSource = entities;
            }
        }
    }
}

/*
 * A scrolling flow-layout panel that lists UcGridItem rows and moves a selection through them. The
 * panel stores no selection of its own: each row carries an IsSelected flag, and the current index
 * comes from scanning rows for the first selected one. Next and previous moves are computed from
 * that index and passed to the row's own SelectRow. Each added row's Select event clears every
 * selection, and setting TabStop cascades through all nested controls.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.UserControls.GridRow;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public class UcGridPanel : FlowLayoutPanel
    {
        private void SetTabStop(Control container, bool value)
        {
            // base.TabStop is this panel's own flag, so it is set again at every level of the
            // recursion, whatever container is being walked.
            base.TabStop = value;

            foreach (Control c in container.Controls)
            {
                c.TabStop = value;

                if (c.Controls.Count > 0)
                {
                    SetTabStop(c, value);
                }
            }
        }

        public UcGridPanel()
            : base()
        {
            AutoScroll = true;
            TabStop = true;
            DoubleBuffered = true;
        }

        /// <summary>
        /// Hides the inherited property, so setting it through a UcGridPanel reference cascades to
        /// every descendant, while setting it through a plain Control reference does not.
        /// </summary>
        public new bool TabStop
        {
            get => base.TabStop;
            set => SetTabStop(this, value);
        }

        [System.ComponentModel.Browsable(false)]
        public int RowsCount
        {
            get
            {
                return Controls.Count;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int CurrentRowIndex
        {
            get
            {
                return GetCurrentIndex();
            }
        }

        [System.ComponentModel.Browsable(false)]
        public int ContentWidth => Size.Width - SystemInformation.VerticalScrollBarWidth;

        [System.ComponentModel.Browsable(false)]
        public int ContentHeight => Size.Height;

        public void SelectRow(int index)
        {
            UcGridItem targetCtrl = GetRow<UcGridItem>(index);

            targetCtrl?.SelectRow();
        }

        public void SelectNextRow()
        {
            if (RowsCount == 0)
            {
                return;
            }

            // With no row selected the current index is -1, so this targets index 0 and the first
            // row gets selected.
            int targetItemIndex = CurrentRowIndex + 1;

            if (targetItemIndex < RowsCount)
            {
                SelectRow(targetItemIndex);
            }
        }

        public void SelectPreviousRow()
        {
            if (RowsCount == 0)
            {
                return;
            }

            // With no row selected this gives -2 and nothing changes; on the first row it gives
            // -1, which also leaves the selection as it is.
            int targetItemIndex = CurrentRowIndex - 1;

            if (targetItemIndex >= 0)
            {
                SelectRow(targetItemIndex);
            }
        }

        protected T GetRow<T>(int index) where T : UcGridItem
        {
            // Indexes Controls directly, so an index outside 0 to RowsCount - 1 throws; a child
            // that is a UcGridItem but not a T comes back null.
            Control c = Controls[index];

            if (c is UcGridItem)
            {
                return c as T;
            }

            return default;
        }

        protected T GetSelectedRow<T>() where T : UcGridItem
        {
            return Controls.OfType<T>()
                .Select(c => c)
                .FirstOrDefault(c => c.IsSelected);
        }

        protected IEnumerable<T> GetRows<T>() where T : UcGridItem
        {
            if (Controls.Count == 0)
            {
                // Otherwise the query is lazy and reads Controls only when it is enumerated.
                return new T[] { };
            }

            return Controls.OfType<T>()
                .Select(c => c);
        }

        public void UnselectAllRows()
        {
            foreach (UcGridItem ctrl in Controls.OfType<UcGridItem>()
                                                .Where(c => c.IsSelected))
            {
                ctrl.IsSelected = false;
            }
        }

        public virtual void AddRow(UcGridItem gridItem)
        {
            gridItem.TabStop = true;
            // Whenever this row raises Select, every row currently selected is unselected.
            gridItem.Select += (sender, e) => UnselectAllRows();
            Controls.Add(gridItem);

            Invalidate();
        }

        public void RemoveRow(UcGridItem gridItem)
        {
            // A row that is not in this panel is ignored and is not disposed.
            if (!Controls.Contains(gridItem))
            {
                return;
            }

            Controls.Remove(gridItem);
            gridItem.Dispose();

            Invalidate();
        }

        public void ClearRows()
        {
            UnselectAllRows();

            this.ClearControls();

            Invalidate();
        }

        /// <summary>
        /// Counts only UcGridItem children, so the result matches the Controls positions used by
        /// GetRow only while every child is a row.
        /// </summary>
        private int GetCurrentIndex()
        {
            int index = -1;

            foreach (UcGridItem ctrl in Controls.OfType<UcGridItem>())
            {
                index++;

                if (ctrl.IsSelected)
                {
                    return index;
                }
            }

            return -1;
        }
    }
}

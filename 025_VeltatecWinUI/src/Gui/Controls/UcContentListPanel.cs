/*
 * Holds UcListItem rows in a scrolling FlowLayoutPanel and tracks one selected row by its position
 * among them. AddItem hooks each row's Select event; when it fires, Selecionar clears every other
 * row and stores that row's index in CurrentItemIndex. SelectItem, SelectNextItem and
 * SelectPreviousItem only ask a row to select itself and scroll it into view; the index is updated
 * by that event. Only UcListItem children count for indices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Veltatec.Win.UI.Gui.Controls
{
    /// <summary>
    /// Scrolling list of UcListItem rows with one selected row.
    /// </summary>
    public class UcContentListPanel : FlowLayoutPanel
    {
        /// <summary>
        /// Index of the selected row, -1 when none is.
        /// </summary>
        public int CurrentItemIndex { get; private set; } = -1;

        /// <summary>
        /// Width a row can take without a horizontal scroll bar.
        /// </summary>
        public int Count => Controls.OfType<UcListItem>().Count();

        /// <summary>
        /// Width left for a row: a 400-pixel client with 10 pixels of padding per side and a
        /// 17-pixel scroll bar gives 363; the scroll bar width is subtracted whether or not it
        /// shows.
        /// </summary>
        public int ContentWidth => ClientSize.Width - Padding.Horizontal - SystemInformation.VerticalScrollBarWidth;

        public UcContentListPanel()
        {
            AutoScroll = true;
            WrapContents = true;
            FlowDirection = FlowDirection.LeftToRight;
        }

        public virtual void AddItem(UcListItem item)
        {
            item.Select += (sender, e) => Selecionar((UcListItem)sender);
            Controls.Add(item);
        }

        public void ClearItems()
        {
            CurrentItemIndex = -1;

            // Copied to a list first because disposing a child removes it from Controls, which
            // would break the enumeration.
            foreach (var item in Controls.OfType<UcListItem>().ToList())
                item.Dispose();

            Controls.Clear();
        }

        public T GetSelectedItem<T>() where T : UcListItem
            => CurrentItemIndex < 0 ? null : GetItem<T>(CurrentItemIndex);

        public IEnumerable<T> GetItems<T>() where T : UcListItem
            => Controls.OfType<T>();

        public T GetItem<T>(int index) where T : UcListItem
            => Controls.OfType<T>().ElementAtOrDefault(index);

        public void SelectItem(int index)
            => SelecionarIndice(index);

        public void SelectNextItem()
            => SelecionarIndice(CurrentItemIndex + 1);

        public void SelectPreviousItem()
            => SelecionarIndice(CurrentItemIndex - 1);

        public void UnselectAllItems()
        {
            foreach (var item in Controls.OfType<UcListItem>())
                item.IsSelected = false;

            CurrentItemIndex = -1;
        }

        private void SelecionarIndice(int index)
        {
            var item = GetItem<UcListItem>(index);

            // Out-of-range indices, such as -2 from SelectPreviousItem with nothing selected or
            // one past the last row, give null and change nothing.
            if (item == null)
                return;

            item.SelectItem();
            ScrollControlIntoView(item);
        }

        private void Selecionar(UcListItem selecionado)
        {
            var itens = Controls.OfType<UcListItem>().ToList();

            foreach (var item in itens.Where(i => i != selecionado))
                item.IsSelected = false;

            CurrentItemIndex = itens.IndexOf(selecionado);
        }
    }
}

/*
 * Content list panel for item rows. Its accessors forward to the base generic methods, and each
 * added row is fitted to the content width and scrolled into view.
 */
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public class UcGridPanelAtendimentoItem : UcContentListPanel
    {
        public UcGridItemAtendimentoItem SelectedItem => GetSelectedItem<UcGridItemAtendimentoItem>();

        public IEnumerable<UcGridItemAtendimentoItem> Items => GetItems<UcGridItemAtendimentoItem>();

        public UcGridItemAtendimentoItem GetItem(int index) => GetItem<UcGridItemAtendimentoItem>(index);

        public override void AddItem(UcListItem item)
        {
            // Rows size to their content but are capped at ContentWidth. A MaximumSize height of 0
            // means no height limit, so long rows grow taller, not wider.
            item.AutoSize = true;
            item.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            item.TabStop = false;
            item.Margin = new Padding(0, 0, 0, 0);
            item.Padding = new Padding(0, 0, 0, 0);
            item.MaximumSize = new Size(ContentWidth, 0);
            
            base.AddItem(item);

            // Runs after the base call, so the row just added is shown.
            this.ScrollControlIntoView(item);
        }
    }
}

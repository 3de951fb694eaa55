/*
 * Gives typed access to a content list panel whose items are UcGridItemAtendimentoProduto rows.
 * The selected row, all rows and the row at a given index each come from the base panel's generic
 * accessors, with that row type as the item type.
 */
using Veltatec.Win.UI.Gui.Controls;
using PelnoDex.PDV.Domain.Entities;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Gui.UserControls.GridRow;
using PelnoDex.PDV.Helpers;
using System.Collections.Generic;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public class UcGridPanelAtendimentoProduto : UcContentListPanel
    {
        public UcGridItemAtendimentoProduto SelectedRow
        {
            get
            {
                return GetSelectedItem<UcGridItemAtendimentoProduto>();
            }
        }

        public IEnumerable<UcGridItemAtendimentoProduto> Rows
        {
            get
            {
                return GetItems<UcGridItemAtendimentoProduto>();
            }
        }

        public UcGridItemAtendimentoProduto GetRow(int index)
        {
            return GetItem<UcGridItemAtendimentoProduto>(index);
        }
    }
}

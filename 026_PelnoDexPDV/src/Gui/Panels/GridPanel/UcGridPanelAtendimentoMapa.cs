/*
 * Typed view over a content list panel of map rows. Each member forwards to the base panel's
 * generic accessors with UcGridItemAtendimentoMapa as type argument, so callers need no casts.
 */
using Veltatec.Win.UI.Gui.Controls;
using System.Collections.Generic;
using System.Windows.Forms;
using PelnoDex.PDV.Gui.UserControls.GridRow;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public class UcGridPanelAtendimentoMapa : UcContentListPanel
    {
        public UcGridItemAtendimentoMapa SelectedItem => GetSelectedItem<UcGridItemAtendimentoMapa>();

        public IEnumerable<UcGridItemAtendimentoMapa> Items => GetItems<UcGridItemAtendimentoMapa>();

        public UcGridItemAtendimentoMapa GetItem(int index) => GetItem<UcGridItemAtendimentoMapa>(index);
    }
}

/*
 * Typed view over a content list panel of group rows. Each member forwards to the base panel's
 * generic accessors with UcGridItemAtendimentoGrupo as type argument, so callers need no casts.
 */
using Veltatec.Win.UI.Gui.Controls;
using Newtonsoft.Json;
using System.Collections.Generic;
using PelnoDex.PDV.Gui.UserControls.GridRow;

namespace PelnoDex.PDV.Gui.Panels.GridPanel
{
    public class UcGridPanelAtendimentoGrupo : UcContentListPanel
    {
        public UcGridItemAtendimentoGrupo SelectedRow => GetSelectedItem<UcGridItemAtendimentoGrupo>();

        public IEnumerable<UcGridItemAtendimentoGrupo> Rows => GetItems<UcGridItemAtendimentoGrupo>();

        public UcGridItemAtendimentoGrupo GetRow(int index) => GetItem<UcGridItemAtendimentoGrupo>(index);
    }
}

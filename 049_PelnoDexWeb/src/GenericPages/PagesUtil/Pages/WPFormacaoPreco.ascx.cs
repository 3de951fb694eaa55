/*
 * Runs during page init: it takes the master page's first header column, clears the header
 * layout's columns and items, then refills the columns from the derived page's holder items. The
 * original first column is added to the holder last, so it ends up after the page's own columns.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;


using PelnoDex.Web.Operacoes.FormacaoPreco;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.GenericPages.PagesUtil.Pages
{
  public abstract partial class WPFormacaoPreco : WPGenerica
  {
    public WMFormacaoPrecoOperacao MasterFormacaoPreco { get; set; }

    protected abstract UcLayoutItemHolder UcLayoutItemHolder { get; }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      this.MasterFormacaoPreco = (WMFormacaoPrecoOperacao)this.Master;

      // First() throws when the header layout has no columns, and the loop's cast throws when a
      // holder item is not an Ext.Net.LayoutColumn.
      var headerColumn = this.MasterFormacaoPreco.HeaderColumnLayout.Columns.First();
      this.MasterFormacaoPreco.HeaderColumnLayout.Columns.Clear();
      this.MasterFormacaoPreco.HeaderColumnLayout.Items.Clear();

      this.UcLayoutItemHolder.Items.Add(headerColumn);

      foreach (Ext.Net.LayoutColumn item in this.UcLayoutItemHolder.Items)
      {
        this.MasterFormacaoPreco.HeaderColumnLayout.Columns.Add(item);
      }
    }
  }
}

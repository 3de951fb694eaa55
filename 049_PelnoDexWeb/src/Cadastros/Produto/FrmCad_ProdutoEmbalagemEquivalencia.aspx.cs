/*
 * Lists packaging equivalence records in a grid and opens an operation page in a new tab to add,
 * edit or view one. OnPreInit applies the grid locking setting, OnInit adds three action menu
 * items to the search control, and Page_Load wires the grid's PrepareGrid and PrepareGridFilters
 * events to the methods that define columns, ordering and filters. Edit and detail read the
 * selected row from the grid's first selection model, encrypt its record ID and pass it as
 * PrimaryKey, and detail also passes an encrypted operation type. Exceptions in these handlers are
 * caught and shown as application error messages.
 */
using System;
using System.Linq.Expressions;

using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;

using Ext.Net;

using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Produto
{
  public partial class FrmCad_ProdutoEmbalagemEquivalencia : WPCadastro
  {
    protected override void OnPreInit(EventArgs e)
    {
      base.OnPreInit(e);

      // Called after the base PreInit with the current HTTP context, so the setting is in place
      // before controls are initialized in OnInit.
      UcGridPanel.SetLockingGridView(this.Context);
    }

    protected override void OnInit(EventArgs e)
    {
      base.OnInit(e);

      var menuLancarEquivalencias = new PMenuItem
      {
        ID     = "menuLancarEquivalencia",
        Text   = "Incluir",
        IconCls = "css-class-btnIncluir",
      };
      menuLancarEquivalencias.DirectEvents.Click.Event += menuLancarEquivalencia_DirectClick;
      // Items are created on every request in OnInit, so their click handlers are registered
      // before Ext.Net dispatches the direct event.
      this.consulta.AddMenuItemAcoes(menuLancarEquivalencias);

      var btnEditar = new PMenuItem
      {
        ID     = "btnEditar",
        Text   = "Editar",
        IconCls = "css-class-btnEditar",
      };
      btnEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
      this.consulta.AddMenuItemAcoes(btnEditar);

      var btnDetalhar = new PMenuItem
      {
        ID     = "btnDetalhar",
        Text   = "Detalhar",
        IconCls = "css-class-btnDetalhar",
      };
      btnDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
      this.consulta.AddMenuItemAcoes(btnDetalhar);
    }

    protected void menuLancarEquivalencia_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        // Gets the operation page's URL from the page repository by its virtual path; unlike edit
        // and detail, no PrimaryKey is added.
        var pageVo = Repository.Paginas["~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalenciaOperacao.aspx"];

        ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Equivalências", this.Page, pageVo.Url, true);
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        // The grid's first selection model is used as a row model; a SelectedIndex below zero
        // means no row is selected, so the user gets a message instead of a new tab.
        var selectionModel = (this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel);

        if (selectionModel.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
          return;
        }

        var pageVo = Repository.Paginas["~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalenciaOperacao.aspx"];

        // The selected record ID is encrypted before being appended, so the URL has the form page
        // URL, then "?PrimaryKey=", then the encrypted value.
        var url = string.Format("{0}?PrimaryKey={1}", pageVo.Url, EncryptUtils.Encrypt(selectionModel.SelectedRecordID));

        ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar Equivalências", this.Page, url, true);
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
    {
      try
      {
        var selectionModel = (this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel);

        if (selectionModel.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
          return;
        }

        // Both values are encrypted; OperacaoTipo carries the Detalhar enum value formatted as a
        // string, which tells the operation page to open in detail mode.
        var queries = QueryStringArray.New
        (
          QueryString.New("PrimaryKey", EncryptUtils.Encrypt(selectionModel.SelectedRecordID)),
          QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar)))
        );

        // Detail opens the tab by virtual path plus the query array, instead of the repository URL
        // used by include and edit.
        ControlUtils.AddTab(
          this.Page,
          this.consulta.TabPanel.ClientID,
          null,
          "Detalhar Equivalências",
          "~/Cadastros/Produto/FrmCad_ProdutoEmbalagemEquivalenciaOperacao.aspx",
          queries);
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    protected override void Page_Load(object sender, EventArgs e)
    {
      base.Page_Load(sender, e);

      try
      {
        // The search control gets the outer master page, the master of this page's own master.
        this.consulta.Master = this.Master.Master;
        // These handlers are subscribed on every load; the search control uses them to build the
        // grid columns and the filter list.
        this.consulta.PrepareGrid += ConsultaFrmLoad;
        this.consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    private void consulta_PrepareGridFilters()
    {
      var entityInstance = new ProdutoEmbalagemEquivalenciaVO();

      // Filters are initialized with a fresh entity instance before any AddFilter call; the
      // lambdas only select properties of that instance.
      this.consulta.GridPanel.InitFilters(entityInstance);

      this.consulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
      this.consulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
      // This filter targets the related base packaging object itself, not its Id.
      this.consulta.GridPanel.AddFilter(() => entityInstance.ProdutoEmbalagemBase, "Embalagem Base");
    }

    private void ConsultaFrmLoad(ConsultaEventArgs args)
    {
      var entityInstance = new ProdutoEmbalagemEquivalenciaVO();

      args.GridPanel.SearchConfig.Title = "Equivalências";
      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.EntityType = entityInstance.GetType();
      // Pagination is off and rows are sorted by Id descending, so the highest code is listed
      // first.
      args.GridPanel.HasPagination = false;
      args.GridPanel.SearchConfig.Order = OrderByDesc.NewList
      (
        () => entityInstance.Id
      );

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.Id,
        new ColumnMetaData
        {
          Sortable = true,
          Header   = "Código",
          Width    = 60
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.Descricao,
        new ColumnMetaData
        {
          Sortable = true,
          Header   = "Descrição",
          Width    = 300,
          Renderer = new TextRenderer()
        });

      // These two columns read through the ProdutoEmbalagemBase navigation property; the second
      // "Descrição" header belongs to the base packaging, not the equivalence.
      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.ProdutoEmbalagemBase.Id,
        new ColumnMetaData
        {
          Sortable = true,
          Header   = "Embalagem",
          Width    = 60
        });

      ControlUtils.AddColumn(
        args.GridPanel.SearchConfig,
        () => entityInstance.ProdutoEmbalagemBase.Descricao,
        new ColumnMetaData
        {
          Sortable = true,
          Header   = "Descrição",
          Width    = 300,
          Renderer = new TextRenderer()
        });

      // define título da web página
      this.Master.Title = args.GridPanel.SearchConfig.Title;
    }

    /// <summary>
    /// Hides the inherited Master with a typed cast; if the page's master is not a WMGenericDefault
    /// the cast throws InvalidCastException.
    /// </summary>
    public new WMGenericDefault Master
    {
      get { return ((WMGenericDefault) base.Master); }
    }
  }
}

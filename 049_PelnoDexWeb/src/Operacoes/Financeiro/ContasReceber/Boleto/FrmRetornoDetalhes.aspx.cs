/*
 * Lists the items of one boleto retorno in a paged grid that loads on its own, using the locking
 * grid view set in OnPreInit. Page_Load decrypts "Retorno" and "Cedente" from the query string,
 * then attaches filter and layout handlers to UcConsulta. The filter handler ties rows to both ids
 * together. The layout handler sorts by occurrence date and defines the columns. Two columns
 * render the whole item, preferring the item's own nosso número and value and falling back to
 * those of the linked boleto parcela. ExtraExpressions list the fields those renderers read but no
 * column selects.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Boleto;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
  public class FrmRetornoDetalhes : WPGenerica
  {
    /// <summary>
    /// Retorno whose items are listed. It is 0 when the request has no query values.
    /// </summary>
    private double retornoId;
    /// <summary>
    /// Cedente the retorno must belong to. It is used as a second pre-filter next to retornoId.
    /// </summary>
    private double cedenteId;
    protected Ext.Net.Viewport viewPort;
    protected PPanel panelDetalhes;
    protected UcConsulta consultaRetornoDetalhes;
    protected PHidden HiddenPreFilters;
    public List<PButton> Buttons => Master.Buttons;

    protected override void OnPreInit(EventArgs e)
    {
      base.OnPreInit(e);
      // This runs in OnPreInit, ahead of Page_Load, so the locking view is set before the grid
      // handlers are attached.
      UcGridPanel.SetLockingGridView(Context);
    }

    protected override void Page_Load(object sender, EventArgs e)
    {
      base.Page_Load(sender, e);
      try
      {
        if (Page.Request.QueryString.Count > 0)
        {
          var queryString = Page.Request.QueryString;
          retornoId = queryString["Retorno"].Decrypt().ToDouble();
          // Both values are decrypted in sequence. If either throws, ConfigureControls is skipped
          // and the error message is shown instead.
          cedenteId = queryString["Cedente"].Decrypt().ToDouble();
        }

        ConfigureControls();
      }
      catch (Exception erro)
      {
        ControlUtils.ShowApplicationError(erro.Message);
      }
    }

    private void ConfigureControls()
    {
      consultaRetornoDetalhes.PrepareGrid += ConsultaRetornoPrepareConsulta;
      consultaRetornoDetalhes.PrepareGridFilters += ConsultaRetornoPrepareConsultaFilters;

      consultaRetornoDetalhes.GridPanel.HiddenPreFilters = HiddenPreFilters;
    }

    private void ConsultaRetornoPrepareConsultaFilters()
    {
      var entityInstance = new BoletoRetornoItemVO();
      consultaRetornoDetalhes.GridPanel.InitFilters(entityInstance, false, false, false);

      consultaRetornoDetalhes.AddPreFilter(() => entityInstance.Retorno.Id, retornoId, true);
      // Both pre-filters apply at once. An item whose retorno has the right id but a different
      // cedente id is excluded.
      consultaRetornoDetalhes.AddPreFilter(() => entityInstance.Retorno.Cedente.Id, cedenteId, true);

      consultaRetornoDetalhes.GridPanel.AddFilter(() => entityInstance.BoletoParcelaReceber.NossoNumero, "Nosso Nr.");
      consultaRetornoDetalhes.GridPanel.AddFilter(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente, "Cliente");
    }

    private void ConsultaRetornoPrepareConsulta(ConsultaEventArgs args)
    {
      var entityInstance = new BoletoRetornoItemVO();

      args.GridPanel.SearchConfig.Title = "Boletos";
      args.GridPanel.HasPagination = true;
      args.GridPanel.StorePrimary.AutoLoad = true;
      args.GridPanel.IsAndBetweenFilterSets = true;

      // Rows come back ordered by DataOcorrencia, the same field shown in the "Data Ocorrência"
      // column.
      args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataOcorrencia);

      // This column is bound to the whole item. The renderer prefers the item's own NossoNumero
      // and falls back to the parcela's when it is null. For example, an item with NossoNumero
      // null and a parcela with "123" shows "123".
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new ColumnMetaData { Sortable = false, Header = "Nosso Nr.", Width = 150, Renderer = new DelegateTextRenderer { Delegate = x => { var target = (BoletoRetornoItemVO)x; return target?.NossoNumero ?? target?.BoletoParcelaReceber?.NossoNumero; } } });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id, new ColumnMetaData { Header = "Cliente", Width = 100 });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Header = "Nome", Width = 300, Renderer = new TextRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoOcorrencia, new ColumnMetaData { Header = "Código", Width = 80, Alignment = Ext.Net.Alignment.Left, Renderer = new TextRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescricaoOcorrencia, new ColumnMetaData { Header = "Ocorrência", Width = 300, Renderer = new TextRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.TipoOcorrencia, new ColumnMetaData { Header = "Tipo", Width = 100, Renderer = new EnumRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataOcorrencia, new ColumnMetaData { Header = "Data Ocorrência", Width = 120, Renderer = new DateRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Retorno.DataRetorno, new ColumnMetaData { Header = "Data Retorno", Width = 120, Renderer = new DateRenderer() });
      // Valor wins when set. Otherwise the document's ValorCapitalTotal is used, formatted with
      // two decimals. For example, Valor null and a total of 150.5 give "150.50". If both are
      // null, the formatted argument is null and the cell is empty.
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new ColumnMetaData { Header = "Valor Capital", Width = 150, Renderer = new DelegateTextRenderer { Delegate = x => { var target = (BoletoRetornoItemVO)x; return string.Format("{0:0.00}", target?.Valor ?? target?.BoletoParcelaReceber?.DocumentoParcelaReceber?.ValorCapitalTotal); } } });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.ValorLiquidado, new ColumnMetaData { Header = "Valor Liquidado", Width = 150 });

      // These expressions cover the fields the two delegate renderers read: both nosso número
      // values, both amounts, and the client name.
      args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao);
      args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.BoletoParcelaReceber.NossoNumero);
      args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.NossoNumero);
      args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal);
      args.GridPanel.SearchConfig.ExtraExpressions.Add(() => entityInstance.Valor);

      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.EntityType = entityInstance.GetType();
    }

    /// <summary>
    /// Buttons reads through this cast. The page must run under a WMGenericBase master, or an
    /// InvalidCastException is thrown.
    /// </summary>
    public WMGenericBase Master => (WMGenericBase)base.Master;
  }
}

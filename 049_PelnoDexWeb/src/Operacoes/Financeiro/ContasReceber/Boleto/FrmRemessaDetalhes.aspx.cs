/*
 * Shows the items of one boleto remessa in a paged grid that loads on its own. Page_Load decrypts
 * the "Remessa" query value into remessaId and then attaches two handlers to the UcConsulta
 * control. One handler builds the filters, including a pre-filter that ties rows to remessaId. The
 * other sets the grid title, paging and columns. The filter handler reads remessaId when the
 * control invokes it, so it sees whatever Page_Load stored, which is 0 when the request has no
 * query values.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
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
  public class FrmRemessaDetalhes : WPGenerica
  {
    /// <summary>
    /// Id of the remessa whose items are listed. It is decrypted from the query string and stays 0
    /// when the request carries no query values.
    /// </summary>
    private double remessaId;
    protected Ext.Net.Viewport viewPort;
    protected PPanel panelDetalhes;
    protected UcConsulta consultaRemessaDetalhes;
    protected PHidden HiddenPreFilters;
    public List<PButton> Buttons => Master.Buttons;

    protected override void Page_Load(object sender, EventArgs e)
    {
      base.Page_Load(sender, e);
      try
      {
        // This only checks that some query value exists, not that "Remessa" is among them.
        if (Page.Request.QueryString.Count > 0)
        {
          var queryString = Page.Request.QueryString;
          // The value arrives encrypted. It is decrypted and then converted to double. Anything
          // this throws skips ConfigureControls, so no handlers get attached.
          remessaId = queryString["Remessa"].Decrypt().ToDouble();
        }

        ConfigureControls();
      }
      catch (Exception erro)
      {
        // Only the exception message reaches the user. The page still renders, but without the
        // grid handlers.
        ControlUtils.ShowApplicationError(erro.Message);
      }
    }

    private void ConfigureControls()
    {
      consultaRemessaDetalhes.PrepareGrid += ConsultaRemessaDetalhesPrepareConsulta;
      consultaRemessaDetalhes.PrepareGridFilters += ConsultaRemessaDetalhesPrepareConsultaFilters;

      consultaRemessaDetalhes.GridPanel.HiddenPreFilters = HiddenPreFilters;
    }

    /// <summary>
    /// A fresh BoletoRemessaItemVO serves only as the target of the property expressions that name
    /// each filter field.
    /// </summary>
    private void ConsultaRemessaDetalhesPrepareConsultaFilters()
    {
      var entityInstance = new BoletoRemessaItemVO();
      consultaRemessaDetalhes.GridPanel.InitFilters(entityInstance, false, false, false);

      // This pre-filter limits results to items whose Remessa.Id equals remessaId. With remessaId
      // at 0, it filters by id 0.
      consultaRemessaDetalhes.AddPreFilter(() => entityInstance.Remessa.Id, remessaId, true);

      consultaRemessaDetalhes.GridPanel.AddFilter(() => entityInstance.BoletoParcelaReceber.NossoNumero, "Nosso Nr.");
      consultaRemessaDetalhes.GridPanel.AddFilter(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente, "Cliente");

      // The Confirmado filter is given a single value, true.
      consultaRemessaDetalhes.GridPanel.AddFilter(() => entityInstance.IsConfirmado, "Confirmado", false, new object[] { true });
    }

    /// <summary>
    /// The columns walk from the remessa item through its boleto parcela and receivable document to
    /// the contract's client and that client's person record.
    /// </summary>
    private void ConsultaRemessaDetalhesPrepareConsulta(ConsultaEventArgs args)
    {
      var entityInstance = new BoletoRemessaItemVO();

      args.GridPanel.SearchConfig.Title = "Boletos";
      args.GridPanel.StorePrimary.AutoLoad = true;
      args.GridPanel.HasPagination = true;
      args.GridPanel.IsAndBetweenFilterSets = true;

      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.NossoNumero, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Nosso Nr.", Width = 150 });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id, new ColumnMetaData { Fixed = true, Header = "Cliente", Width = 100 });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, new ColumnMetaData { Header = "Nome", Width = 300 });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CodigoOcorrencia, new ColumnMetaData { Header = "Ocorrência", Fixed = true, Width = 100, Alignment = Ext.Net.Alignment.Left });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescricaoOcorrencia, new ColumnMetaData { Header = "Descrição", Fixed = true, Width = 120 });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataEmissao, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Emissão", Width = 110, Renderer = new DateRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataVencimento, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Vencimento", Width = 110, Renderer = new DateRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.DataRecebimento, new ColumnMetaData { Fixed = true, Sortable = true, Header = "Recebimento", Width = 110, Renderer = new DateRenderer() });
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.BoletoParcelaReceber.DocumentoParcelaReceber.ValorCapitalTotal, new ColumnMetaData { Fixed = true, Alignment = Ext.Net.Alignment.Left, Header = "Valor", Width = 100 });
      // The value is cast to bool. True draws the green-check image, and false renders empty.
      args.GridPanel.SearchConfig.AddColumn(() => entityInstance.IsConfirmado, new ColumnMetaData { Sortable = false, Header = "Confirmado?", Fixed = true, Width = 100, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (bool)x) });

      // The same instance captured by the column expressions is registered as the search entity,
      // and its runtime type is registered as the grid's entity type.
      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.EntityType = entityInstance.GetType();
    }

    /// <summary>
    /// Buttons reads through this cast. The page must therefore run under a WMGenericBase master,
    /// or the access throws InvalidCastException.
    /// </summary>
    public WMGenericBase Master => (WMGenericBase)base.Master;
  }
}

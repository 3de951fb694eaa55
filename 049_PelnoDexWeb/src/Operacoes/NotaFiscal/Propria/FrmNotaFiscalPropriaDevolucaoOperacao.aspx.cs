/*
 * Runs the return (devolução) screen for an own-issued invoice. The header fields show the
 * invoice's recipient, model, CFOP, series, number and key. One grid lists the invoice items not
 * yet returned and the other lists the items already placed in this return. Selecting a row in
 * either grid opens windowDevolucao, and btnConfirmarItem_Click then saves the quantity, adding it
 * to or replacing the stored one according to hiddenOperacao; every save path recomputes the
 * return's total quantity and value and reloads both grids. NotaFiscalPropriaDevolucao lives only
 * on the page instance, so each request rebuilds it on demand from the encrypted key in
 * hiddenNotaPrimaryKey through FillNotaFiscalPropriaDevolucao. btnConfirmar_Click finally hands
 * the return to NotaFiscalPropriaDevolucaoBusiness, which generates a new invoice that opens in
 * another tab.
 */
using System;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
  public class FrmNotaFiscalPropriaDevolucaoOperacao : WPGenerica
  {
    protected Ext.Net.Viewport Viewport1;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
    protected Ext.Net.Toolbar Toobar1;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
    protected Ext.Net.ColumnLayout ColumnLayout1;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
    protected Ext.Net.CompositeField CompositeField1;
    protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
    protected Ext.Net.CompositeField CompositeField2;
    protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;
    protected Ext.Net.CompositeField CompositeField3;
    protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;
    /// <summary>
    /// Holds the return's primary key in encrypted form. Every handler decrypts it to rebuild
    /// NotaFiscalPropriaDevolucao, so after the first request it is the page's only link to the
    /// record.
    /// </summary>
    protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaPrimaryKey;
    /// <summary>
    /// Holds the integer value of OperacaoTipoEnum.Incluir or OperacaoTipoEnum.Editar, set when
    /// windowDevolucao opens. btnConfirmarItem_Click reads it to decide between adding to the
    /// stored quantity and replacing it.
    /// </summary>
    protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenOperacao;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtChavePropria;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnDevolverTodos;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
    protected Ext.Net.TabPanel tabPanel;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
    protected PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
    protected Ext.Net.BorderLayout BorderLayout1;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
    protected Ext.Net.Toolbar toolBarPesquisa;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
    protected Ext.Net.Menu menuAcoes;
    protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuDevolucao;
    protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuDevolverTodos;
    protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutos;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlDevolucoes;
    protected PelnoDex.Web.UI.Entity.Controls.PHidden gridDevolucoesHiddenPreFilters;
    protected Ext.Net.BorderLayout BorderLayout2;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
    protected Ext.Net.Toolbar toolBarPesquisaDevolucoes;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnAcoesDevolucao;
    protected Ext.Net.Menu menuAcoesDevolucao;
    protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuEditarItem;
    protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuExcluirItem;
    protected PelnoDex.Web.UI.Entity.Controls.PMenuItem menuExcluirTodosItens;
    protected PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridDevolucoes;
    protected PelnoDex.Web.UI.Entity.Controls.PWindow windowDevolucao;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;
    protected Ext.Net.Toolbar Toolbar2;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarItem;
    protected PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarDevolucao;
    protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel11;
    protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeDevolucao;
    /// <summary>
    /// Key of the invoice item being returned. It is set when the window opens and cleared after
    /// each save; when it is empty, btnConfirmarItem_Click works with a blank
    /// NotaFiscalPropriaItemVO.
    /// </summary>
    protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFiscalPropriaItem;
    /// <summary>
    /// Key of an existing return item. An empty value makes btnConfirmarItem_Click create a new
    /// return item instead of loading one.
    /// </summary>
    protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFiscalPropriaDevolucaoItem;


    public FrmNotaFiscalPropriaDevolucaoOperacao() { }


    /// <summary>
    /// Tab id from the query string. btnConfirmar_Click prefixes it with "parent." to name the
    /// parent tab of the invoice it opens.
    /// </summary>
    protected string TabId { get; set; }
    /// <summary>
    /// Set from the encrypted OperacaoTipo query value. It is not kept between requests, so
    /// gridProdutos_PrepareGridFilters reads the query string again itself.
    /// </summary>
    public OperacaoTipoEnum OperacaoTipo { get; set; }

    /// <summary>
    /// Return header for the current request. LoadNotaFiscal fills it on the first load; on later
    /// requests it starts null and FillNotaFiscalPropriaDevolucao fetches it when a handler first
    /// needs it.
    /// </summary>
    protected NotaFiscalPropriaDevolucaoVO NotaFiscalPropriaDevolucao { get; set; }

    /// <summary>
    /// Gives typed access to the master page; the cast throws InvalidCastException if the master is
    /// of another type.
    /// </summary>
    public new WMGenericBase Master
    {
      get { return (WMGenericBase)base.Master; }
    }

    protected override void Page_Load(object sender, EventArgs e)
    {
      // Base setup runs first. The server-side handlers below are attached on every request,
      // postbacks included, because event subscriptions made in code live only on that request's
      // page instance.
      base.Page_Load(sender, e);

      // The key arrives already encrypted and is stored as is; it is decrypted only where it is
      // used.
      if (Request.QueryString["PrimaryKey"] != null)
        hiddenNotaPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];

      TabId = Request.QueryString["TabId"];

      // These VO instances only serve as expression targets that name the column each search field
      // binds to.
      NotaFiscalPropriaVO notaFiscalPropria = new NotaFiscalPropriaVO();
      txtPessoa.SetDataColumn(() => notaFiscalPropria.DestinatarioPessoa);
      txtPessoa.DefaultTextControl = txtPessoaDescricao;
      txtPessoa.ConsultaUrl          = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
      // Trigger clicks and special keys on the search fields are routed to the shared
      // UserControlsExtension lookup handlers.
      txtPessoa.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
      txtPessoa.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

      txtModelo.SetDataColumn(() => notaFiscalPropria.Modelo);
      txtModelo.DefaultTextControl = txtModeloDescricao;
      txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
      txtModelo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
      txtModelo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

      EfdCfopVO cfop = new EfdCfopVO();
      txtCfop.SetDataColumn(() => cfop);
      txtCfop.DefaultTextControl = txtCfopDescricao;
      txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
      txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
      txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
      // Restricts CFOP lookups to rows whose IsDevolucao is true.
      txtCfop.AddPreFilter(() => cfop.IsDevolucao, true, false);

      txtSerie.SetDataColumn(() => notaFiscalPropria.Serie);
      txtNumero.SetDataColumn(() => notaFiscalPropria.Numero);

      menuDevolucao.DirectEvents.Click.Event += menuDevolucao_Click;
      // Return-all and both delete actions go through a yes/no confirmation, and the answer
      // reaches the DirectMethod as its bool parameter. The single-item return opens its window
      // without a prompt.
      menuDevolverTodos.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", 
        "Deseja realmente excluir todas devoluções?", menuDevolverTodos_Click, null, Ext.Net.MessageBox.Icon.QUESTION);
      
      menuEditarItem.DirectEvents.Click.Event += menuEditarItem_Click;
      menuExcluirItem.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", 
        "Deseja realmente excluir a devolução?", menuExcluirItem_Click, null, Ext.Net.MessageBox.Icon.QUESTION);

      menuExcluirTodosItens.Listeners.Click.Handler = MessageUtils.ConfirmYesNoConfigure("Atenção", 
        "Deseja realmente excluir todas devoluções?", menuExcluirTodosItens_Click, null, Ext.Net.MessageBox.Icon.QUESTION);

      // When focus leaves the quantity field it moves on to btnConfirmarItem.
      txtQuantidadeDevolucao.NextComponentFocus   = btnConfirmarItem;

      // Each grid builds its columns in PrepareGrid and its filters in PrepareGridFilters, with
      // the hidden control carrying the pre-filters. Double-clicking a row acts like the matching
      // menu action.
      this.gridProdutos.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridProdutos_PrepareGrid);
      this.gridProdutos.PrepareGridFilters += new Action(this.gridProdutos_PrepareGridFilters);
      this.gridProdutos.HiddenPreFilters = this.gridProdutosHiddenPreFilters;
      this.gridProdutos.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(gridProdutos_RowDblClick);

      this.gridDevolucoes.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridDevolucoes_PrepareGrid);
      this.gridDevolucoes.PrepareGridFilters += new Action(this.gridDevolucoes_PrepareGridFilters);
      this.gridDevolucoes.HiddenPreFilters = this.gridDevolucoesHiddenPreFilters;
      this.gridDevolucoes.DirectEvents.RowDblClick.Event += new ComponentDirectEvent.DirectEventHandler(this.gridDevolucoes_RowDblClick);

      // Client-side listeners and the initial load run only on the first request; later requests
      // rely on the hidden fields instead.
      if (!IsPostBack)
      {
        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
        btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
        // Cancel in the window only hides it on the client and leaves the hidden keys as they
        // were.
        btnCancelarDevolucao.Listeners.Click.Handler = ExtHelper.Hide(this.windowDevolucao);

        // An empty key leaves the form blank and the grids unloaded, because both grids have
        // AutoLoad off and LoadNotaFiscal is what reloads them here.
        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
          LoadNotaFiscal(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        if (Request.QueryString["OperacaoTipo"] != null)
        {
          // OperacaoTipo arrives encrypted and is resolved by enum name; Detalhar turns the page
          // read-only.
          OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

          if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
            BlockEdit(true);
        }
      }
    }

    /// <summary>
    /// Toggles read-only mode. Passing true hides Confirmar and Cancelar, shows Voltar, and
    /// disables the CFOP and person fields and every item menu; passing false reverses each of
    /// these settings.
    /// </summary>
    private void BlockEdit(bool value)
    {
      btnConfirmar.Hidden = value;
      btnCancelar.Hidden = value;
      btnVoltar.Hidden = !value;
      txtCfop.Disabled = value;
      txtPessoa.Disabled = value;

      btnConfirmar.Disabled = value;
      btnCancelar.Disabled = value;

      menuDevolucao.Disabled = value;
      menuDevolverTodos.Disabled = value;
      menuEditarItem.Disabled = value;
      menuExcluirItem.Disabled = value;
      menuExcluirTodosItens.Disabled = value;
    }

    /// <summary>
    /// Loads the return header for display on the first request, and is the only method that fills
    /// the header fields.
    /// </summary>
    private void LoadNotaFiscal(string primaryKey)
    {
      NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao = new NotaFiscalPropriaDevolucaoVO();
      NotaFiscalPropriaDevolucao = new NotaFiscalPropriaDevolucaoVO();

      // Loads only the listed columns of the return, its invoice and the invoice's recipient. The
      // local instance only names the expressions; the filled entity replaces the property.
      NotaFiscalPropriaDevolucao = EntityUtils.FillEntity(NotaFiscalPropriaDevolucao, primaryKey, ExpressionList.New(
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Descricao,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.Chave,
        () => notaFiscalPropriaDevolucao.Cfop.Id,
        () => notaFiscalPropriaDevolucao.Cfop.Descricao,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.DestinatarioPessoa.Id,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.DestinatarioPessoa.NomeRazao,
        () => notaFiscalPropriaDevolucao.NotaFiscalPropria.DestinatarioPessoa.ApelidoFantasia));

      // Re-encrypting the loaded record's own key keeps hiddenNotaPrimaryKey consistent with what
      // was actually loaded.
      hiddenNotaPrimaryKey.StatelessValue = EncryptUtils.Encrypt(NotaFiscalPropriaDevolucao.PrimaryKey);

      // A CFOP already stored on the return takes precedence. Otherwise the company's default
      // return CFOP from the EFD preferences is proposed, and nothing is selected when no default
      // exists. The proposal is only shown here; it is stored when btnConfirmar_Click runs.
      if (NotaFiscalPropriaDevolucao.Cfop != null)
      {
        txtCfop.SearchEntity(NotaFiscalPropriaDevolucao.Cfop);
      }
      else
      {
        EfdCfopVO cfop = PreferenciaEmpresaEFDBusiness.GetCfopDevolucaoPadraoPropria(this.Page.GetEmpresaLogada());

        if (cfop != null)
        {
          EfdCfopVO cfopVO = new EfdCfopVO();
          // The default CFOP is refilled with only Id and Descricao before it is shown.
          txtCfop.SearchEntity(EntityUtils.FillEntity(cfop, ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao)));
        }
      }

      // The recipient shown here is the one btnConfirmar_Click later reads back, unless the user
      // picks another.
      txtPessoa.SearchEntity(NotaFiscalPropriaDevolucao.NotaFiscalPropria.DestinatarioPessoa);
      txtModelo.SearchEntity(NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo);
      txtSerie.SetTextValue(NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie);
      txtNumero.SetTextValue(NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero);
      txtChavePropria.SetTextValue(NotaFiscalPropriaDevolucao.NotaFiscalPropria.Chave);

      // Both grids have AutoLoad off, so these reloads make their first fetch, using the filters
      // built from the record just loaded.
      gridProdutos.Reload();
      gridDevolucoes.Reload();
    }

    /// <summary>
    /// Double-clicking a product row does the same as menuDevolucao; errors are shown as an
    /// application error box.
    /// </summary>
    private void gridProdutos_RowDblClick(object sender, DirectEventArgs e)
    {
      try
      {
        ShowDevolucaoItem();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }
    
    //
    // CONFIRMAR ITEM PRE-SELECIONADO PARA DEVOLUÇÃO
    //
    public void menuDevolucao_Click(object sender, DirectEventArgs e)
    {
      // Menu entry with the same effect as double-clicking a product row.
      try
      {
        ShowDevolucaoItem();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    /// <summary>
    /// Prepares windowDevolucao for the row selected in gridProdutos. The quantity box is prefilled
    /// with the quantity still not returned, and the hidden fields tell btnConfirmarItem_Click
    /// which invoice item, and which existing return item if any, it will save. Exceptions
    /// propagate to the calling event handler.
    /// </summary>
    public void ShowDevolucaoItem()
    {
      try
      {
        RowSelectionModel selectionModel = gridProdutos.RowSelecionModel;

        // Without a selection a message is shown and the window stays closed.
        if (selectionModel.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
          return;
        }

        // The header is needed for the criteria below; on postbacks it is rebuilt from the
        // encrypted key.
        if (NotaFiscalPropriaDevolucao == null)
          FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        #region Nota Fiscal Propria Item Nao Devolvido View
        NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvidoVw = new NotaFiscalPropriaItemNaoDevolvidoVW();
        // The selected record id is the key of the not-returned view row, from which only Id and
        // QuantidadeNaoDevolvida are read.
        NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvido = EntityUtils.GetEntityByCriteria(notaFiscalPropriaItemNaoDevolvidoVw
          , ExpressionList.New(() => notaFiscalPropriaItemNaoDevolvidoVw.Id, () => notaFiscalPropriaItemNaoDevolvidoVw.QuantidadeNaoDevolvida)
          , DetachedCriteria.NewFromKeys(notaFiscalPropriaItemNaoDevolvidoVw, selectionModel.SelectedRecordID));
        #endregion

        #region Nota Fiscal Propria Devolução Item
        NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItemVo = new NotaFiscalPropriaDevolucaoItemVO();
        // Looks for an item of this return that already covers the same invoice item. The match
        // uses the invoice's company, model, series and number plus the return's operation, so
        // returning a product a second time extends the same row instead of adding another.
        NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = EntityUtils.GetEntityByCriteria(notaFiscalPropriaDevolucaoItemVo, 
          ExpressionList.New(() => notaFiscalPropriaDevolucaoItemVo.Id,
                             () => notaFiscalPropriaDevolucaoItemVo.Quantidade,
                             () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.Id,
                             () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItemPrimaryKey),
          DetachedCriteria.New(
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.Id == notaFiscalPropriaItemNaoDevolvido.Id,
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
                              () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.Operacao.Id == this.NotaFiscalPropriaDevolucao.Operacao.Id));
        #endregion

        // The quantity offered by default is the whole remaining quantity.
        txtQuantidadeDevolucao.SetTextValue(notaFiscalPropriaItemNaoDevolvido.QuantidadeNaoDevolvida);

        // With an existing return item its key is kept, so the save updates that item. Otherwise
        // the return-item key is cleared and the invoice item key comes from the view row, which
        // btnConfirmarItem_Click uses to load a NotaFiscalPropriaItemVO.
        if (notaFiscalPropriaDevolucaoItem != null)
        {
          hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = notaFiscalPropriaDevolucaoItem.PrimaryKey;
          hiddenNotaFiscalPropriaItem.StatelessValue          = notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItemPrimaryKey;
        }
        else
        {
          hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = "";
          hiddenNotaFiscalPropriaItem.StatelessValue =  notaFiscalPropriaItemNaoDevolvido.PrimaryKey;
        }

        // Include mode is set even when the item already exists, so the entered amount is added to
        // the stored quantity. For example, with 3 already returned and 2 entered, the item ends
        // at 5.
        hiddenOperacao.StatelessValue = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Incluir);
        this.windowDevolucao.Show();
      }
      catch
      {
        throw;
      }
    }

    //
    // EDITAR DEVOLUÇÕES
    //
    private void gridDevolucoes_RowDblClick(object sender, DirectEventArgs e)
    {
      // Double-clicking a return row opens it for editing, like menuEditarItem.
      try
      {
        EditarDevolucaoItem();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    public void menuEditarItem_Click(object sender, DirectEventArgs e)
    {
      try
      {
        EditarDevolucaoItem();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    /// <summary>
    /// Opens windowDevolucao in edit mode for the row selected in gridDevolucoes. The quantity box
    /// shows the stored quantity, which btnConfirmarItem_Click will replace rather than add to.
    /// </summary>
    public void EditarDevolucaoItem()
    {
      try
      {
        RowSelectionModel selectionModel = gridDevolucoes.RowSelecionModel;

        if (selectionModel.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
          return;
        }

        NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();

        // Loads only Id, Quantidade and the invoice item key. That key goes into
        // hiddenNotaFiscalPropriaItem so the limit check uses the same invoice item.
        notaFiscalPropriaDevolucaoItem = EntityUtils.FillEntity(notaFiscalPropriaDevolucaoItem, selectionModel.SelectedRecordID, ExpressionList.New(
          () => notaFiscalPropriaDevolucaoItem.Id,
          () => notaFiscalPropriaDevolucaoItem.Quantidade,
          () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItemPrimaryKey));

        hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = notaFiscalPropriaDevolucaoItem.PrimaryKey;
        hiddenNotaFiscalPropriaItem.StatelessValue          = notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItemPrimaryKey;

        // Quantidade is converted to decimal before it is shown.
        txtQuantidadeDevolucao.SetTextValue(ConvertibleUtils.ToDecimal(notaFiscalPropriaDevolucaoItem.Quantidade));

        hiddenOperacao.StatelessValue = ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar);
        this.windowDevolucao.Show();
      }
      catch
      {
        throw;
      }
    }

    //
    // DEVOLVER TODOS
    //
    [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria")]
    public void menuDevolverTodos_Click(bool value)
    {
      // Runs after the yes/no confirmation, and a false answer does nothing. Each item of the
      // invoice that still has a quantity left is returned in full within one transaction, and the
      // totals are then rebuilt by CorrigeTotais.
      if (value)
      {
        // A single entity manager and transaction wrap the lookup and every save, so a failure on
        // any item rolls back all of them.
        using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
        {
          try
          {
            entityManager.BeginTransaction();

            if (NotaFiscalPropriaDevolucao == null)
              FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

            #region Nota Fiscal Propria Item Nao Devolvido View
            NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvidoVW = new NotaFiscalPropriaItemNaoDevolvidoVW();
            // Reads, through this manager, every not-returned view row of the same invoice,
            // matched by number, model, series and company.
            IList<NotaFiscalPropriaItemNaoDevolvidoVW> notaFiscalPropriaItemNaoDevolvidoList = entityManager.GetAllList(notaFiscalPropriaItemNaoDevolvidoVW,
              ExpressionList.New(() => notaFiscalPropriaItemNaoDevolvidoVW.Id,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.Quantidade,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.QuantidadeNaoDevolvida,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.ValorUnitarioLiquido,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Numero,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Modelo.Id,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Serie,
                                 () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Empresa.Id), 
                                 
              DetachedCriteria.New(() => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Numero == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,
                                   () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Modelo.Id == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,
                                   () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Serie == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,
                                   () => notaFiscalPropriaItemNaoDevolvidoVW.NotaFiscalPropria.Empresa.Id == this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id));
            #endregion

            // When nothing is left to return, a message is shown and the totals are not touched.
            if (notaFiscalPropriaItemNaoDevolvidoList.Count == 0)
            {
              ControlUtils.ShowMessageBox("Todos os produto já foram devolvidos.");
              return;
            }

            foreach (NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvido in notaFiscalPropriaItemNaoDevolvidoList)
            {
              #region Nota Fiscal Propria Devolução Item
              NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItemVo = new NotaFiscalPropriaDevolucaoItemVO();
              // Uses the same per-item match as ShowDevolucaoItem, but by the invoice item's own
              // invoice keys and by this return's operation id and operation company.
              NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = EntityUtils.GetEntityByCriteria(entityManager, notaFiscalPropriaDevolucaoItemVo,
                ExpressionList.New(() => notaFiscalPropriaDevolucaoItemVo.Id,
                                   () => notaFiscalPropriaDevolucaoItemVo.Quantidade),
                DetachedCriteria.New(
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.NotaFiscalPropria.Numero == notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Numero,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Modelo.Id,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.NotaFiscalPropria.Serie == notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Serie,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Empresa.Id,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaItem.Id == notaFiscalPropriaItemNaoDevolvido.Id,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.Operacao.Id == this.NotaFiscalPropriaDevolucao.Operacao.Id,
                                    () => notaFiscalPropriaDevolucaoItemVo.NotaFiscalPropriaDevolucao.Operacao.Empresa.Id == this.NotaFiscalPropriaDevolucao.Operacao.Empresa.Id));
              #endregion

              // An existing item grows by the remaining quantity, and its total is recomputed from
              // the new quantity. For example, 3 already returned, 2 remaining and a unit value of
              // 10 give a quantity of 5 and a total of 50. Only the four changed columns are
              // saved.
              if (notaFiscalPropriaDevolucaoItem != null)
              {
                notaFiscalPropriaDevolucaoItem.MakeLoaded();

                notaFiscalPropriaDevolucaoItem.Quantidade               = notaFiscalPropriaDevolucaoItem.Quantidade + notaFiscalPropriaItemNaoDevolvido.QuantidadeNaoDevolvida;
                notaFiscalPropriaDevolucaoItem.DataUltimaAlteracao      = DateTime.Now;
                notaFiscalPropriaDevolucaoItem.UsuarioUltimaAlteracao   = this.Page.GetUsuarioLogado();
                notaFiscalPropriaDevolucaoItem.ValorTotalLiquido        = notaFiscalPropriaItemNaoDevolvido.ValorUnitarioLiquido * notaFiscalPropriaDevolucaoItem.Quantidade;

                entityManager.Save(notaFiscalPropriaDevolucaoItem, () => notaFiscalPropriaDevolucaoItem.Quantidade, () => notaFiscalPropriaDevolucaoItem.DataUltimaAlteracao,
                                                                   () => notaFiscalPropriaDevolucaoItem.UsuarioUltimaAlteracao, () => notaFiscalPropriaDevolucaoItem.ValorTotalLiquido);
              }
              else
              {
                // A new item takes the whole remaining quantity, is linked to the return and the
                // invoice item, and carries the invoice item's net unit value.
                notaFiscalPropriaDevolucaoItem                            = new NotaFiscalPropriaDevolucaoItemVO();
                notaFiscalPropriaDevolucaoItem.Quantidade                 = notaFiscalPropriaItemNaoDevolvido.QuantidadeNaoDevolvida;
                notaFiscalPropriaDevolucaoItem.UsuarioUltimaAlteracao     = this.Page.GetUsuarioLogado();
                notaFiscalPropriaDevolucaoItem.DataUltimaAlteracao        = DateTime.Now;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao = this.NotaFiscalPropriaDevolucao;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem              = notaFiscalPropriaItemNaoDevolvido;
                notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItemPrimaryKey    = notaFiscalPropriaItemNaoDevolvido.PrimaryKey;
                notaFiscalPropriaDevolucaoItem.ValorUnitarioLiquido               = notaFiscalPropriaItemNaoDevolvido.ValorUnitarioLiquido;
                notaFiscalPropriaDevolucaoItem.ValorTotalLiquido                  = notaFiscalPropriaItemNaoDevolvido.ValorUnitarioLiquido * notaFiscalPropriaDevolucaoItem.Quantidade;

                entityManager.Save(notaFiscalPropriaDevolucaoItem);
              }
            }

            // Totals are recomputed only after the commit, in a separate transaction inside
            // CorrigeTotais.
            entityManager.CommitTransaction();
            CorrigeTotais();
          }
          catch (Exception ex)
          {
            // Any failure undoes every item change and is shown as a notification; the totals are
            // left as they were.
            entityManager.RollbackTransaction();
            ControlUtils.ShowNotificationError(ex.Message);
          }
        }
      }
    }

    //
    // EVENTOS DE CONFIRMAR E DEVOLVER ITEM NA JANELA!
    //
    public void btnConfirmar_Click(object sender, DirectEventArgs e)
    {
      // Finishes the return by storing the chosen CFOP on it. Unless the return is already
      // Confirmado, it then generates the return invoice from the return and the recipient, opens
      // that invoice in a new tab in edit mode and closes this tab. Errors, including a missing
      // CFOP, are shown as an application error.
      try
      {
        #region Nota Fiscal Propria Devolucao
        EfdCfopVO cfopVO = new EfdCfopVO();
        EfdCfopVO cfop = txtCfop.GetEntity<EfdCfopVO>(ExpressionList.New(() => cfopVO.Id, () => cfopVO.Descricao));

        // A missing CFOP stops the method here, before anything is saved.
        if (cfop == null)
          throw new Exception("É necessário selecionar um Cfop.");

        if (this.NotaFiscalPropriaDevolucao == null)
          FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        // Only the Cfop column is written. The nested invoice is then passed through FillEntity
        // with a null string argument before the business call uses it.
        this.NotaFiscalPropriaDevolucao.MakeLoaded();
        this.NotaFiscalPropriaDevolucao.Cfop = cfop;
        EntityUtils.SaveSingleOperation(this.NotaFiscalPropriaDevolucao, () => this.NotaFiscalPropriaDevolucao.Cfop);
        this.NotaFiscalPropriaDevolucao.NotaFiscalPropria = EntityUtils.FillEntity<NotaFiscalPropriaVO>(this.NotaFiscalPropriaDevolucao.NotaFiscalPropria, (string)null);
        #endregion

        // The CFOP is saved before this check, so it is written even when the return is already
        // confirmed.
        if (this.NotaFiscalPropriaDevolucao.Estado != DevolucaoEstadoEnum.Confirmado)
        {
          #region Pessoa
          PessoaVO destinatarioPessoaVO = new PessoaVO();
          // The recipient is read from the search field with the identification columns listed
          // here, not from the original invoice.
          PessoaVO destinatarioPessoa = txtPessoa.GetEntity<PessoaVO>(ExpressionList.New(() => destinatarioPessoaVO.Id
            , () => destinatarioPessoaVO.NomeRazao
            , () => destinatarioPessoaVO.ApelidoFantasia
            , () => destinatarioPessoaVO.CpfCnpj
            , () => destinatarioPessoaVO.RgIe
            , () => destinatarioPessoaVO.IeProdutor
            , () => destinatarioPessoaVO.TipoPessoa));
          #endregion

          // The business layer builds the new invoice from the logged-in user, this recipient and
          // the return; the new invoice's key is what the new tab opens.
          NotaFiscalPropriaVO notaFiscal = NotaFiscalPropriaDevolucaoBusiness.GerarNotaFiscalPropriaDevolucao(this.Page.GetUsuarioLogado(), destinatarioPessoa, this.NotaFiscalPropriaDevolucao);

          #region Abrir aba
          // The target URL comes from the page repository. The key and OperacaoTipo travel
          // encrypted, and TabId carries this page's parent tab reference on to the new tab.
          var page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
          string tabMaster = "parent." + TabId;
          ControlUtils.ShowTabCadOperacao(tabMaster, null, "Nota Fiscal Própria", this.Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}",
            page.Url, EncryptUtils.Encrypt(notaFiscal.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), tabMaster), true);
          #endregion

          // This tab is destroyed only after the new tab has been requested.
          ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
        }
        else
          ControlUtils.ShowMessageBox("Devolução já concluída.");
      }
      catch (Exception ex)
      {
        ControlUtils.ShowApplicationError(ex.Message);
      }
    }

    /// <summary>
    /// Rebuilds NotaFiscalPropriaDevolucao from a decrypted key, loading only the columns the
    /// filters and criteria use: the invoice's company, model, series and number, and the return's
    /// operation id and operation company. Cfop and the totals are not loaded, so callers that save
    /// set those fields themselves and name them in the save.
    /// </summary>
    private void FillNotaFiscalPropriaDevolucao(string primaryKey)
    {
      #region Nota Fiscal Propria Devolucao
      NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucaoVO = new NotaFiscalPropriaDevolucaoVO();
      this.NotaFiscalPropriaDevolucao = EntityUtils.GetEntityByCriteria(notaFiscalPropriaDevolucaoVO, 
        ExpressionList.New(() => notaFiscalPropriaDevolucaoVO.NotaFiscalPropria.Empresa.Id,
                           () => notaFiscalPropriaDevolucaoVO.NotaFiscalPropria.Modelo.Id,
                           () => notaFiscalPropriaDevolucaoVO.NotaFiscalPropria.Serie,
                           () => notaFiscalPropriaDevolucaoVO.NotaFiscalPropria.Numero,
                           () => notaFiscalPropriaDevolucaoVO.Operacao.Id,
                           () => notaFiscalPropriaDevolucaoVO.Operacao.Empresa.Id),
        DetachedCriteria.NewFromKeys(notaFiscalPropriaDevolucaoVO, primaryKey));
      #endregion
    }

    /// <summary>
    /// Saves the quantity entered in windowDevolucao. The invoice item and any existing return item
    /// come from the hidden keys set when the window opened. The quantity is checked against
    /// NotaFiscalPropriaDevolucaoBusiness.ItensRestantes and then added in include mode or replaces
    /// the stored one in edit mode. Errors appear as notifications and leave the window open.
    /// </summary>
    public void btnConfirmarItem_Click(object sender, DirectEventArgs e)
    {
      try
      {
        if (this.NotaFiscalPropriaDevolucao == null)
          FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        #region Nota Fiscal Propria Devolucao
        NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao = this.NotaFiscalPropriaDevolucao;
        #endregion

        #region Nota Fiscal Propria Item
        NotaFiscalPropriaItemVO notaFiscalPropriaItemVO = new NotaFiscalPropriaItemVO();
        NotaFiscalPropriaItemVO notaFiscalPropriaItem = new NotaFiscalPropriaItemVO();

        // Without an invoice item key, the blank VO created above is used unchanged.
        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFiscalPropriaItem.StatelessValue)))
        {
          notaFiscalPropriaItem = EntityUtils.GetEntityByCriteria(
            notaFiscalPropriaItemVO,
            ExpressionList.New(() => notaFiscalPropriaItemVO.Id,
                               () => notaFiscalPropriaItemVO.ProdutoEmbalagem.Id,
                               () => notaFiscalPropriaItemVO.ValorUnitarioLiquido,
                               () => notaFiscalPropriaItemVO.ValorUnitarioBruto,
                               () => notaFiscalPropriaItemVO.Quantidade,
                               () => notaFiscalPropriaItemVO.OutrasDespesas),
            DetachedCriteria.NewFromKeys(notaFiscalPropriaItemVO,
                                         FormaterUtils.FormatString(hiddenNotaFiscalPropriaItem.StatelessValue)));
        }
        #endregion


        // A zero quantity is rejected before the return item is looked up.
        if (txtQuantidadeDevolucao.GetDecimalValue(null) == 0)
        {
          throw new Exception("A quantidade não pode ser 0");
        }

        #region Nota Fiscal Propria Devolução Item
        NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();

        // Without a return item key a new VO is saved, which creates a new return item.
        if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue)))
        {
          NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItemVO = new NotaFiscalPropriaDevolucaoItemVO();
          notaFiscalPropriaDevolucaoItem = EntityUtils.GetEntityByCriteria(notaFiscalPropriaDevolucaoItemVO,
            ExpressionList.New(() => notaFiscalPropriaDevolucaoItem.Id, () => notaFiscalPropriaDevolucaoItem.Quantidade),
            DetachedCriteria.NewFromKeys(notaFiscalPropriaDevolucaoItemVO, FormaterUtils.FormatString(hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue))); 

          notaFiscalPropriaDevolucaoItem.MakeLoaded();
        }
        #endregion

        // The remaining quantity for this invoice item and return, as the business layer computes
        // it; both limit checks below compare against it.
        var itensRestantes = NotaFiscalPropriaDevolucaoBusiness.ItensRestantes(notaFiscalPropriaItem, NotaFiscalPropriaDevolucao);

        // In edit mode the stored quantity is added back to the limit, because the new value
        // replaces it. For example, remaining 4 and stored 6 allow up to 10, and 11 is refused
        // with that limit shown in the message.
        if (FormaterUtils.FormatString(hiddenOperacao.StatelessValue).ToInteger() == ConvertibleUtils.ToInteger(OperacaoTipoEnum.Editar))
        {
          if ((itensRestantes + notaFiscalPropriaDevolucaoItem.Quantidade) < txtQuantidadeDevolucao.GetDecimalValue(null))
          {
            // Focus returns to the quantity field before the exception so the value can be
            // corrected.
            txtQuantidadeDevolucao.Focus();
            throw new Exception("A quantidade para devolução excede a quantidade da nota.\n (Quantidade Nota: " + FormaterUtils.FormatDoubleOrLong((itensRestantes + notaFiscalPropriaDevolucaoItem.Quantidade), 4) + ")");
          }

          notaFiscalPropriaDevolucaoItem.Quantidade = txtQuantidadeDevolucao.GetDecimalValue(null);
        }
        else
        {
          // In include mode the entered amount is added to the stored one, so it must fit within
          // the remaining quantity on its own. For example, with 4 remaining, 4 is accepted and
          // 4.5 is refused.
          if (itensRestantes < txtQuantidadeDevolucao.GetDecimalValue(null))
          {
            txtQuantidadeDevolucao.Focus();
            throw new Exception("A quantidade para devolução excede a quantidade restante.\n (Quantidade restante: " + FormaterUtils.FormatDoubleOrLong(itensRestantes, 4) + ")");
          }
          
          notaFiscalPropriaDevolucaoItem.Quantidade += txtQuantidadeDevolucao.GetDecimalValue(null);
        }

        // Audit fields, links and values are rewritten every time. The total is the invoice item's
        // net unit value times the final quantity, for example 2.5 × 4 = 10.
        notaFiscalPropriaDevolucaoItem.UsuarioUltimaAlteracao = this.Page.GetUsuarioLogado();
        notaFiscalPropriaDevolucaoItem.DataUltimaAlteracao    = DateTime.Now;
        notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao   = notaFiscalPropriaDevolucao;
        notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItem        = notaFiscalPropriaItem;
        notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaItemPrimaryKey = notaFiscalPropriaItem.PrimaryKey;
        notaFiscalPropriaDevolucaoItem.ValorUnitarioLiquido         = notaFiscalPropriaItem.ValorUnitarioLiquido;
        notaFiscalPropriaDevolucaoItem.ValorTotalLiquido            = notaFiscalPropriaItem.ValorUnitarioLiquido * notaFiscalPropriaDevolucaoItem.Quantidade;

        // Saving also refreshes the header totals and both grids and clears the hidden keys.
        SaveNotaFiscalPropriaDevolucao(notaFiscalPropriaDevolucaoItem);

        #region Clear RowSelectionModel
        // Selections in both grids are cleared, so the next action needs a fresh row choice.
        RowSelectionModel selectionModel = gridProdutos.RowSelecionModel;
        selectionModel.ClearSelections();
        selectionModel = gridDevolucoes.RowSelecionModel;
        selectionModel.ClearSelections();
        #endregion

        // Hide runs only on success; an exception above skips it.
        windowDevolucao.Hide();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowNotificationError(ex.Message);
      }
    }

    /// <summary>
    /// Saves a return item and the return's recomputed totals in one transaction, then refreshes
    /// both grids and clears the hidden keys. NotaFiscalPropriaDevolucao must already be set, which
    /// btnConfirmarItem_Click ensures. Failures roll back and are rethrown to the caller.
    /// </summary>
    private void SaveNotaFiscalPropriaDevolucao(NotaFiscalPropriaDevolucaoItemVO devolucaoItem)
    {
      using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
      {
        try
        {
          entityManager.BeginTransaction();

          entityManager.Save(devolucaoItem);
          // The flush sends the item write before the totals are recomputed by the business layer.
          entityManager.FlushTransaction();

          this.NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida  = NotaFiscalPropriaDevolucaoBusiness.GetQuantidadeTotalDevolucao(this.NotaFiscalPropriaDevolucao);
          this.NotaFiscalPropriaDevolucao.ValorTotalDevolvido       = NotaFiscalPropriaDevolucaoBusiness.GetValorTotalDevolucao(this.NotaFiscalPropriaDevolucao);

          NotaFiscalPropriaDevolucao.MakeLoaded();
          // Only the two total columns of the header are written.
          entityManager.Save(NotaFiscalPropriaDevolucao, () => this.NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida, () => this.NotaFiscalPropriaDevolucao.ValorTotalDevolvido);
          entityManager.CommitTransaction();
          // The grids reload and the hidden keys are cleared only after the commit.
          gridDevolucoes.Reload();
          gridProdutos.Reload();
          this.hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = "";
          this.hiddenNotaFiscalPropriaItem.StatelessValue = "";
        }
        catch
        {
          entityManager.RollbackTransaction();
          throw;
        }
      }
    }

    /// <summary>
    /// Recomputes QuantidadeTotalDevolvida and ValorTotalDevolvido through the business layer and
    /// saves only those two columns in a transaction. A failure is shown as a notification rather
    /// than thrown, and in every case both grids are reloaded and the hidden keys cleared. It is
    /// called after the bulk return and after a single delete.
    /// </summary>
    private void CorrigeTotais()
    {
      using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
      {
        try
        {
          if (this.NotaFiscalPropriaDevolucao == null)
            FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

          this.NotaFiscalPropriaDevolucao.MakeLoaded();
          this.NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida  = NotaFiscalPropriaDevolucaoBusiness.GetQuantidadeTotalDevolucao(this.NotaFiscalPropriaDevolucao);
          this.NotaFiscalPropriaDevolucao.ValorTotalDevolvido       = NotaFiscalPropriaDevolucaoBusiness.GetValorTotalDevolucao(this.NotaFiscalPropriaDevolucao);

          // The totals are computed before the transaction begins, so only the save runs inside
          // it.
          entityManager.BeginTransaction();
          entityManager.Save(this.NotaFiscalPropriaDevolucao, () => this.NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida, () => this.NotaFiscalPropriaDevolucao.ValorTotalDevolvido);
          entityManager.CommitTransaction();
        }
        catch (Exception ex)
        {
          entityManager.RollbackTransaction();
          ControlUtils.ShowNotificationError("Erro ao gerar Quantidade e Valor Total do Estorno. Erro: " + ex.Message);
        }

        // Reached after success and after failure alike.
        gridDevolucoes.Reload();
        gridProdutos.Reload();
        this.hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = "";
        this.hiddenNotaFiscalPropriaItem.StatelessValue = "";
      }
    }

    //
    // EXCLUSÃO DE DEVOLUÇÕES
    //
    [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria")]
    public void menuExcluirItem_Click(bool value)
    {
      // After a yes answer, deletes the row selected in gridDevolucoes, then calls CorrigeTotais,
      // which recomputes the totals and reloads both grids. A false answer or a missing selection
      // stops before anything is deleted.
      try
      {
        if (!value)
          return;

        RowSelectionModel selectionModel = gridDevolucoes.RowSelecionModel;

        if (selectionModel.SelectedIndex < 0)
        {
          ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
          return;
        }

        NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();

        // Only Id is loaded, since the delete just needs to identify the row.
        notaFiscalPropriaDevolucaoItem = EntityUtils.FillEntity(notaFiscalPropriaDevolucaoItem, selectionModel.SelectedRecordID, ExpressionList.New(
          () => notaFiscalPropriaDevolucaoItem.Id));

        EntityUtils.DeleteSingleOperation(notaFiscalPropriaDevolucaoItem);
        CorrigeTotais();
        selectionModel.ClearSelections();
      }
      catch (Exception ex)
      {
        ControlUtils.ShowNotificationError(ex.Message);
      }
    }

    /// <summary>
    /// After a yes answer, removes every return item of this return's operation and resets both
    /// totals to zero, all in one transaction. The inner catch rolls back and rethrows, and the
    /// outer catch shows the error as a notification.
    /// </summary>
    [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria")]
    public void menuExcluirTodosItens_Click(bool value)
    {
      try
      {
        if (!value)
          return;

        using (IEntityManager entityManager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
        {
          try
          {
            entityManager.BeginTransaction();

            if (NotaFiscalPropriaDevolucao == null)
              FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

            NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();
            // Items are matched by the return's operation id and that operation's company.
            entityManager.Delete(notaFiscalPropriaDevolucaoItem, 
              DetachedCriteria.New(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.Operacao.Id == this.NotaFiscalPropriaDevolucao.Operacao.Id,
                                   () => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.Operacao.Empresa.Id == this.NotaFiscalPropriaDevolucao.Operacao.Empresa.Id));
            // The totals are set to zero directly instead of recomputed, since the delete above
            // leaves no items for the operation.
            NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida = 0;
            NotaFiscalPropriaDevolucao.ValorTotalDevolvido = 0;
            NotaFiscalPropriaDevolucao.MakeLoaded();
            entityManager.Save(NotaFiscalPropriaDevolucao, () => this.NotaFiscalPropriaDevolucao.QuantidadeTotalDevolvida, () => this.NotaFiscalPropriaDevolucao.ValorTotalDevolvido);
            entityManager.CommitTransaction();
          }
          catch
          {
            entityManager.RollbackTransaction();
            throw;
          }
        }

        // Reloading and clearing happen only after a successful commit; a rethrown error skips
        // them.
        gridProdutos.Reload();
        gridDevolucoes.Reload();
        this.hiddenNotaFiscalPropriaDevolucaoItem.StatelessValue = "";
        this.hiddenNotaFiscalPropriaItem.StatelessValue = "";
      }
      catch (Exception ex)
      {
        ControlUtils.ShowNotificationError(ex.Message);
      }
    }

    //
    // GRIDS
    //
    private void gridProdutos_PrepareGridFilters()
    {
      // Limits the not-returned grid to the invoice of this return. OperacaoTipo is read again
      // from the query string because the property is not kept between requests.
      NotaFiscalPropriaItemNaoDevolvidoVW notaFiscalPropriaItemNaoDevolvido = new NotaFiscalPropriaItemNaoDevolvidoVW();

      if (Request.QueryString["OperacaoTipo"] != null)
      {
        OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

        // In Detalhar mode the grid is pinned to Id -1 instead of the invoice filters.
        if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
        {
          this.gridProdutos.AddPreFilter(() => notaFiscalPropriaItemNaoDevolvido.Id, -1, true);
          return;
        }
      }

      // Without a key, no filter is added.
      if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
      {
        if (this.NotaFiscalPropriaDevolucao == null)
          FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        // Company, model, series and number together identify the original invoice; the bulk
        // return and gridDevolucoes use the same four keys.
        this.gridProdutos.AddPreFilter(() => notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Empresa.Id, this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id, true);
        this.gridProdutos.AddPreFilter(() => notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Modelo.Id, this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id, true);
        this.gridProdutos.AddPreFilter(() => notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Serie, this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie, true);
        this.gridProdutos.AddPreFilter(() => notaFiscalPropriaItemNaoDevolvido.NotaFiscalPropria.Numero, this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero, true);
      }
    }

    /// <summary>
    /// Configures the not-returned grid with no automatic load, no paging and no footer, ordered by
    /// Id. The remaining quantity is shown alongside the invoice quantity and values.
    /// </summary>
    private void gridProdutos_PrepareGrid(ConsultaEventArgs args)
    {
      NotaFiscalPropriaItemNaoDevolvidoVW entityInstance = new NotaFiscalPropriaItemNaoDevolvidoVW();

      args.GridPanel.SearchConfig.Title = "";
      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.EntityType = entityInstance.GetType();
      args.GridPanel.StorePrimary.AutoLoad = false;
      args.GridPanel.HasPagination = false;
      args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
      args.GridPanel.FooterToolBar.Visible = false;

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 15, Renderer = new IntegerRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.CodigoProduto, new ColumnMetaData() { Sortable = true, Header = "Cod. Forn.", Width = 15, Renderer = new IntegerRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Width = 15, Renderer = new TextRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Width = 15, Renderer = new IntegerRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 35, Renderer = new TextRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeNaoDevolvida, new ColumnMetaData() { Sortable = true, Header = "Qtde Restante", Width = 15, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioBruto, new ColumnMetaData() { Header = "Vlr Unitário", Width = 20, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Left });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData() { Header = "Qtde Nota", Width = 20, Renderer = new DecimalFlexRenderer(), Alignment = Ext.Net.Alignment.Left });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData() { Header = "Vlr Total Liquido", Width = 20, Renderer = new DoubleRenderer(), Alignment = Ext.Net.Alignment.Left });
    }

    /// <summary>
    /// Limits the return grid to items of this return, using the four invoice keys plus the
    /// return's operation id.
    /// </summary>
    private void gridDevolucoes_PrepareGridFilters()
    {
      NotaFiscalPropriaDevolucaoItemVO notaFiscalPropriaDevolucaoItem = new NotaFiscalPropriaDevolucaoItemVO();

      if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
      {
        if (this.NotaFiscalPropriaDevolucao == null)
          FillNotaFiscalPropriaDevolucao(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));

        this.gridDevolucoes.AddPreFilter(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id,           this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Empresa.Id, true);
        this.gridDevolucoes.AddPreFilter(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id,            this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Modelo.Id, true);
        this.gridDevolucoes.AddPreFilter(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie,                this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Serie, true);
        this.gridDevolucoes.AddPreFilter(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero,               this.NotaFiscalPropriaDevolucao.NotaFiscalPropria.Numero, true);
        this.gridDevolucoes.AddPreFilter(() => notaFiscalPropriaDevolucaoItem.NotaFiscalPropriaDevolucao.Operacao.Id,                            this.NotaFiscalPropriaDevolucao.Operacao.Id, true);
      }
    }

    /// <summary>
    /// Configures the return-item grid the same way as gridProdutos, with columns reached through
    /// the linked invoice item and its packaging; no sort order is set.
    /// </summary>
    private void gridDevolucoes_PrepareGrid(ConsultaEventArgs args)
    {
      NotaFiscalPropriaDevolucaoItemVO entityInstance = new NotaFiscalPropriaDevolucaoItemVO();

      args.GridPanel.SearchConfig.Title = "";
      args.GridPanel.SearchConfig.EntityInstance = entityInstance;
      args.GridPanel.EntityType = entityInstance.GetType();
      args.GridPanel.StorePrimary.AutoLoad = false;
      args.GridPanel.HasPagination = false;
      args.GridPanel.FooterToolBar.Visible = false;

      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropriaItem.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Width = 10, Renderer = new IntegerRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropriaItem.ProdutoEmbalagem.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Width = 10, Renderer = new IntegerRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropriaItem.ProdutoEmbalagem.Produto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 30, Renderer = new TextRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitarioLiquido, new ColumnMetaData() { Sortable = true, Header = "Valor Unitário Liq.", Width = 30, Renderer = new DoubleRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade, new ColumnMetaData() { Sortable = true, Header = "Quantidade Devolução", Width = 30, Renderer = new DecimalFlexRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalLiquido, new ColumnMetaData() { Sortable = true, Header = "Valor Total Liq.", Width = 30, Renderer = new DoubleRenderer() });
      ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropriaItem.ProdutoEmbalagem.ProdutoUnidade.Sigla, new ColumnMetaData() { Sortable = true, Header = "UN", Width = 5, Renderer = new IntegerRenderer() });
    }
  }
}

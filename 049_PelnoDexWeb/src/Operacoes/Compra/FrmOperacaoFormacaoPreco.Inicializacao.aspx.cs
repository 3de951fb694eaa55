/*
 * Prepares the price-formation screen for a non-fiscal purchase. On every request it attaches
 * handlers to the supplier and packaging lookups, the buttons, the context menu and the two grids.
 * On the first load only, it decrypts the purchase key, loads the purchase or disables the panels,
 * and shows or hides controls from company and user preferences. The release control is created in
 * OnInit so that it already exists when Page_Load assigns its hidden fields. An accepted release
 * leads to AtualizarPrecosCompra. Handlers are attached again on each request because ASP.NET does
 * not keep event subscriptions between requests.
 */
using System;
using Ext.Net;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using CompositeField = Ext.Net.CompositeField;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmOperacaoFormacaoPreco : WPGenerica
    {
        #region [ propriedades privadas ]

        /// <summary>
        /// In this file it is assigned only on the first load, from the query string. An
        /// auto-property is not persisted, so on later postbacks it keeps its default unless
        /// something else assigns it.
        /// </summary>
        public OperacaoTipoEnum OperacaoTipo { get; set; }

        protected TributacaoArgs TributacaoArgs { get; set; }

        protected CompraNaoFiscalVO CompraNaoFiscal { get; set; }
        
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        #endregion
        
        #region [ page events ]

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit, after the base call and before OnInit and Page_Load build or
            // configure any controls.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The control is created on every request, including postbacks, so its direct events
            // can be routed back to it. Page_Load depends on this instance being non-null.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            // A fixed ID keeps the control's client ID the same on every request, which postback
            // routing needs.
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.LiberacaoAceita += AtualizarPrecosCompra;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            Controls.Add(OperacaoLiberacaoControl);
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // Every release the control fills in gets this observation text.
            operacaoLiberacao.Observacao = "Atualizar Preços de Compra";
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The hidden fields are overwritten only when PrimaryKey is present.
            // OperacaoPrimaryKey is copied even if it is missing. The values stay encrypted here
            // and are decrypted in the first-load block below.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                hiddenOperacaoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
                hiddenOperacaoOrigemPrimaryKey.StatelessValue = Request.QueryString["OperacaoPrimaryKey"];
            }
            // These references are set on every load because the control is rebuilt on each
            // request.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;

            CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

            #region [ fornecedor field ]

            FornecedorVO fornecedor = new FornecedorVO();
            txtFornecedor.SetDataColumn(() => fornecedor);
            txtFornecedor.DefaultTextControl = txtPessoaDescricao;
            txtFornecedor.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
            // The supplier lookup is limited to records whose Inativo flag is false.
            txtFornecedor.AddPreFilter(() => fornecedor.Inativo, false);

            // A trigger click or a special key on the field opens the lookup page set in
            // ConsultaUrl.
            txtFornecedor.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtFornecedor.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion
            
            #region [ buttons events ]

            btnFaturarTodos.DirectClick += btnFaturarTodos_Click;
            btnAtualizarPrecosCompra.DirectClick += btnAtualizarPrecosCompra_Click;
            btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            // The cancel buttons only run client script, so the screen is not blocked while they
            // act.
            btnCancelar.IsBlockScreen = false;
            
            btnCancelarFormacaoPreco.Listeners.Click.Handler += ExtHelper.Hide(windowProduto);
            btnCancelarFormacaoPreco.IsBlockScreen = false;

            btnCancelarFormacaoPrecoSimplificada.Listeners.Click.Handler += ExtHelper.Hide(windowFormacaoPrecoSimplificada);
            btnCancelarFormacaoPrecoSimplificada.IsBlockScreen = false;
            
            btnCalcularValoresNovo.DirectEvents.Click.Event += btnCalcularValoresNovo_Click;
            btnManterPrecoAtual.DirectEvents.Click.Event += btnManterPrecoAtual_Click;
            
            #endregion
            
            #region [ left grid menu ]

            menuFormarPreco.DirectEvents.Click.Event += menuFormarPreco_Click;
            
            menuEditarFormacaoPrecoItem.DirectEvents.Click.Event += menuEditarFormacaoPrecoItem_Click;

            menuExcluirFormacaoPreco.DirectEvents.Click.Event += menuExcluirFormacaoPreco_Click;
            // In Raw mode the confirmar(...) expression runs on the client, and its result is sent
            // as the Confirmacao parameter with the direct event.
            menuExcluirFormacaoPreco.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('{0}')", "Deseja realmente excluir a formação de preço?"), ParameterMode.Raw));

            
            ToolTip toolTip = new ToolTip();
            toolTip.ID = btnDescricaoIcmsEntradaNovo.ID + "tooltip";
            // A DismissDelay of 0 turns off the tooltip's automatic hiding, so it stays until the
            // pointer leaves. The ID is built from the button's ID so each tooltip is distinct.
            toolTip.DismissDelay = 0;
            btnDescricaoIcmsEntradaNovo.ToolTips.Add(toolTip);

            toolTip = new ToolTip();
            toolTip.ID = btnDescricaoIcmsStEntradaNovo.ID + "tooltip";
            toolTip.DismissDelay = 0;
            btnDescricaoIcmsStEntradaNovo.ToolTips.Add(toolTip);

            toolTip = new ToolTip();
            toolTip.ID = btnDescricaoIcmsSaidaNovo.ID + "tooltip";
            toolTip.DismissDelay = 0;
            btnDescricaoIcmsSaidaNovo.ToolTips.Add(toolTip);
            
            #endregion
            
            #region [ formação preco ]
            
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            // A packaging can be found by either its Id or its Ean.
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cmbEmbalagens.DirectSelect += cmbEmbalagens_SelectNovo;
            // Blocks the screen during the server round trip that a packaging selection starts.
            cmbEmbalagens.AddEventBlockScreen(cmbEmbalagens.DirectEvents.Select);
            
            #endregion

            #region [ formação preco - simplificada ]

            // Binds to the same ProdutoEmbalagemVO expression and unique keys as the standard
            // field, so both windows look up packaging the same way.
            txtProdutoEmbalagemFormacaoSimplificada.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagemFormacaoSimplificada.DefaultTextControl = txtProdutoEmbalagemFormacaoSimplificadaDescricao;
            txtProdutoEmbalagemFormacaoSimplificada.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";

            txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cmbEmbalagensFormacaoSimplificada.DirectSelect += cmbEmbalagensFormacaoSimplificada_SelectNovo;
            cmbEmbalagensFormacaoSimplificada.AddEventBlockScreen(cmbEmbalagensFormacaoSimplificada.DirectEvents.Select);

            btnCalcularValoresSimplificadaNovo.DirectEvents.Click.Event += btnCalcularValoresSimplificadaNovo_GenericEvent;

            // Runs on every request, while ConfigureBlurListenersPadrao further down runs only on
            // the first load.
            AddBlurEventsSimplificada();

            #endregion
            
            #region [ grid ]

            //Grid de Produtos
            gridProdutos.PrepareGrid += gridProdutos_FrmLoad;
            // Each grid has its own hidden pre-filter field and its own filter-preparation
            // handler.
            gridProdutos.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;
            gridProdutos.DirectEvents.RowDblClick.Event += gridProdutos_RowDblClick;
            // Blocks the screen during the round trip that a row double-click starts.
            ControlUtils.AddBlockEvent(gridProdutos.DirectEvents.RowDblClick);
            
            //Grid de Formacões de preço
            gridFormacoesPreco.PrepareGrid += gridFormacoesPreco_FrmLoad;
            gridFormacoesPreco.HiddenPreFilters = gridFormacoesPrecoHiddenPreFilters;
            gridFormacoesPreco.PrepareGridFilters += gridFormacoesPreco_PrepareGridFilters;
            gridFormacoesPreco.DirectEvents.RowDblClick.Event += gridFormacoesPreco_RowDblClick;
            ControlUtils.AddBlockEvent(gridFormacoesPreco.DirectEvents.RowDblClick);

            #endregion
            
            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // If the decoded key is non-empty, it is decrypted and the purchase is loaded.
                // Otherwise the panels are disabled so nothing can be edited without a purchase.
                if (!Veltatec.Base.Utils.StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)))
                {
                    LoadCompraNaoFiscal(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenOperacaoPrimaryKey.StatelessValue)));
                }
                else
                {
                    EnablePanels(false);
                }

                EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);
                FormacaoPrecoTipoEnum formacaoPrecoTipo = Business.Preferencias.Empresa.Cadastro.PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);

                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Simplificada)
                {
                    btnFaturarTodos.Visible = false;
                }
                else if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Padrao)
                {
                    cmpPrecoVendaTabelaDoisSimplificadaAnterior.Hidden = true;
                    cmpPrecoVendaTabelaDoisSimplificadaNovo.Hidden = true;
                }
               
                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The operation type arrives as an encrypted enum name. After decryption it is
                    // mapped to the enum by name, and Detalhar switches the page to read-only
                    // through BlockEdit(true).
                    OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }
                }

                ConfigureBlurListenersPadrao();

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                // This is a per-user preference for the logged-in company. When it is false, the
                // button that updates purchase prices is hidden.
                var faturarTodosPrecosCompraNotaFiscalFornecedor = Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioEstoqueBusiness.IsFaturarTodosPrecosCompraNotaFiscalFornecedor(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!faturarTodosPrecosCompraNotaFiscalFornecedor)
                {
                    btnAtualizarPrecosCompra.Visible = false;
                }
            }
        }
        #endregion
    }
}

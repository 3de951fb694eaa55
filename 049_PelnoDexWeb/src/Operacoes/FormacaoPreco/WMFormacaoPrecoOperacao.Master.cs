/*
 * Drives a price-formation screen over the items of an operation. OnInit creates a release control
 * on every request, and Page_Load wires client and server events for buttons, grids, menus and
 * lookups. On first load only, Page_Load loads the operation from an encrypted query-string key
 * and applies company and user preferences that hide buttons or fields. The public delegate
 * properties are settable callbacks over origin items and price-formation records.
 * BtnRegraTributariaAtualizar_Click runs only after a client confirmation: it saves a tax rule on
 * the chosen package, copies the rule's rates into the "Novo" fields, and then recalculates the
 * values.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class WMFormacaoPrecoOperacao : WMGenericClass
    {
        /// <summary>
        /// Assigned only on first load, from the decrypted "OperacaoTipo" query-string value;
        /// Detalhar puts the screen in read-only mode through BlockEdit(true).
        /// </summary>
        public PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum OperacaoTipo { get; set; }
        protected TributacaoArgs TributacaoArgs { get; set; }
        /// <summary>
        /// Rebuilt in OnInit on every request, so Page_Load can set its hidden fields without a
        /// null check.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        public Action<string> LoadOperacaoNested { get; set; }
        public Func<Domain.Entities.Operacao.Generic.OperacaoVO> GetOperacaoOrigem { get; set; }
        /// <summary>
        /// Builds a price-formation record for one origin item; the delegates below take a string
        /// argument and return one item, a list, or the next item that has no price formation yet.
        /// </summary>
        public Func<IFormacaoPrecoItemOrigem, FormacaoPrecoBaseVO> GetFormacaoPrecoBaseNested { get; set; }
        public Func<string, IFormacaoPrecoItemOrigem> GetItemOrigem { get; set; }
        public Func<string, IList<IFormacaoPrecoItemOrigem>> GetFormacaoPrecoItemOrigemSemFormacaoPrecoList { get; set; }
        public Func<string, IFormacaoPrecoItemOrigem> GetNextFormacaoPrecoItemOrigemSemFormacaoPreco { get; set; }
        public Action<IFormacaoPrecoItemOrigem> ProcessarCarregamentoPrecoCompletoDadosExtras { get; set; }
        public Func<string, IList<IFormacaoPrecoItemOrigem>> GetItemOrigemList { get; set; }
        public Func<string, IList<FormacaoPrecoBaseVO>> GetFormacaoPrecoItemList { get; set; }
        /// <summary>
        /// Receives the entity manager along with the record and its origin item, so the extra
        /// billing data is filled within the caller's data context.
        /// </summary>
        public Action<IEntityManager, FormacaoPrecoBaseVO, IFormacaoPrecoItemOrigem> PreencherFaturamentoExtras { get; set; }

        /// <summary>
        /// Sets up the locking grid view before the base initialization runs, then adds the release
        /// control.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            UcGridPanel.SetLockingGridView(Context);
            base.OnInit(e);

            // A dynamically created control has to be added again on each request so that it keeps
            // its state and receives postback events; that is why this happens in OnInit and not
            // only on first load.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // Accepting a release is what triggers the purchase-price update.
            OperacaoLiberacaoControl.LiberacaoAceita += AtualizarPrecosCompra;
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Runs for each release request and stamps the same fixed observation text on it.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Atualizar Preços de Compra";
        }

        /// <summary>
        /// Event wiring sits outside the IsPostBack check because server-side handlers must be
        /// attached again on every request to fire; data loading and preference checks run only on
        /// first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The key stays encrypted in the hidden field; it is decrypted only when it is passed
            // to LoadOperacao.
            if (Request.QueryString["PrimaryKey"] != null)
            {
                HiddenOperacaoPrimaryKey.StatelessValue = Request.QueryString["PrimaryKey"];
            }

            // The release control shares this page's hidden key and pre-filter fields instead of
            // keeping its own.
            OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;

            // -- EVENTO DE FATURAR TODOS OS PRODUTOS.
            btnFaturarTodos.DirectEvents.Click.Event += BtnFaturarTodos_Click;
            // This script runs in the browser before the server request. Returning false cancels
            // the request, so the button is re-enabled and the screen unblocked first; otherwise
            // both would stay locked.
            btnFaturarTodos.DirectEvents.Click.Before += @"
                var confirm = confirmar('Deseja realmente faturar todos os produtos desta nota?');
                if (!confirm) {{
                    this.enable();
                    unblockScreen();
                    return false;
                }}
            ";

            // -- EVENTO REALIZAR ATUALIZAÇÃO DE PREÇO.
            btnAtualizarPrecosCompra.DirectClick += BtnAtualizarPrecosCompra_Click;

            menuImprimir.DirectEvents.Click.Event += MenuImprimir_Click;

            // Closing the screen is purely client-side, so no screen block is needed; the two
            // buttons below just hide their windows in the same way.
            btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
            btnCancelar.IsBlockScreen = false;

            btnCancelarFormacaoPreco.Listeners.Click.Handler += ExtHelper.Hide(windowProduto);
            btnCancelarFormacaoPreco.IsBlockScreen = false;

            btnCancelarFormacaoPrecoSimplificada.Listeners.Click.Handler += ExtHelper.Hide(windowFormacaoPrecoSimplificada);
            btnCancelarFormacaoPrecoSimplificada.IsBlockScreen = false;

            btnCalcularValoresNovo.DirectEvents.Click.Event += BtnCalcularValoresNovo_Click;
            btnManterPrecoAtual.DirectEvents.Click.Event += BtnManterPrecoAtual_Click;
            menuFormarPreco.DirectEvents.Click.Event += MenuFormarPreco_Click;
            menuEditarFormacaoPrecoItem.DirectEvents.Click.Event += MenuEditarFormacaoPrecoItem_Click;
            menuExcluirFormacaoPreco.DirectEvents.Click.Event += MenuExcluirFormacaoPreco_Click;
            // Raw mode sends the result of evaluating the confirm() expression, rather than its
            // text, as the "Confirmacao" parameter. String.Format with no arguments returns the
            // pattern unchanged because it contains no placeholders.
            menuExcluirFormacaoPreco.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", String.Format("confirmar('Deseja realmente excluir a formação de preço?')", new Object[] { }), Ext.Net.ParameterMode.Raw));

            // A DismissDelay of 0 keeps the Ext tooltip from hiding on a timer; each ID is the
            // button ID plus "tooltip", so the three tooltips stay distinct.
            Ext.Net.ToolTip btnDescricaoIcmsEntradaNovoTooltip = new Ext.Net.ToolTip();
            btnDescricaoIcmsEntradaNovoTooltip.ID = btnDescricaoIcmsEntradaNovo.ID + "tooltip";
            btnDescricaoIcmsEntradaNovoTooltip.DismissDelay = 0;
            btnDescricaoIcmsEntradaNovo.ToolTips.Add(btnDescricaoIcmsEntradaNovoTooltip);

            Ext.Net.ToolTip btnDescricaoIcmsStEntradaNovoTooltip = new Ext.Net.ToolTip();
            btnDescricaoIcmsStEntradaNovoTooltip.ID = btnDescricaoIcmsStEntradaNovo.ID + "tooltip";
            btnDescricaoIcmsStEntradaNovoTooltip.DismissDelay = 0;
            btnDescricaoIcmsStEntradaNovo.ToolTips.Add(btnDescricaoIcmsStEntradaNovoTooltip);

            Ext.Net.ToolTip btnDescricaoIcmsSaidaNovoTooltip = new Ext.Net.ToolTip();
            btnDescricaoIcmsSaidaNovoTooltip.ID = btnDescricaoIcmsSaidaNovo.ID + "tooltip";
            btnDescricaoIcmsSaidaNovoTooltip.DismissDelay = 0;
            btnDescricaoIcmsSaidaNovo.ToolTips.Add(btnDescricaoIcmsSaidaNovoTooltip);

            // This instance serves only as the target of the lambda expressions, which name the
            // bound column and its key fields, Id and Ean. The simplified-formation lookup reuses
            // it.
            ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
            txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
            txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // The combo select is a server round trip, so the screen is blocked while it runs.
            cmbEmbalagens.DirectSelect += CmbEmbalagens_SelectNovo;
            cmbEmbalagens.AddEventBlockScreen(cmbEmbalagens.DirectEvents.Select);

            var regraTributaria = new RegraTributariaVO();
            txtRegraTributaria.SetDataColumn(() => regraTributaria);
            txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
            txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            txtRegraTributaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtRegraTributaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
            txtRegraTributaria.NextComponentFocus = txtCustoFuncionalPercentualNovo;

            // Assigned with = rather than +=, so this confirmation replaces any earlier client
            // click handler. The user's answer is passed to the DirectMethod as the boolean
            // resposta.
            btnRegraTributariaAtualizar.Listeners.Click.Handler = MessageUtils.ConfirmYesNullActionOnNoConfigure("Atenção",
                    "Deseja realmente atualizar a regra tributaria desta embalagem?",
                    resposta => BtnRegraTributariaAtualizar_Click(resposta),
                    Page.Controls[0].ClientID);

            // --------- FORMAÇÃO DE PREÇO SIMPLIFICADA ---------

            txtProdutoEmbalagemFormacaoSimplificada.SetDataColumn(() => produtoEmbalagem);
            txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
            txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
            txtProdutoEmbalagemFormacaoSimplificada.DefaultTextControl = txtProdutoEmbalagemFormacaoSimplificadaDescricao;
            txtProdutoEmbalagemFormacaoSimplificada.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
            txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            cmbEmbalagensFormacaoSimplificada.DirectSelect += CmbEmbalagensFormacaoSimplificada_SelectNovo;
            cmbEmbalagensFormacaoSimplificada.AddEventBlockScreen(cmbEmbalagensFormacaoSimplificada.DirectEvents.Select);

            // Moves focus from the last entry field to the functional-cost percentage, the same
            // target the tax-rule lookup uses.
            txtOutrosFaturamentoEntradaValorNovo.NextComponentFocus = txtCustoFuncionalPercentualNovo;
            btnCalcularValoresSimplificadaNovo.DirectEvents.Click.Event += BtnCalcularValoresSimplificadaNovo_Click;

            // --------- EVENTOS DO CLONAR FORMAÇÃO PREÇO ---------
            btnClonarFormacaoPreco.DirectClick += BtnClonarFormacaoPreco_DirectClick;
            btnConfirmarCloneFormacaoPreco.DirectClick += BtnConfirmarCloneFormacaoPreco_DirectClick;
            btnCancelarCloneFormacaoPreco.DirectClick += BtnCancelarCloneFormacaoPreco_DirectClick;


            // Registered on every request, unlike the standard blur listeners, which are
            // configured only on first load.
            AddBlurEventsSimplificada();

            // --------- EVENTOS DA GRID.
            GridProdutos.HiddenPreFilters = gridProdutosHiddenPreFilters;
            // Double-clicking a row posts to the server, and AddBlockEvent blocks the screen until
            // it returns.
            GridProdutos.DirectEvents.RowDblClick.Event += GridProdutos_RowDblClick;
            ControlUtils.AddBlockEvent(GridProdutos.DirectEvents.RowDblClick);

            // --------- EVENTOS FORMAÇÕES DE PREÇO ---------
            GridFormacoesPreco.HiddenPreFilters = gridFormacoesPrecoHiddenPreFilters;
            GridFormacoesPreco.DirectEvents.RowDblClick.Event += GridFormacoesPreco_RowDblClick;
            ControlUtils.AddBlockEvent(GridFormacoesPreco.DirectEvents.RowDblClick);


            if (!IsPostBack)
            {
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // With a key, the operation is loaded; without one, the panels are disabled so
                // nothing can be edited.
                if (!StringUtils.IsEmpty(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)))
                {
                    LoadOperacao(EncryptUtils.Decrypt(FormaterUtils.FormatString(HiddenOperacaoPrimaryKey.StatelessValue)));
                }
                else
                {
                    EnablePanels(false);
                }

                // -- CONFIGURAÇÕES DE FORMAÇÃO DE PREÇO.
                EmpresaVO empresaLogada = PageUtils.GetEmpresaLogada(Page);
                FormacaoPrecoTipoEnum formacaoPrecoTipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresaLogada);
                if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
                {
                    btnFaturarTodos.Visible = false;
                }
                else if (formacaoPrecoTipo == FormacaoPrecoTipoEnum.Padrao)
                {
                    // -- EXISTE UMA TABELA DE PREÇO SIMPLIFICADA, PORÉM COMO É O SISTEMA PADRÃO ELA SE TORNA INVISÍVEL.
                    cmpPrecoVendaTabelaDoisSimplificadaAnterior.Hidden = true;
                    cmpPrecoVendaTabelaDoisSimplificadaNovo.Hidden = true;
                }

                if (Request.QueryString["OperacaoTipo"] != null)
                {
                    // The decrypted text is matched to an enum member by name.
                    OperacaoTipo = EnumUtils.GetEnumByName<PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));

                    if (OperacaoTipo == PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Detalhar)
                    {
                        BlockEdit(true);
                    }
                }

                ConfigureBlurListenersPadrao();

                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                // The purchase-price update button stays only for a user whose preference allows
                // billing all purchase prices of a supplier invoice.
                bool isFaturarTodosPrecosCompraNotaFiscalFornecedor = PreferenciaUsuarioEstoqueBusiness.IsFaturarTodosPrecosCompraNotaFiscalFornecedor(empresaLogada, usuarioLogado);
                if (!isFaturarTodosPrecosCompraNotaFiscalFornecedor)
                {
                    btnAtualizarPrecosCompra.Visible = false;
                }
            }
            // Runs on every request, including postbacks.
            CarregaWindowClonaFormacaoPreco();
        }

        /// <summary>
        /// Exposed to the client under the given namespace so that the confirmation handler in
        /// Page_Load can call it; ShowMask masks the page during the call.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.FormacaoPreco", ShowMask = true)]
        public void BtnRegraTributariaAtualizar_Click(bool resposta)
        {
            try
            {
                // Answering no leaves both the stored data and the fields unchanged.
                if (!resposta)
                {
                    return;
                }

                // Only the key values of the package are loaded; if the field does not resolve to
                // a package, the exception ends in the error notification below.
                ProdutoEmbalagemVO produtoEmbalagem = txtProdutoEmbalagem.GetEntityOnlyWithKeysAsLoaded<ProdutoEmbalagemVO>();
                if (produtoEmbalagem == null)
                {
                    throw new Exception("Embalagem inválida.");
                }

                // The new instance only supplies the expressions. It is then replaced by the
                // entity from the lookup, loaded with these entry and exit rates, the pautas, the
                // MVAs and CalreLiaRegraTributaria.Id.
                RegraTributariaVO regraTributaria = new RegraTributariaVO();
                regraTributaria = txtRegraTributaria.GetEntity<RegraTributariaVO>(ExpressionList.New<Object>(
                    () => regraTributaria.AliquotaIcmsEntrada,
                    () => regraTributaria.AliquotaReducaoIcmsEntrada,
                    () => regraTributaria.AliquotaReducaoIcmsStEntrada,
                    () => regraTributaria.AliquotaIcmsStCreditoEntrada,
                    () => regraTributaria.AliquotaIcmsStEntrada,
                    () => regraTributaria.MvaEntrada,
                    () => regraTributaria.PautaEntrada,
                    () => regraTributaria.AliquotaIpiEntrada,
                    () => regraTributaria.AliquotaPisEntrada,
                    () => regraTributaria.AliquotaCofinsEntrada,
                    () => regraTributaria.AliquotaSimplesNacionalSaida,
                    () => regraTributaria.AliquotaImpostoRendaSaida,
                    () => regraTributaria.AliquotaCsllSaida,
                    () => regraTributaria.AliquotaCppSaida,
                    () => regraTributaria.AliquotaIcmsSaida,
                    () => regraTributaria.AliquotaReducaoIcmsSaida,
                    () => regraTributaria.AliquotaReducaoIcmsStSaida,
                    () => regraTributaria.AliquotaIcmsStCreditoSaida,
                    () => regraTributaria.AliquotaIcmsStSaida,
                    () => regraTributaria.MvaSaida,
                    () => regraTributaria.PautaSaida,
                    () => regraTributaria.AliquotaIpiSaida,
                    () => regraTributaria.AliquotaPisSaida,
                    () => regraTributaria.AliquotaCofinsSaida,
                    () => regraTributaria.CalreLiaRegraTributaria.Id));

                if (regraTributaria == null)
                {
                    throw new Exception("Regra tributária inválida.");
                }

                // The rule is saved before any field is filled. If a later step throws, the rule
                // is already stored, but the screen shows only the error.
                ProdutoBusiness.AtualizarRegraTributavelProdutoEmbalagem(produtoEmbalagem, regraTributaria);

                EmpresaVW empresaLogada = PageUtils.GetEmpresaVWLogada(Page);
                // The default price table of the logged-in company supplies the percentages that
                // may be reset below.
                TabelaPrecoVO tabelaPrecoPadrao = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaLogada);

                // Each rate is copied into its matching "Novo" field, entry rates first, then exit
                // rates.
                txtAliquotaIcmsEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsEntrada, false);
                txtAliquotaReducaoIcmsEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaReducaoIcmsEntrada, false);
                txtAliquotaReducaoIcmsStEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaReducaoIcmsStEntrada, false);
                txtAliquotaIcmsStCreditoEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsStCreditoEntrada, false);
                txtAliquotaIcmsStEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsStEntrada, false);
                txtMvaEntradaPercentualNovo.SetTextValue(regraTributaria.MvaEntrada, false);
                txtPautaEntradaValorNovo.SetTextValue(regraTributaria.PautaEntrada, false);
                txtAliquotaIpiEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaIpiEntrada, false);
                txtAliquotaPisEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaPisEntrada, false);
                txtAliquotaCofinsEntradaPercentualNovo.SetTextValue(regraTributaria.AliquotaCofinsEntrada, false);
                txtAliquotaSimplesSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaSimplesNacionalSaida, false);
                txtImpostoRendaPercentualNovo.SetTextValue(regraTributaria.AliquotaImpostoRendaSaida, false);
                txtAliquotaCsllPercentualNovo.SetTextValue(regraTributaria.AliquotaCsllSaida, false);
                txtAliquotaCppPercentualNovo.SetTextValue(regraTributaria.AliquotaCppSaida, false);
                txtAliquotaIcmsSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsSaida, false);
                txtAliquotaReducaoIcmsSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaReducaoIcmsSaida, false);
                txtAliquotaReducaoIcmsStSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaReducaoIcmsStSaida, false);
                txtAliquotaIcmsStCreditoSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsStCreditoSaida, false);
                txtAliquotaIcmsStSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaIcmsStSaida, false);
                txtMvaSaidaPercentualNovo.SetTextValue(regraTributaria.MvaSaida, false);
                txtPautaSaidaValorNovo.SetTextValue(regraTributaria.PautaSaida, false);
                txtAliquotaIpiSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaIpiSaida, false);
                txtAliquotaPisSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaPisSaida, false);
                txtAliquotaCofinsSaidaPercentualNovo.SetTextValue(regraTributaria.AliquotaCofinsSaida, false);
                
                // Each of the functional cost, commission and profit percentages is reset from the
                // default table only when that table's own flag asks for it; otherwise the user's
                // current value is kept.
                if (tabelaPrecoPadrao.IsAtualizarCustoFuncionalPercentualAoFormarPreco)
                {
                    txtCustoFuncionalPercentualNovo.SetTextValue(tabelaPrecoPadrao.CustoFuncionalPercentual, false);
                }

                if (tabelaPrecoPadrao.IsAtualizarComissaoPercentualAoFormarPreco)
                {
                    txtComissaoPercentualNovo.SetTextValue(tabelaPrecoPadrao.ComissaoPercentual, false);
                }

                if (tabelaPrecoPadrao.IsAtualizarLucroPercentualAoFormarPreco)
                {
                    txtLucroPercentualNovo.SetTextValue(tabelaPrecoPadrao.LucroPercentual, false);
                }

                // Recalculation comes last, so the new prices use the rates and percentages just
                // set.
                CalcularValoresNovo();
                ControlUtils.ShowNotification("Regra tributária atualizada.", Ext.Net.Icon.Accept);
            }
            catch (Exception ex)
            {
                // Any exception, whether from validation, saving or calculation, is shown as a
                // notification rather than passed to the page.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }
    }
}

/*
 * Sets up the counter-service page on each request: it rebuilds the service record from the
 * "AtendimentoKeys" query string, creates the helper user controls and hooks them to page
 * callbacks, configures the three item grids and their Enter-key shortcuts, and shows or enables
 * fields according to active modules and company and user preferences. The same Atendimento
 * reference is handed to the billing control, the operation control and the discount control, so
 * it must be filled before any of them are wired. On the first load only, it also picks which
 * price-adjustment fields appear and grows the product and service windows to fit them.
 */
using System;
using Ext.Net;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.OrdemServico;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Business.Sistema;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Controls.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.CRM;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Operacoes.Atendimento.Faturamento;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        /// <summary>
        /// Control creation and event wiring run on every request, postback or not, because
        /// handlers attached here do not survive between requests; only the block guarded by
        /// IsPostBack is limited to the first load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            Atendimento = new AtendimentoVO();
            // FillEntity receives the fresh instance from the line above and its result replaces
            // it, so Atendimento is fully loaded before "empresa" is read from it.
            Atendimento = Veltatec.Data.Utils.EntityUtils.FillEntity(Atendimento, Request.QueryString["AtendimentoKeys"], AtendimentoBusiness.AtendimentoOrdemServicoEstadoExpressionList);
            var empresa = Atendimento.Empresa;

            var usuario = PageUtils.GetUsuarioLogado(Page);
            // Gates every service-order feature below: the release and conclude buttons, the
            // service increase and other-expense fields, and VerificarCamposOrdemSevico.
            var TemPerfilAdmin = OrdemServicoBusiness.HasPermission(empresa, Atendimento.Tipo == AtendimentoTipoEnum.OrdemServico);
            ucDesistenciaMotivo = new UcDesistenciaMotivo();
            // Dynamic controls get fixed IDs so their generated client IDs match from one request
            // to the next.
            ucDesistenciaMotivo.ID = "ucDesistenciaMotivo";
            ucDesistenciaMotivo.FinalizarCancelamentoAtendimento += CancelarAtendimentoItem;
            ucDesistenciaMotivo.FinalizarJustificarAtendimentoCancelado += FinalizarJustificar;
            pnlGenerico.Controls.Add(ucDesistenciaMotivo);

            // With no "OperacaoTipo" in the query string, the page opens in edit mode.
            OperacaoTipo = OperacaoTipoEnum.Editar;
            if (Request.QueryString["OperacaoTipo"] != null)
            {
                OperacaoTipo = Veltatec.Base.Utils.EnumUtils.FromString<OperacaoTipoEnum>(Request.QueryString["OperacaoTipo"]);
            }

            ucAtendimentoFaturamento.Atendimento = Atendimento;
            ucAtendimentoFaturamento.OperacaoTipo = OperacaoTipo;
            // The billing control calls back into the page to lock tabs and to refresh the labels
            // and item grids after it changes the record.
            ucAtendimentoFaturamento.CustomBlock = BloquearTabs;
            ucAtendimentoFaturamento.AtualizarLabelsAtendimento = LoadAtendimentoAndReloadGridItensEServicos;

            ucAtendimentoOperacao = new UcAtendimentoOperacao();
            ucAtendimentoOperacao.ID = "ucAtendimentoOperacao";
            pnlGenerico.Controls.Add(ucAtendimentoOperacao);
            ucAtendimentoOperacao.TabId = Request.QueryString["TabId"];
            ucAtendimentoOperacao.Atendimento = Atendimento;
            ucAtendimentoOperacao.FinalizarOperacao += FinalizarOperacao;
            ucAtendimentoOperacao.BeforePedidoVenda = BeforePedidoVenda;
            ucAtendimentoOperacao.ConfigureButtonPedidoVenda(btnPedidoVenda);
            // Pre-sale, DAV and conditional sales each get a yes/no confirmation before their
            // click handler runs; pre-sale passes Hidden while DAV and conditional pass Show.
            ucAtendimentoOperacao.ConfigureButton(btnPreVenda, "Confirmação", "Deseja realmente finalizar o atendimento como Pré-Venda?", btnPreVenda_Click, TipoButtonEmFinalizarAtendimentoEnum.Hidden);
            ucAtendimentoOperacao.ConfigureButton(btnDAV, "Confirmação", "Deseja realmente finalizar o atendimento como DAV?", btnDAV_Click, TipoButtonEmFinalizarAtendimentoEnum.Show);
            ucAtendimentoOperacao.ConfigureButton(btnCondicional, "Confirmação", "Deseja realmente finalizar o atendimento como Condicional?", btnCondicional_Click, TipoButtonEmFinalizarAtendimentoEnum.Show);

            btnImprimir.DirectEvents.Click.Event += btnImprimir_Click;
            btnImprimirAbertura.DirectEvents.Click.Event += btnImprimirAbertura_Click;
            ucAtendimentoOperacao.SetAbrirJanelaImpressao();

            // The service grid keeps its hidden pre-filters when refreshed and turns off paging,
            // search setup and user customization, so it always lists every service item at once.
            gridServicoItens.GridPanel.PrepareGrid += gridServicoItens_PrepareGrid;
            gridServicoItens.GridPanel.PrepareGridFilters += gridServicoItens_PrepareGridFilters;
            gridServicoItens.GridPanel.HiddenPreFilters = gridServicoItensHiddenPreFilters;
            gridServicoItens.GridPanel.IgnoreClearPreFiltersOnRefresh = true;
            gridServicoItens.GridPanel.HasPageId = false;
            gridServicoItens.GridPanel.HasPagination = false;
            gridServicoItens.IsNaoConfigurarPesquisa = true;
            gridServicoItens.IsNotCostumizableGrid = true;

            // The product grid keeps paging, unlike the other two, and is capped at 100 rows per
            // page further down.
            gridProdutos.GridPanel.PrepareGrid += gridProdutos_PrepareGrid;
            gridProdutos.GridPanel.PrepareGridFilters += gridProdutos_PrepareGridFilters;
            gridProdutos.GridPanel.HiddenPreFilters = gridProdutosHiddenPreFilters;
            gridProdutos.GridPanel.IgnoreClearPreFiltersOnRefresh = true;
            gridProdutos.GridPanel.HasPageId = false;

            gridAtendimentoItens.GridPanel.PrepareGrid += gridAtendimentoItens_PrepareGrid;
            gridAtendimentoItens.GridPanel.PrepareGridFilters += gridAtendimentoItens_PrepareGridFilters;
            // Only this grid also gets a handler for filters prepared on the first, non-postback
            // load.
            gridAtendimentoItens.GridPanel.PrepareGridFiltersNotPostBack += gridAtendimentoItens_PrepareGridFiltersNotPostBack;
            gridAtendimentoItens.GridPanel.HiddenPreFilters = gridAtendimentoItensHiddenPreFilters;
            gridAtendimentoItens.GridPanel.IgnoreClearPreFiltersOnRefresh = true;
            gridAtendimentoItens.GridPanel.HasPageId = false;
            gridAtendimentoItens.GridPanel.HasPagination = false;
            gridAtendimentoItens.IsNaoConfigurarPesquisa = true;
            gridAtendimentoItens.IsNotCostumizableGrid = true;

            gridProdutos.GridPanel.SetPageLimit(100);

            // Each grid gets its own Key and KeyBinding so that pressing Enter on a row fires the
            // grid's client-side 'rowdblclick' event, reusing whatever double-click does; only
            // this first binding sets Ctrl to false explicitly.
            var tecla = new Key();
            tecla.Code = KeyCode.Enter;

            var keyBinding = new KeyBinding();
            keyBinding.Ctrl = false;
            // ClientID is read here because the handler is a JavaScript string that must name the
            // grid as it exists in the browser.
            keyBinding.Listeners.Event.Handler = String.Format("{0}.fireEvent('rowdblclick');", this.gridProdutos.GridPanel.ClientID);
            keyBinding.Keys.Add(tecla);
            this.gridProdutos.GridPanel.KeyMap.Add(keyBinding);

            tecla = new Key();
            tecla.Code = KeyCode.Enter;

            keyBinding = new KeyBinding();
            keyBinding.Listeners.Event.Handler = String.Format("{0}.fireEvent('rowdblclick');", this.gridServicoItens.GridPanel.ClientID);
            keyBinding.Keys.Add(tecla);
            this.gridServicoItens.GridPanel.KeyMap.Add(keyBinding);

            tecla = new Key();
            tecla.Code = KeyCode.Enter;

            keyBinding = new KeyBinding();
            keyBinding.Listeners.Event.Handler = String.Format("{0}.fireEvent('rowdblclick');", this.gridAtendimentoItens.GridPanel.ClientID);
            keyBinding.Keys.Add(tecla);
            this.gridAtendimentoItens.GridPanel.KeyMap.Add(keyBinding);

            // The release control has to exist before the discount control is initialized, because
            // the same instance is passed into its arguments.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            pnlGenerico.Controls.Add(OperacaoLiberacaoControl);
            gridGrade.OnMergeResult = gridGrade_OnMergeResult;
            // RendererFn names a client-side JavaScript function that renders the size/colour grid
            // cells.
            this.gridGrade.RendererFn = "gridGradeCellRenderer";

            ControlUtils.AddToolTip(Page, gridGrade,"gridGradeTooltip");

            // The price-table field is enabled from a user preference checked against the
            // logged-in company, not the company of the record being edited.
            if (PreferenciaUsuarioAtendimentoBusiness.IsAlterarTabelaPreco(PageUtils.GetEmpresaLogada(Page), usuario))
            {
                cpfTabelaPreco.Disabled = false;
            }

            // The delivery check boxes appear only when the company has the "Entrega" module.
            if (ModuloBusiness.HasModulo(empresa, "Entrega"))
            {
                chkEntregaDefault.Show();
                chkEntrega.Show();
            }

            if (TemPerfilAdmin)
            {
                VerificarCamposOrdemSevico(empresa);
            }

            // The "AutoPecas" module switches on the equivalence layout.
            if (ModuloBusiness.HasModulo(empresa, "AutoPecas"))
            {
                SetEquivalenciaLayout();
            }

            AdicionarBotoesImpressaoExtra();

            // Gives the discount, increase and other-expense control everything it needs to save
            // the record and reload both item grids after it changes totals.
            ucAtendimentoDescontoAcrescimoOutrasDespesas.Initialize(new UcAtendimentoDescontoAcrescimoOutrasDespesasArgs(
                Atendimento,
                ucAtendimentoFaturamento,
                OperacaoLiberacaoControl,
                SaveAtendimento,
                gridAtendimentoItens.ReloadGrid,
                gridServicoItens.ReloadGrid,
                panelDesconto,
                hiddenTipoFinalizacao
                ));

            // Visibility and sizing run only on the first load, so postbacks do not show fields
            // again or add to the window heights a second time.
            if (!IsPostBack)
            {
                // h is the extra height of the product window and hServico that of the service
                // window, which starts at 20.
                var h = 0;
                var hServico = 20;

                if (PreferenciaEmpresaAtendimentoBusiness.IsExibirSomaPesoItensAtendimento(empresa))
                {
                    ucAtendimentoInformacoesFooter.ShowPesoItens();
                }

                // Example: an admin whose company uses both service adjustments ends with hServico
                // = 20 + 60 + 60 = 140, and h gains 20 here.
                if (TemPerfilAdmin)
                {
                    // The confirmation handlers are appended with += to any click handler the
                    // buttons already carry.
                    btnLiberar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente liberar a ordem de serviço?", btnLiberar_click);
                    btnConcluir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente concluir a ordem de serviço?", btnConcluir_click);

                    btnLiberar.Show();
                    btnConcluir.Show();

                    if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaAcrescimoServicoAtendimento(empresa))
                    {
                        txtServicoAcrescimoPercentual.Show();
                        txtServicoAcrescimoPercentualTotal.Show();
                        txtServicoAcrescimoValor.Show();
                        txtServicoAcrescimoValorTotal.Show();
                        hServico += 60;
                    }

                    if (PreferenciaEmpresaOrdemServicoBusiness.IsUsaOutrasDespesasServicoAtendimento(empresa))
                    {
                        txtServicoOutrasDespesasPercentual.Show();
                        txtServicoOutrasDespesasPercentualTotal.Show();
                        txtServicoOutrasDespesasValor.Show();
                        txtServicoOutrasDespesasValorTotal.Show();
                        hServico += 60;
                    }

                    h += 20;
                }
                else
                {
                    btnLiberar.Hide();
                    btnConcluir.Hide();
                    // Users without the profile also lose the service-item field, not only the two
                    // buttons.
                    cpfServicoItem.Hide();
                }

                // Each group of four adjustment fields shown adds 60 to the product window; with
                // both groups and the admin profile, h = 20 + 60 + 60 = 140.
                if (PreferenciaEmpresaAtendimentoBusiness.IsUsaAcrescimoAtendimento(empresa))
                {
                    txtProdutoAcrescimoPercentual.Show();
                    txtProdutoAcrescimoPercentualTotal.Show();
                    txtProdutoAcrescimoValor.Show();
                    txtProdutoAcrescimoValorTotal.Show();
                    h += 60;
                }

                if (PreferenciaEmpresaAtendimentoBusiness.IsUsaOutrasDespesasAtendimento(empresa))
                {
                    txtProdutoOutrasDespesasPercentual.Show();
                    txtProdutoOutrasDespesasPercentualTotal.Show();
                    txtProdutoOutrasDespesasValor.Show();
                    txtProdutoOutrasDespesasValorTotal.Show();
                    h += 60;
                }

                // Item and service salesperson fields are editable only when the company
                // preference asks for a salesperson per item.
                if (PreferenciaEmpresaAtendimentoBusiness.IsPreencherVendedorItem(empresa))
                {
                    cpfVendedorItem.Disabled = false;
                    cpfVendedorServico.Disabled = false;
                }

                // Both windows start from heightPadrao, so a user with no admin profile and no
                // adjustments gets the base height for products and base plus 20 for services.
                windowProduto.Height = heightPadrao + h;
                windowServico.Height = heightPadrao + hServico;
            }
        }
    }
}

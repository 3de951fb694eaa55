/*
 * Handles button and window actions of the FrmAtendimentoBalcao page: it opens
 * ucServicoItemComissaoRateio for one selected service item row, adds print buttons built from
 * stored layouts, builds an equivalence lookup window whose double click fills the product search
 * field, and shows or hides order buttons by the record's type and states. Several handlers read
 * or save the current AtendimentoVO through this.Atendimento or the key in HiddenAtendimento. The
 * release and conclude methods save the record, call the order business layer, then re-run
 * VerificarBotoesOrdemServico so the buttons match the new state. Most handlers catch errors and
 * show them as notifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmAtendimentoBalcao : WPGenerica
    {
        private void menuRateio_DirectClick(object sender, DirectEventArgs e)
        {
            // Exactly one row must be selected, so both zero rows and several rows stop here with
            // a message.
            if (((RowSelectionModel)gridServicoItens.GridPanel.SelectionModel[0]).SelectedRows.Count != 1)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                return;
            }

            var selectedRow = gridServicoItens.GetSelectedId;

            var servicoItem = new ServicoItemVO();
            // Loads only Id and Descricao for the selected key; the empty instance exists first
            // because the lambdas use it to name the property paths.
            servicoItem = servicoItem.GetEntityByCriteria(ExpressionList.New(() => servicoItem.Id
                                                                             , () => servicoItem.Descricao)
                                                          , DetachedCriteria.NewFromKeys(servicoItem, selectedRow));

            // The entity handed over carries only the two loaded properties.
            ucServicoItemComissaoRateio.Open(servicoItem);
        }

        /// <summary>
        /// True disables the five panels and false enables them, in both cases without the loading
        /// mask.
        /// </summary>
        private void BloquearTabs(bool value)
        {
            if (value)
            {
                pnlInicio.DisableWithoutMask();
                pnlProdutos.DisableWithoutMask();
                pnlItens.DisableWithoutMask();
                pnlServicos.DisableWithoutMask();
                panelDesconto.DisableWithoutMask();
            }
            else
            {
                pnlInicio.EnableWithoutMask();
                pnlProdutos.EnableWithoutMask();
                pnlItens.EnableWithoutMask();
                pnlServicos.EnableWithoutMask();
                panelDesconto.EnableWithoutMask();
            }
        }

        /// <summary>
        /// Adds one button for every print layout registered for this page to the finalization
        /// panel. If no layouts are registered, no buttons are added.
        /// </summary>
        public void AdicionarBotoesImpressaoExtra()
        {
            var page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Atendimento/FrmAtendimentoBalcao.aspx"];

            ImpressaoVO impressaoVO = new ImpressaoVO();
            // Fetches only the report id, page id and title of layouts whose page is this form, so
            // the loop below adds nothing when none are stored.
            IList<ImpressaoVO> impressaoSource = impressaoVO.GetAll(ExpressionList.New(() => impressaoVO.Relatorio.Id,
                                                                    () => impressaoVO.Page.Id,
                                                                    () => impressaoVO.Titulo),
                                                                    DetachedCriteria.New(() => impressaoVO.Page.Id == page.Id));

            foreach (var impressao in impressaoSource)
            {
                var button = new PButton();
                // The ID joins report id and page id, so report 12 on page 3 gives btnButton_12_3.
                button.ID = string.Format("btnButton_{0}_{1}", impressao.Relatorio.Id, impressao.Page.Id);
                button.Width = 350;
                button.Height = 60;
                button.Text = impressao.Titulo;
                // Tag keeps the layout's primary key on the button; the shared click handler
                // passes the button itself as sender to PrintImpressaoReport.
                button.Tag = impressao.PrimaryKey;

                // Every generated button uses the same server handler, which tells them apart only
                // through the sender.
                button.DirectEvents.Click.Event += btnButtonImpressao_Click;

                pnlFinalizacao.ContentControls.Add(button);
            }
        }

        void btnButtonImpressao_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // When no record is held on this request, it is reloaded from the key kept in
                // HiddenAtendimento with AtendimentoExpressionList, so the report parameters can
                // be built from it.
                if (this.Atendimento == null)
                {
                    var atendimento = new AtendimentoVO();
                    this.Atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(atendimento, AtendimentoBusiness.AtendimentoExpressionList,
                                                                                      DetachedCriteria.NewFromKeys(atendimento, this.HiddenAtendimento.StatelessValue.FormatString()));
                }

                Dictionary<string, PelnoDex.Business.Reports.ParameterItem> reportParameters = ImpressaoWindowUtils.GetAtendimentoParameterList(this.Atendimento);

                ImpressaoWindowUtils.PrintImpressaoReport(sender, reportParameters, this.Page, TabId);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        public void SetEquivalenciaLayout()
        {
            try
            {
                #region Inicialização

                // The window starts hidden at 650 by 400 with FitLayout, and it is only rendered
                // once added to pnlGenerico below.
                this.WindowEquivalencia = new PWindow();
                this.WindowEquivalencia.ID = "windowEquivalencia";
                this.WindowEquivalencia.Title = "Equivalência";
                this.WindowEquivalencia.Layout = "FitLayout";
                this.WindowEquivalencia.Height = 400;
                this.WindowEquivalencia.Width = 650;
                this.WindowEquivalencia.Hidden = true;
                this.WindowEquivalencia.Border = true;
                this.WindowEquivalencia.Maximized = false;

                var panelPokaYoke = new PPanel();
                panelPokaYoke.ID = "panelEquivalencia";
                panelPokaYoke.Border = false;
                panelPokaYoke.Title = "";
                panelPokaYoke.Layout = "FitLayout";
                panelPokaYoke.Padding = 0;
                this.WindowEquivalencia.ContentControls.Add(panelPokaYoke);

                // This hidden field is later assigned as the grid's HiddenPreFilters holder.
                HiddenConsultaEquivalencia = new PHidden();
                HiddenConsultaEquivalencia.ID = "gridConsultaEquivalenciaHiddenPreFilters";
                panelPokaYoke.ContentControls.Add(HiddenConsultaEquivalencia);

                this.UcConsultaEquivalencia = new UcConsulta();
                this.UcConsultaEquivalencia.ID = "gridConsultaEquivalencia";
                this.UcConsultaEquivalencia.IsHideStrip = true;
                panelPokaYoke.ContentControls.Add(this.UcConsultaEquivalencia);

                pnlGenerico.ContentControls.Add(this.WindowEquivalencia);

                #endregion Inicialização

                // Grid preparation, filter preparation and prefilter wiring are set after the
                // controls are added to the window.
                this.UcConsultaEquivalencia.GridPanel.PrepareGrid += new ConsultaEventHandler(UcConsultaEquivalencia_PrepareGrid);
                this.UcConsultaEquivalencia.GridPanel.PrepareGridFilters += new Action(UcConsultaEquivalencia_PrepareGridFilters);
                this.UcConsultaEquivalencia.GridPanel.HiddenPreFilters = HiddenConsultaEquivalencia;

                // The client Before script runs checkOrigem with the origin field's client id; in
                // Ext.Net a false return cancels the server DblClick call, and Complete runs
                // unblockScreen afterwards.
                this.UcConsultaEquivalencia.GridPanel.DirectEvents.DblClick.Before += "return checkOrigem(" + HiddenOrigemEquivalencia.ClientID + ", 'origemWindow');";
                this.UcConsultaEquivalencia.GridPanel.DirectEvents.DblClick.Event += new ComponentDirectEvent.DirectEventHandler(UcConsultaEquivalencia_DblClick);
                this.UcConsultaEquivalencia.GridPanel.DirectEvents.DblClick.Complete += "unblockScreen();";
                // Pagination is turned off, so the lookup grid shows its results without paging.
                this.UcConsultaEquivalencia.GridPanel.HasPagination = false;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        private void UcConsultaEquivalencia_DblClick(object sender, DirectEventArgs e)
        {
            // Acts only when the origin field holds ORIGEM_WINDOW; a null value is checked first
            // so ToString is never called on null, and any other origin does nothing.
            if (HiddenOrigemEquivalencia.StatelessValue != null && HiddenOrigemEquivalencia.StatelessValue.ToString() == ORIGEM_WINDOW)
            {
                // The entity manager is disposed when the using block ends, including on the early
                // return and after a caught error.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        ProdutoEmbalagemVO produtoEmbalagem = new ProdutoEmbalagemVO();
                        // Only the Id of the selected package row is read; null means no row was
                        // selected.
                        produtoEmbalagem = this.UcConsultaEquivalencia.GetSelectedEntity<ProdutoEmbalagemVO>(ExpressionList.New(() => produtoEmbalagem.Id));
                        if (produtoEmbalagem == null)
                        {
                            ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
                            return;
                        }

                        // The valid price table and the logged company both narrow the view query,
                        // so the same package can give different rows per company or price table.
                        TabelaPrecoVO tabelaPreco = GetTabelaPrecoValida(TabelaPrecoIdExpressionList);
                        EmpresaVO empresa = this.Page.GetEmpresaLogada();

                        var produtoConsultaVW = new ProdutoConsultaVW();
                        // Fetches the product view row for this company, price table and package
                        // with the grid-oriented expression list.
                        var row = em.GetEntityByCriteria(produtoConsultaVW,
                                           AtendimentoBusiness.ProdutoConsultaGradeExpressionList,
                                           DetachedCriteria.New(() => produtoConsultaVW.Empresa.Id == empresa.Id,
                                                                () => produtoConsultaVW.TabelaPreco.Id == tabelaPreco.Id,
                                                                () => produtoConsultaVW.ProdutoEmbalagem.Id == produtoEmbalagem.Id));

                        // The row is pushed into the product search field as if the user had
                        // searched it, then the window is hidden.
                        txtProdutoConsulta.SearchEntity<ProdutoConsultaVW>(row);

                        this.WindowEquivalencia.Hide();
                    }
                    catch (Exception ex)
                    {
                        ControlUtils.ShowNotificationError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// A null record throws ArgumentNullException named by the ATENDIMENTO constant.
        /// </summary>
        public void VerificarBotoesOrdemServico(AtendimentoVO atendimento)
        {
            if (atendimento == null)
            {
                throw new ArgumentNullException(ATENDIMENTO);
            }

            // For any type other than OrdemServico only the release and conclude buttons are
            // hidden; the other buttons keep their state.
            if (atendimento.Tipo != AtendimentoTipoEnum.OrdemServico)
            {
                // Each visibility change is sent to the browser as a script that runs after 200 ms
                // through setTimeout.
                ControlUtils.Call("setTimeout(function() { " + this.btnLiberar.ClientID + ".hide(); }, 200);");
                ControlUtils.Call("setTimeout(function() { " + this.btnConcluir.ClientID + ".hide(); }, 200);");
            }
            else
            {
                // For service orders the opening print button is always shown and enabled,
                // whatever the states below.
                ControlUtils.Call("setTimeout(function() { " + this.btnImprimirAbertura.ClientID + ".show(); " + this.btnImprimirAbertura.ClientID + ".enable(); }, 200);");

                // While the record is open the condicional button is hidden and the order state
                // picks the buttons: Aberto shows release only, Liberado shows conclude only,
                // Concluido shows neither; any other order state changes nothing more.
                if (atendimento.Estado == AtendimentoEstadoEnum.Aberto)
                {
                    ControlUtils.Call("setTimeout(function() { " + this.btnCondicional.ClientID + ".hide(); }, 200);");

                    if (atendimento.OrdemServicoEstado == OrdemServicoEstadoEnum.Aberto)
                    {
                        ControlUtils.Call("setTimeout(function() { " + this.btnLiberar.ClientID + ".show(); }, 200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnConcluir.ClientID + ".hide(); }, 200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnPreVenda.ClientID + ".hide(); },200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnPedidoVenda.ClientID + ".hide(); },200);");
                    }
                    else if (atendimento.OrdemServicoEstado == OrdemServicoEstadoEnum.Liberado)
                    {
                        ControlUtils.Call("setTimeout(function() { " + this.btnLiberar.ClientID + ".hide(); }, 200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnConcluir.ClientID + ".show(); }, 200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnPreVenda.ClientID + ".hide(); },200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnPedidoVenda.ClientID + ".hide(); },200);");
                    }
                    else if (atendimento.OrdemServicoEstado == OrdemServicoEstadoEnum.Concluido)
                    {
                        ControlUtils.Call("setTimeout(function() { " + this.btnLiberar.ClientID + ".hide(); }, 200);");
                        ControlUtils.Call("setTimeout(function() { " + this.btnConcluir.ClientID + ".hide(); }, 200);");

                        // For a concluded order the company preference chooses which sales button
                        // appears: PedidoVenda when finishing the sale here, otherwise PreVenda.
                        if (PreferenciaEmpresaAtendimentoBusiness.IsFinalizarVendaNoAtendimento(this.Page.GetEmpresaLogada()))
                        {
                            ControlUtils.Call("setTimeout(function() { " + this.btnPedidoVenda.ClientID + ".show(); },200);");
                            ControlUtils.Call("setTimeout(function() { " + this.btnPedidoVenda.ClientID + ".enable(); },200);");
                        }
                        else
                        {
                            ControlUtils.Call("setTimeout(function() { " + this.btnPreVenda.ClientID + ".show(); },200);");
                            ControlUtils.Call("setTimeout(function() { " + this.btnPreVenda.ClientID + ".enable(); },200);");
                        }
                    }
                }
                else
                {
                    // A record that is not open hides release and conclude and leaves the other
                    // buttons untouched.
                    ControlUtils.Call("setTimeout(function() { " + this.btnLiberar.ClientID + ".hide(); }, 200);");
                    ControlUtils.Call("setTimeout(function() { " + this.btnConcluir.ClientID + ".hide(); }, 200);");
                }
            }
        }


        /// <summary>
        /// Callable from client script in the given namespace with a mask shown; a false argument
        /// returns without saving or releasing.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void btnLiberar_click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }
                // The record is saved before the order is released, and the buttons are
                // recalculated only after the release succeeds.
                SaveAtendimento();

                OrdemServicoBusiness.LiberarOrdemServico(this.Atendimento, this.Page.GetUsuarioLogado());

                ControlUtils.ShowNotification("Ordem de serviço liberada.", Icon.Information);

                VerificarBotoesOrdemServico(this.Atendimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Same flow as release, but concludes the order; a failure in any step leaves the buttons
        /// as they were and shows the error.
        /// </summary>
        [DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Atendimento")]
        public void btnConcluir_click(bool value)
        {
            try
            {
                if (!value)
                {
                    return;
                }
                SaveAtendimento();

                OrdemServicoBusiness.ConcluirOrdemServico(this.Atendimento, this.Page.GetUsuarioLogado());

                ControlUtils.ShowNotification("Ordem de serviço confirmado.", Icon.Information);

                VerificarBotoesOrdemServico(this.Atendimento);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Runs two queries on one connection, stock for the grade, company and base package and
        /// tooltip data for the grade and package, then combines the second list into the first and
        /// returns the first.
        /// </summary>
        private IEnumerable<object> gridGrade_OnMergeResult(double gradeId, double produtoEmbalagemBaseId)
        {
            EmpresaVO empresa = this.Page.GetEmpresaLogada();

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                List<object> source = em.Connection.Query(SqlQueryGradeEstoque, new { gradeId, empresaId = empresa.Id, produtoEmbalagemBaseId }).ToList();
                List<object> merge = em.Connection.Query(SqlQueryGradeTooltip, new { gradeId, produtoEmbalagemBaseId }).ToList();

                source.Combine(merge);

                return source;
            }
        }

        /// <summary>
        /// If the user's preference asks for a new record in sequence, a new tab is opened before
        /// the current tab is closed by script.
        /// </summary>
        private void FinalizarOperacao()
        {
            if (PreferenciaUsuarioAtendimentoBusiness.IsAbrirNovoAtendimentoSequencia(PageUtils.GetEmpresaLogada(Page), this.Page.GetUsuarioLogado()))
            {
                var tabId = TabId;

                // The tab id gets the "parent." prefix once, so "tab5" becomes "parent.tab5" and
                // "parent.tab5" is left unchanged.
                if (!tabId.StartsWith("parent."))
                {
                    tabId = "parent." + tabId;
                }

                PelnoDex.Web.Util.Operacoes.Atendimento.AtendimentoUtils.AbrirAbaNovoAtendimento(this.Page, this.Page.GetUsuarioLogado(), tabId);
            }

            // The destroy script is sent whether or not a new tab was opened.
            var method = ControlUtils.GetDestroyParentControl("");

            ControlUtils.Call(method);
        }

        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
            // Clearing the finalization type when the window closes leaves no stale choice for the
            // next finalization attempt.
            this.hiddenTipoFinalizacao.StatelessValue = null;
        }

        /// <summary>
        /// True disables and false enables the customer and address fields together with both
        /// identification buttons.
        /// </summary>
        private void BloquearCliente(bool value)
        {
            txtCliente.Disabled = value;
            txtCpfCnpj.Disabled = value;
            txtCep.Disabled = value;
            txtEndereco.Disabled = value;
            txtNumero.Disabled = value;
            txtComplemento.Disabled = value;
            txtDistrito.Disabled = value;
            txtBairro.Disabled = value;
            txtMunicipio.Disabled = value;
            btnIdentificacaoCliente.Disabled = value;
            btnIdentificarCliente.Disabled = value;
        }

        private void txtCanalVenda_SearchComplete(IEntity entity)
        {
            var atendimento = new AtendimentoVO();
            // Loads the record again from the hidden key with only the channel expression list, so
            // it compares against the stored channel rather than the page's copy.
            atendimento = EntityUtils.GetEntityByCriteria<AtendimentoVO>(atendimento, AtendimentoCanalVendaExpressionList,
                                                                         DetachedCriteria.NewFromKeys(atendimento,
                                                                                                      HiddenAtendimento.StatelessValue.
                                                                                                          FormatString()));
            var canalVenda = (CanalVendaVO)entity;
            // Saves only outside Detalhar mode, with a non-null channel that differs from the
            // stored one; stored 4 and chosen 4 does nothing, while stored 4 and chosen 7 goes on.
            if (OperacaoTipo != OperacaoTipoEnum.Detalhar && canalVenda != null && (atendimento.CanalVenda == null || atendimento.CanalVenda.Id != canalVenda.Id))
            {
                // A channel change on a record that is not open throws instead of saving.
                if (atendimento.Estado != AtendimentoEstadoEnum.Aberto)
                {
                    throw new Exception("Não é possível alterar o canal de vendas de um atendimento que não está aberto.");
                }

                atendimento.CanalVenda = canalVenda;
                // Only the CanalVenda property is written, so other fields of the record are not
                // saved here.
                atendimento.SaveSingleOperation(() => atendimento.CanalVenda);
            }
        }
    }
}

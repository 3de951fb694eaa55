/*
 * Runs a page that lists bank account movements in a grid with a summary of credits, debits and
 * balances, and offers actions on the selected rows. OnInit builds the action menu on every
 * request, and the user's financial preferences decide which items appear. Page_Load hooks this
 * page's callbacks into the consulta grid. consulta_PrepareGridFilters declares the filters, and
 * consulta_OnFillDataComplete reads them back by key to compute the opening balance and the
 * totals. consulta_BeforeFillStore then adds a running balance to each row, starting from that
 * opening balance, which is kept in the saldoAnterior field. Other handlers open related pages in
 * tabs, post reversals and conciliations in transactions, or print a receipt.
 */
#region Usings
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Drawing;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Util;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Sistema.Relatorio;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmMovimentacao : WPGenerica
    {
        #region Properties
        /// <summary>
        /// Hides the inherited Master with a typed cast, so that Page_Load can reach the outer
        /// master page through Master.Master.
        /// </summary>
        public Gui.Master.Pages.WMGenericDefault Master { get { return (Gui.Master.Pages.WMGenericDefault)base.Master; } }
        #endregion
        
        #region Protected Methods
        /// <summary>
        /// Sets up the locking grid view during PreInit, before OnInit builds the menu items that
        /// are added to the consulta grid.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }
        /// <summary>
        /// Builds the grid's action menu. The items are added dynamically, so this runs on every
        /// request, including postbacks, and ASP.NET can therefore find each item and raise its
        /// DirectEvent click handler. Which items appear depends on three preference flags that are
        /// read for the logged-in user and company.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
            // This flag controls the credit and debit inclusion items and the reversal item.
            bool incluirContasReceber = PreferenciaUsuarioFinanceiroBusiness.IsIncluirContasReceber(PageUtils.GetEmpresaLogada(Page), usuario);
            // This flag controls the Editar, Conciliar, OFX conciliation and Rateio items.
            bool editarContasReceber = PreferenciaUsuarioFinanceiroBusiness.IsEditarContasReceber(PageUtils.GetEmpresaLogada(Page), usuario);
            // This flag controls the two transfer items.
            bool realizarTransferenciaFinanceira = PreferenciaUsuarioFinanceiroBusiness.IsRealizarTransferenciaFinanceira(PageUtils.GetEmpresaLogada(Page), usuario);

            // Users with the inclusion permission get two items that open the same inclusion page.
            // The handlers differ only in the IsDebito query value and the tab title.
            if (incluirContasReceber)
            {
                var menuIncluirCredito = new MenuItem();
                menuIncluirCredito.ID = "menuIncluirCredito";
                menuIncluirCredito.Text = "Incluir Crédito";
                menuIncluirCredito.IconCls = "css-class-btnIncluir";
                // A server-side DirectEvent handler, so a click posts back and runs
                // menuIncluirCredito_DirectClick on the server.
                menuIncluirCredito.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluirCredito_DirectClick);
                this.consulta.AddMenuItemAcoes(menuIncluirCredito);

                var menuIncluirDebito = new MenuItem();
                menuIncluirDebito.ID = "menuIncluirDebito";
                menuIncluirDebito.Text = "Incluir Débito";
                menuIncluirDebito.IconCls = "css-class-btnIncluir";
                menuIncluirDebito.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluirDebito_DirectClick);
                this.consulta.AddMenuItemAcoes(menuIncluirDebito);
            }
            // Detalhar is added for every user, regardless of the preference flags.
            var menuDetalhar = new MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuDetalhar);

            // Editing needs the edit permission. The editor is the same page that Detalhar opens,
            // with a different Operacao value in the query string.
            if (editarContasReceber)
            {
                var menuEditar = new MenuItem();
                menuEditar.ID = "btnEditar";
                menuEditar.Text = "Editar";
                menuEditar.IconCls = "css-class-btnEditar";
                menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);
                this.consulta.AddMenuItemAcoes(menuEditar);
            }

            // Both transfer items only open their own pages in a new tab. No data is changed here.
            if (realizarTransferenciaFinanceira)
            {
                var menuTransferirContaBancaria = new MenuItem();
                menuTransferirContaBancaria.ID = "menuTransferirContaBancaria";
                menuTransferirContaBancaria.Text = "Transf. para Conta Bancária";
                menuTransferirContaBancaria.IconCls = "css-class-icon-transferenciaBanco";
                menuTransferirContaBancaria.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuTransferirContaBancaria_DirectClick);
                this.consulta.AddMenuItemAcoes(menuTransferirContaBancaria);

                var menuTransferirTesouraria = new MenuItem();
                menuTransferirTesouraria.ID = "menuTransferirTesouraria";
                menuTransferirTesouraria.Text = "Transf. para Tesouraria";
                menuTransferirTesouraria.IconCls = "css-class-icon-transferenciaTesouraria";
                menuTransferirTesouraria.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuTransferirTesouraria_DirectClick);
                this.consulta.AddMenuItemAcoes(menuTransferirTesouraria);
            }
            // Conciliation is gated by the edit permission, not by a separate flag. The manual
            // item opens windowConciliar, and the OFX item opens another page.
            if (editarContasReceber)
            {
                var menuConciliar = new MenuItem();
                menuConciliar.ID = "menuConciliar";
                menuConciliar.Text = "Conciliar";
                menuConciliar.IconCls = "css-class-icon-Reconciliar";
                menuConciliar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuConciliar_DirectClick);
                this.consulta.AddMenuItemAcoes(menuConciliar);

                var menuConciliarViaArquivoOfx = new MenuItem();
                menuConciliarViaArquivoOfx.ID = "menuConciliarViaArquivoOfx";
                menuConciliarViaArquivoOfx.Text = "Conciliação via Arquivo OFX";
                menuConciliarViaArquivoOfx.IconCls = "css-class-icon-Reconciliar";
                menuConciliarViaArquivoOfx.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuConciliarViaArquivoOfx_DirectClick);
                this.consulta.AddMenuItemAcoes(menuConciliarViaArquivoOfx);
            }
            // Reversal is offered only to users who may also include movements, because the
            // reversal inserts a new movement.
            if (incluirContasReceber)
            {
                var menuEstornarLancamento = new MenuItem();
                menuEstornarLancamento.ID = "menuEstornarLancamento";
                menuEstornarLancamento.Text = "Estornar";
                menuEstornarLancamento.IconCls = "css-class-btnEditar";
                menuEstornarLancamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEstornarLancamento_DirectClick);
                // In raw mode the script is evaluated on the client when the item is clicked. The
                // user's yes or no answer travels as the Confirmacao extra parameter, which
                // menuEstornarLancamento_DirectClick converts with Convert.ToBoolean and uses to
                // stop when the answer is no.
                menuEstornarLancamento.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('Deseja realmente estornar este lançamento?')"), ParameterMode.Raw));
                this.consulta.AddMenuItemAcoes(menuEstornarLancamento);
            }
            
            // Receipt printing is always available. It uses a client-side confirmation instead of
            // a DirectEvent.
            var menuImprimir = new MenuItem();
            menuImprimir.ID = "menuImprimir";
            menuImprimir.Text = "Imprimir Recibo";
            menuImprimir.IconCls = "css-class-icon-print-relatorio";
            // The Yes/No dialog calls the btnImprimirRelatorioMovimentacao direct method with the
            // user's answer as its bool argument.
            menuImprimir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação", "Deseja realmente imprimir a movimentação?", btnImprimirRelatorioMovimentacao);
            this.consulta.AddMenuItemAcoes(menuImprimir);

            if (editarContasReceber)
            {
                var menuRateio = new MenuItem();
                menuRateio.ID = "menuRateio";
                menuRateio.Text = "Rateio";
                menuRateio.IconCls = "css-class-icon-Rateio";
                menuRateio.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuRateio_DirectClick);
                this.consulta.AddMenuItemAcoes(menuRateio);
            }

            this.consulta.SetMenuUpload();

            // These are the two buttons of the conciliation window declared in the markup. They
            // are wired here, together with the menu, on every request.
            this.btnConfirmarConciliar.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnConfirmarConciliar_DirectClick);
            this.btnCancelarConciliar.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnCancelarConciliar_DirectClick);
        }

        /// <summary>
        /// This method is exposed to the client as a direct method under this namespace, so the
        /// confirmation dialog from OnInit can call it with the user's answer. ShowMask shows a
        /// loading mask while it runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContaBancaria", ShowMask = true)]
        public void btnImprimirRelatorioMovimentacao(bool result)
        {
            try
            {
                // A "no" answer in the confirmation dialog ends the call without loading anything.
                if (!result)
                {
                    return;
                }

                // SelectedIndex is negative when no row is selected. With several rows selected,
                // only the row that SelectedRecordID reports is printed.
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var movimentacao = new ContaBancariaMovimentacaoEspecieVO();
                // Only the Id and the company id of the operation are loaded, because these are
                // the two values ImprimirRecibo puts into the report parameters.
                var movimentacaoImpressao = movimentacao.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(
                    ExpressionList.New(
                        () => movimentacao.Id,
                        () => movimentacao.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, rowSelectionModel.SelectedRecordID)
                );

                ImprimirRecibo(movimentacaoImpressao);
            }
            catch (Exception ex)
            {
                // Any failure, including a missing record, is shown as an error notification and
                // not rethrown.
                ControlUtils.ShowNotificationError(ex.Message, null);
            }
        }

        /// <summary>
        /// Supplies the operation of the single selected movement to the consulta control, which
        /// receives this method through its GetOperacaoVO delegate in Page_Load. On any problem it
        /// shows the message and returns null, so callers must handle null.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            OperacaoVO operacao;

            try
            {
                // Exactly one row must be selected. Zero rows or two or more rows both fail here,
                // with the same message.
                if (!(this.consulta.GetSelectedCount == 1))
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");

                var idSelecionado = this.consulta.GetSelectedId;

                if (idSelecionado == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var movimentacao = new ContaBancariaMovimentacaoEspecieVO();
                // Only the Operacao reference is loaded from the movement, and that reference is
                // what the method returns.
                movimentacao = movimentacao.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(
                    ExpressionList.New(
                        () => movimentacao.Operacao),
                    DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(movimentacao, idSelecionado)
                );

                operacao = movimentacao.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                operacao = null;
            }

            return operacao;
        }
        
        /// <summary>
        /// Opens the bank-to-bank transfer page in a new tab of the consulta tab panel. TabId and
        /// GridId are passed in the URL, so the opened page can refer back to this tab and grid.
        /// </summary>
        private void menuTransferirContaBancaria_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The page is looked up by its application-relative path in Repository.Paginas, so
                // moving or renaming that .aspx file requires changing this key.
                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmTransferenciaContaBancariaParaContaBancaria.aspx"];

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, pagina.TituloPage, this.Page,
                    pagina.Url + "?TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" +
                    this.consulta.GridPanel.ClientID, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reverses a manually included movement by inserting an opposite movement and copying its
        /// cost center split, both inside one transaction, and then reloads the grid.
        /// </summary>
        private void menuEstornarLancamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (!confirmacao)
                    return;

                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Checks that at least one row is selected. GetSelectedEntity then loads a single
                // selected entity.
                if (rowSelectionModel.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var movimentacaoOriginal = new ContaBancariaMovimentacaoEspecieVO();
                // Loads every field the reversal needs: the company, the financial record with its
                // company, the amounts, the person, the account, the cost center, the document
                // number and both operation links. The rateio copy below works from this same
                // loaded instance.
                movimentacaoOriginal = consulta.GetSelectedEntity<ContaBancariaMovimentacaoEspecieVO>(ExpressionList.New(
                       () => movimentacaoOriginal.Empresa.Id,
                       () => movimentacaoOriginal.RegistroFinanceiro.Id,
                       () => movimentacaoOriginal.RegistroFinanceiro.Empresa.Id,
                       () => movimentacaoOriginal.Credito,
                       () => movimentacaoOriginal.Debito,
                       () => movimentacaoOriginal.Observacao,
                       () => movimentacaoOriginal.Pessoa.Id,
                       () => movimentacaoOriginal.ContaBancaria.Id,
                       () => movimentacaoOriginal.CentroCusto.Id,
                       () => movimentacaoOriginal.NumeroDocumento,
                       () => movimentacaoOriginal.OperacaoPagamento.Id,
                       () => movimentacaoOriginal.OperacaoRecebimento.Id));

                // Reversal is refused unless ContaBancariaBusiness.IsInclusaoManual says the
                // movement was entered manually. The exception message is shown by the outer
                // catch.
                bool isInclusaoManual = ContaBancariaBusiness.IsInclusaoManual(movimentacaoOriginal);
                if (!isInclusaoManual) throw new Exception("É possível estornar apenas inclusões em conta bancárias lançadas manualmente.");

                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                // The sign of the reversal amount depends on the original movement. A credit of
                // 150 gives -150, a debit of 80 gives 80, and if neither amount is positive the
                // value stays 0. Credit is checked first, so a movement with both amounts positive
                // reverses only its credit.
                decimal valor = 0;
                if (movimentacaoOriginal.Credito > 0)
                {
                    valor = (movimentacaoOriginal.Credito * -1);
                }
                else if (movimentacaoOriginal.Debito > 0)
                {
                    valor = movimentacaoOriginal.Debito;
                }

                // The original observation is kept and " - Estorno" is appended to it, which marks
                // the new row in the grid.
                var observacao = movimentacaoOriginal.Observacao + " - Estorno";

                // The insert and the rateio copy share one manager and one transaction. If either
                // fails, the rollback undoes both and the exception is rethrown, so the outer
                // catch shows it and the grid is not reloaded.
                using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        manager.BeginTransaction();

                        var estorno = ContaBancariaBusiness.InserirMovimentacaoEspecie(manager, movimentacaoOriginal.Empresa, usuario,
                                                                null, movimentacaoOriginal.Pessoa, movimentacaoOriginal.ContaBancaria,
                                                                valor, movimentacaoOriginal.CentroCusto, observacao, movimentacaoOriginal.NumeroDocumento, true, null);

                        // Copiar rateio
                        CentroCustoRateioBusiness.GerarRateioRegistroFinanceiroContraPartida(manager, usuario, movimentacaoOriginal, estorno);

                        // The commit happens only after the rateio has been copied onto the new
                        // movement.
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // The grid is reloaded so the new reversal row appears and the totals and running
                // balances are recalculated.
                this.consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Marks every selected movement as conciliated with the extract date typed in the
        /// conciliation window. All rows are saved in one transaction, so either every row is
        /// updated or none is.
        /// </summary>
        private void btnConfirmarConciliar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The date may be empty. In that case every selected row gets IsConciliado false
                // and a null DataExtrato.
                var dataConciliado = txtDataExtratoConciliado.GetDateTime();
                var rowSelectionModel = consulta.GridPanel.RowSelecionModel;
                var conciliacoes = new List<ContaBancariaMovimentacaoEspecieVO>();

                // Each selected record id is loaded as an entity that holds only its Id, which is
                // enough for the partial save below.
                foreach (var row in rowSelectionModel.SelectedRows)
                {
                    var key = row.RecordID;
                    var parcela = new ContaBancariaMovimentacaoEspecieVO();
                    parcela = parcela.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(
                        ExpressionList.New(
                            () => parcela.Id),
                        DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(parcela, key)
                    );
                    conciliacoes.Add(parcela);
                }

                // An empty selection is reported through the thrown exception, which the catch
                // below shows as a message box.
                if (conciliacoes.Count > 0)
                {
                    using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                    {
                        try
                        {
                            manager.BeginTransaction();

                            foreach(var movimentacao in conciliacoes)
                            {
                                // DataConciliado is always today's date, the day the user
                                // confirmed, whatever date was typed as the extract date.
                                movimentacao.DataConciliado = DateTime.Now.Date;
                                movimentacao.DataExtrato = dataConciliado;
                                movimentacao.IsConciliado = dataConciliado.HasValue;

                                // Only the three listed properties are written, so the other
                                // columns of the movement stay as they are.
                                manager.Save(movimentacao, () => movimentacao.DataConciliado, () => movimentacao.DataExtrato, () => movimentacao.IsConciliado);
                            }

                            manager.CommitTransaction();
                        }
                        catch (Exception)
                        {
                            // Rolls back every row saved so far and rethrows. The catch at the end
                            // of the method shows the message in a message box, and the window
                            // stays open because Hide is skipped.
                            manager.RollbackTransaction();
                            throw;
                        }
                    }
                    // The success message and the closing of the window happen only after the
                    // commit. The grid is not reloaded here.
                    ControlUtils.ShowMessageBox("Conciliação realizada com sucesso.");
                    this.windowConciliar.Hide();
                }
                else
                {
                    throw new Exception("Nenhuma movimentação selecionada.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Closes the conciliation window without saving anything.
        /// </summary>
        private void btnCancelarConciliar_DirectClick(object sender, DirectEventArgs e)
        {
            this.windowConciliar.Hide();
        }

        /// <summary>
        /// Only shows the window. The save happens in btnConfirmarConciliar_DirectClick and uses
        /// the rows that are selected when the user confirms.
        /// </summary>
        private void menuConciliar_DirectClick(object sender, DirectEventArgs e)
        {
            windowConciliar.Show();
        }

        /// <summary>
        /// Opens the inclusion page in a new tab with IsDebito=false. The page's own id and the tab
        /// and grid ids go in the query string.
        /// </summary>
        protected void menuIncluirCredito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmInclusaoContaBancaria.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Inclusão Crédito", this.Page,
                pagina.Url + "?IsDebito=false&PageId=" + pagina.Id + "&TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" +
                this.consulta.GridPanel.ClientID, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as menuIncluirCredito_DirectClick, but passes IsDebito=true and uses a
        /// different tab title.
        /// </summary>
        protected void menuIncluirDebito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmInclusaoContaBancaria.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Inclusão Débito", this.Page,
                pagina.Url + "?IsDebito=true&PageId=" + pagina.Id + "&TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" +
                this.consulta.GridPanel.ClientID, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Opens the transfer-to-treasury page in a new tab, titled with that page's TituloPage.
        /// </summary>
        private void menuTransferirTesouraria_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmTransferenciaContaBancariaParaTesouraria.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, pagina.TituloPage, this.Page,
                    pagina.Url + "?TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" + this.consulta.GridPanel.ClientID, true);            
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the movement detail page in edit mode for the selected row. The key comes from
        /// consulta.GetSelectedId and the mode from OperacaoTipoEnum.Editar.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                // Concatenating the enum puts its name into the query string, so the target page
                // receives the member name rather than a number.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar", this.Page,
                    pagina.Url + "?TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" + this.consulta.GridPanel.ClientID + "&EntityPrimaryKey=" + this.consulta.GetSelectedId + "&Operacao=" + OperacaoTipoEnum.Editar, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Does the same as menuEditar_DirectClick, but opens the page in Detalhar mode.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmDetalharMovimentacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Detalhar", this.Page,
                    pagina.Url + "?TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" + this.consulta.GridPanel.ClientID + "&EntityPrimaryKey=" + this.consulta.GetSelectedId + "&Operacao=" + OperacaoTipoEnum.Detalhar, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the cost center split control for one selected movement, passing along its
        /// financial record and its balance.
        /// </summary>
        private void menuRateio_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Unlike Editar and Detalhar, this handler requires exactly one selected row, not
                // at least one.
                if (rowSelectionModel.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var key = consulta.GetSelectedId;

                var contaBancariaMovimentacao = new ContaBancariaMovimentacaoEspecieVO();
                // Loads the keys of the linked financial record and the amounts. Saldo is then
                // passed to the split control as the amount to split.
                contaBancariaMovimentacao = contaBancariaMovimentacao.GetEntityByCriteria<ContaBancariaMovimentacaoEspecieVO>(
                    ExpressionList.New(
                        () => contaBancariaMovimentacao.RegistroFinanceiro.Id,
                        () => contaBancariaMovimentacao.RegistroFinanceiro.Empresa.Id,
                        () => contaBancariaMovimentacao.Debito,
                        () => contaBancariaMovimentacao.Credito,
                        () => contaBancariaMovimentacao.Saldo),
                    DetachedCriteria.NewFromKeys<ContaBancariaMovimentacaoEspecieVO>(contaBancariaMovimentacao, key)
                );
                
                var registroFinanceiro = new RegistroFinanceiroVO();
                // The financial record is read again by its id and company, as a separate
                // RegistroFinanceiroVO, which is the object handed to ucCentroCustoRateio.Open.
                registroFinanceiro = registroFinanceiro.GetEntityByCriteria<RegistroFinanceiroVO>(
                    ExpressionList.New(
                        () => registroFinanceiro.Id,
                        () => registroFinanceiro.Empresa.Id),
                    DetachedCriteria.New(
                        () => registroFinanceiro.Id == contaBancariaMovimentacao.RegistroFinanceiro.Id,
                        () => registroFinanceiro.Empresa.Id == contaBancariaMovimentacao.RegistroFinanceiro.Empresa.Id
                    )
                );

                ucCentroCustoRateio.Open(contaBancariaMovimentacao.Titulo, registroFinanceiro, contaBancariaMovimentacao.Saldo, contaBancariaMovimentacao.IsRateavel, contaBancariaMovimentacao.MensagemIsNotRateavel, null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the OFX file conciliation page in a new tab. The conciliation itself is done on
        /// that page.
        /// </summary>
        private void MenuConciliarViaArquivoOfx_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO pagina = Repository.Paginas["~/Operacoes/Financeiro/ContaBancaria/FrmConciliacaoViaOfx.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, pagina.TituloPage, this.Page,
                    pagina.Url + "?TabId=" + this.consulta.TabPanel.ClientID + "&GridId=" +
                    this.consulta.GridPanel.ClientID, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Protected And Overridden Methods
        /// <summary>
        /// Hooks this page's callbacks into the consulta control on every request, so that the
        /// control can call them while it prepares the grid, builds its filters and loads data.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // Gives the grid control the outer master page, reached through the typed Master
                // property.
                this.consulta.Master = Master.Master;
                this.consulta.PrepareGrid += new ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.FillDataComplete += consulta_OnFillDataComplete;
                // BeforeFillStore runs CalcularSaldoAcumulado on the loaded list, and
                // FillDataComplete computes saldoAnterior and the summary labels. The two share
                // the saldoAnterior field.
                this.consulta.BeforeFillStore += consulta_BeforeFillStore;
                this.consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);
                this.consulta.GetOperacaoVO = GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Métodos Private

        /// <summary>
        /// Fills the summary labels after a search. The opening balance comes from the filters, and
        /// the period totals come from the grid's own criteria. Each label turns red when its value
        /// is negative and blue otherwise.
        /// </summary>
        void consulta_OnFillDataComplete(DetachedCriteria criteria)
        {
            // The keys "Conciliado", "Empresa", "Conta", "Data" and "DataExtrato" must match the
            // keys given in consulta_PrepareGridFilters, or the lookups below find no filter
            // value.
            var conciliado = this.consulta.GridPanel.GetFilterValue<bool?>("Conciliado");
            
            EmpresaVO empresa = null;
            // When no company filter is set, empresa stays null and is passed as null to the
            // balance queries.
            var idEmpresa = this.consulta.GridPanel.GetFilterValue<double?>("Empresa");
            if (idEmpresa.HasValue)
            {
                empresa = new EmpresaVO();
                empresa.Id = idEmpresa;
            }

            // A non-nullable read, so an unset account filter is treated as 0 and leaves conta
            // null. The account is built from its id and marked loaded, which avoids a fetch.
            var idConta = this.consulta.GridPanel.GetFilterValue<double>("Conta");
            FinanceiroContaBancariaVO conta = null;
            if (idConta != 0)
            {
                conta = new FinanceiroContaBancariaVO();
                conta.SetEntityId(idConta);
                conta.MakeLoaded();
            }

            // The value is reset before each recalculation, so a failed balance query or a search
            // with no date filter shows 0, not the previous search's value.
            saldoAnterior = 0;
            try
            {
                var filtroInicial = this.consulta.GridPanel.GetFilterValue<DateTime?>("Data");

                var dataExtrato = this.consulta.GridPanel.GetFilterValue<DateTime?>("DataExtrato");
                // The extract date filter takes precedence over the movement date. The opening
                // balance is the balance up to the day before the filter's value, restricted to
                // the chosen conciliation state. When the filter starts on day D, the query is up
                // to D minus one day.
                if (dataExtrato.HasValue)
                {
                    saldoAnterior = ContaBancariaBusiness.GetSaldo(new DetachedCriteria(), empresa, conta, null, dataExtrato.ToDateTime().AddDays(-1), conciliado);
                }
                else
                {
                    // Without an extract date, the opening balance is the balance up to the day
                    // before the movement date filter, without the conciliation restriction. If
                    // neither date is set, it stays 0.
                    if (filtroInicial != null)
                    {
                        saldoAnterior = ContaBancariaBusiness.GetSaldo(new DetachedCriteria(), empresa, conta, filtroInicial.ToDateTime().AddDays(-1));
                    } 
                }
            }
            catch
            {
                // Any error in the balance query is swallowed, and the opening balance shows as 0.
                saldoAnterior = 0;
            }

            // The totals use the same criteria as the grid search, so they cover every row that
            // matches the filters.
            decimal totalCredito = ContaBancariaBusiness.GetTotalCredito(criteria);
            decimal totalDebito = ContaBancariaBusiness.GetTotalDebito(criteria);
            // The period balance is credits minus debits. With saldoAnterior 1000, credits 300 and
            // debits 500, the period shows -200 in red and the final balance shows 800 in blue.
            decimal saldo = totalCredito - totalDebito;

            lblCredito.Text = totalCredito.FormatNumber(2, 0, true);
            lblDebito.Text = totalDebito.FormatNumber(2, 0, true);
            lblSaldoAnterior.Text = saldoAnterior.FormatNumber(2, 0, true);
            lblSaldoPeriodo.Text = saldo.FormatNumber(2, 0, true);
            lblSaldo.Text = (saldoAnterior + saldo).FormatNumber(2, 0, true);

            // The sign is read back from the formatted text through a PT-BR decimal parse. The
            // final balance below is instead tested on the decimal sum directly.
            if (lblSaldoPeriodo.Text.ToDecimalPTBR() < 0)
            {
                lblSaldoPeriodo.RemoveClass("css-class-TextBlue12pxBold");
                lblSaldoPeriodo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                lblSaldoPeriodo.RemoveClass("css-class-TextRed12pxBold");
                lblSaldoPeriodo.AddClass("css-class-TextBlue12pxBold");
            }

            // The opening balance label follows the same rule: red when negative, blue otherwise.
            if (lblSaldoAnterior.Text.ToDecimalPTBR() < 0)
            {
                lblSaldoAnterior.RemoveClass("css-class-TextBlue12pxBold");
                lblSaldoAnterior.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                lblSaldoAnterior.RemoveClass("css-class-TextRed12pxBold");
                lblSaldoAnterior.AddClass("css-class-TextBlue12pxBold");
            }

            // The final balance is saldoAnterior plus the period balance, the same sum shown in
            // lblSaldo.
            if ((saldoAnterior + saldo) < 0)
            {
                lblSaldo.RemoveClass("css-class-TextBlue12pxBold");
                lblSaldo.AddClass("css-class-TextRed12pxBold");
            }
            else
            {
                lblSaldo.RemoveClass("css-class-TextRed12pxBold");
                lblSaldo.AddClass("css-class-TextBlue12pxBold");
            }

        }

        /// <summary>
        /// Declares the grid's search filters on the movement view. The last argument of several
        /// filters is the key that consulta_OnFillDataComplete uses to read the value back.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            ContaBancariaMovimentacaoEspecieVW entityInstance = new ContaBancariaMovimentacaoEspecieVW();

            this.consulta.GridPanel.InitFilters(entityInstance);

            // The company filter is added first. Its key "Empresa" feeds the company used in the
            // balance queries.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.ContaBancaria, "Conta Bancária", true, null, "Conta");

            // Campos do filtro
            this.consulta.GridPanel.AddFilter(() => entityInstance.CentroCusto, "Centro de Custo", true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Observacao, "Observação", true);
            // The movement date is a Between filter whose default value is today's date, so the
            // first search covers today unless the user changes it.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Data, Veltatec.Data.Framework.Enum.OperatorEnum.Between, "Data", false, new object[] { DateTime.Now.Date }, "Data");
            // The extract date is a Between filter with no default. When set, it overrides "Data"
            // for the opening balance.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataExtrato, Veltatec.Data.Framework.Enum.OperatorEnum.Between, "Dt. Extrato", false, null, "DataExtrato");
            // The conciliation state filter is passed to the balance query only when an extract
            // date is also set.
            this.consulta.GridPanel.AddFilter(() => entityInstance.IsConciliado, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Conciliado?", false, null, "Conciliado");
        }

        /// <summary>
        /// Configures the grid when consulta raises PrepareGrid: the entity view, the title,
        /// paging, selection, the default order and the columns.
        /// </summary>
        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            ContaBancariaMovimentacaoEspecieVW entityInstance = new ContaBancariaMovimentacaoEspecieVW();

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.Title = "Movimentação de Conta Bancárias";
            // The store does not load on page open, so data appears only after the user searches.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // Up to 1000 rows per page. The running balance is computed over each loaded list,
            // starting again from saldoAnterior.
            args.GridPanel.PageSize = 1000;

            // Rows are ordered by Id by default. CalcularSaldoAcumulado accumulates in the order
            // of the list it receives.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(
                () => entityInstance.Id);

            // Checkbox selection allows several rows for conciliation. Other actions check the
            // selection count themselves.
            args.GridPanel.RowSelecionModel = new CheckboxSelectionModel()
            {
                HideCheckAll = false,
            };

            // Shows a camera icon when the row has an attachment, and nothing when PrimeiroAnexo
            // is null.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });
            // This column binds the whole entity, so ContaBancariaBusiness.IsDebitoByEntity can
            // choose between a red circle and a blue circle for each row.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }, new ImageRenderer() { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() }, ContaBancariaBusiness.IsDebitoByEntity) });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Fixed = true, Width = 60, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Operacao.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Right, Header = "Empresa", Width = 75, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ContaBancaria.Id, new ColumnMetaData() { Sortable = true, Header = "Conta", Fixed = true, Width = 50, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Data, new ColumnMetaData() { Sortable = true, Header = "Data", Fixed = true, Width = 80, Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataExtrato, new ColumnMetaData() { Sortable = true, Header = "Dt.Extrato", Fixed = true, Width = 80, Renderer = new DateRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Observacao, new ColumnMetaData() { Header = "Observação", Width = 300, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Debito, new ColumnMetaData() { Alignment = Ext.Net.Alignment.Right, Header = "Débito", Width = 100, Renderer = new CustomTextRenderer() { TextRenderer = new DoubleRenderer(), Color = ColorTranslator.FromHtml("#CC3333") } });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Credito, new ColumnMetaData() { Alignment = Ext.Net.Alignment.Right, Width = 100, Header = "Crédito", Renderer = new CustomTextRenderer() { TextRenderer = new DoubleRenderer(), Color = ColorTranslator.FromHtml("#3366CC") } });
            // The value comes from CalcularSaldoAcumulado, not from the query, so sorting is
            // disabled. The renderer colours it blue or red according to
            // ContaBancariaBusiness.IsDebito.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.SaldoAcumulado, new ColumnMetaData() { Alignment = Ext.Net.Alignment.Right, Sortable = false, Width = 100, Header = "Saldo", Renderer = new ConditionalRenderer(new CustomTextRenderer() { TextRenderer = new DoubleRenderer(), Color = ColorTranslator.FromHtml("#3366CC") }, new CustomTextRenderer() { TextRenderer = new DoubleRenderer(), Color = ColorTranslator.FromHtml("#CC3333") }, ContaBancariaBusiness.IsDebito) });
            // A hidden column for Saldo, the per-row amount that CalcularSaldoAcumulado adds up.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Saldo, new ColumnMetaData() { Alignment = Ext.Net.Alignment.Right, Width = 100, Header = "Saldo", Hidden = true, Renderer = new DoubleRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.CentroCusto.Descricao, new ColumnMetaData() { Sortable = true, Header = "Centro de Custo", Width = 150 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NumeroDocumento, new ColumnMetaData() { Sortable = true, Header = "Nr. Documento", Width = 120 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Hora, new ColumnMetaData() { Sortable = true, Header = "Hora", Fixed = true, Width = 70, Renderer = new TimeRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.NumeroReferenciaOfx, new ColumnMetaData() { Sortable = true, Header = "Referência OFX", Width = 130 });
            // A split icon appears when PossuiRateio is not null, and an empty cell otherwise.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PossuiRateio, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Rateio", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });

            // The browser page title is set to the same text as the grid title.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Runs before the loaded rows are placed in the store, so the computed SaldoAcumulado
        /// values are included in what the grid shows.
        /// </summary>
        void consulta_BeforeFillStore(IList<IEntity> list)
        {
            CalcularSaldoAcumulado(list);
        }

        /// <summary>
        /// Writes a running balance onto each loaded movement in list order, starting from
        /// saldoAnterior. With saldoAnterior 100 and rows whose Saldo is 50 and then -30, the rows
        /// get 150 and 120.
        /// </summary>
        void CalcularSaldoAcumulado(IList<IEntity> movimentacaoList)
        {
            // An empty list is left untouched.
            if (movimentacaoList.Count > 0)
            {
                // The start value is whatever saldoAnterior holds at this moment. Only
                // consulta_OnFillDataComplete and the field's initializer ever set that field.
                decimal saldoAcumulado = saldoAnterior;

                foreach (IEntity entity in movimentacaoList)
                {
                    // Each entity is cast directly, so an item of another type throws an
                    // InvalidCastException.
                    ContaBancariaMovimentacaoEspecieVO movimentacao = (ContaBancariaMovimentacaoEspecieVO)entity;

                    saldoAcumulado += movimentacao.Saldo;

                    movimentacao.SaldoAcumulado = saldoAcumulado;
                }
            }
        }

        /// <summary>
        /// Opens the movement receipt report in a new tab, filtered by the company and the movement
        /// id. A null movement is ignored.
        /// </summary>
        public void ImprimirRecibo(ContaBancariaMovimentacaoEspecieVO reciboImpressao)
        {
            if(reciboImpressao == null) 
                return;

            var parameters = new Dictionary<string, ParameterItem>();
            // Both report parameters are declared as strings and hold the ids formatted as
            // integers.
            parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(string).ToString(), Value = reciboImpressao.Operacao.Empresa.Id.FormatInteger() });
            parameters.Add("cContaBancariaMovimentacaoEspecie", new ParameterItem() { Type = typeof(string).ToString(), Value = reciboImpressao.Id.FormatInteger() });
            
            var relatorio = ContaBancariaBusiness.GetMovimentacaoReciboReport();

            // The tab title includes the movement id, so receipts for different movements open in
            // separately titled tabs.
            ReportUtils.PrintReportTab(this.Page, this.consulta.TabPanel.ClientID, "Recibo - " + reciboImpressao.Id, relatorio, parameters);
        }

        #endregion

        #region Private Fields
        /// <summary>
        /// The opening balance of the current search. consulta_OnFillDataComplete writes it and
        /// CalcularSaldoAcumulado reads it. It belongs to the page instance, so a new request
        /// starts it at 0 again.
        /// </summary>
        private decimal saldoAnterior = 0;

        #endregion

    }
}

/*
 * Code-behind for a grid page that lists treasury cash movements and shows credit, debit and
 * balance totals for the current search. OnInit builds the grid's action menu from the logged
 * user's financial preferences, and Page_Load wires the consulta grid's events to this class's
 * handlers. When a search runs, consulta_OnFillDataComplete stores the balance before the Data
 * filter in saldoAnterior and fills the summary labels. CalcularSaldoAcumulado, through
 * consulta_BeforeFillStore, starts from whatever saldoAnterior holds at that moment to fill each
 * row's running balance. The menu handlers open other pages in tabs of the consulta tab panel,
 * passing TabId and GridId so those pages can refer back to this grid.
 */
#region

using System;
using System.Drawing;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Data.Framework.Manager;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System.Collections.Generic;
using Veltatec.Base.Utils;
using PelnoDex.Business.Reports;
using Veltatec.Data.Framework;

#endregion

namespace PelnoDex.Web.Operacoes.Financeiro.Tesouraria
{
    /// <summary>
    /// Both overrides below call the WPGenerica base first and only then add this page's menus and
    /// grid handlers.
    /// </summary>
    public class FrmMovimentacao : WPGenerica
    {
        #region Variáveis

        /// <summary>
        /// Opened by menuRateio_DirectClick with the selected movement's title, financial record
        /// and balance.
        /// </summary>
        protected UcCentroCustoRateio ucCentroCustoRateio;
        protected BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInformacoes;
        protected ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel1;
        /// <summary>
        /// lblCredito, lblDebito, lblSaldoAnterior, lblSaldoPeriodo and lblSaldo are written only
        /// in consulta_OnFillDataComplete, once per grid fill.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCredito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PImage PImage2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDebito;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoAnterior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldoPeriodo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel PLabel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblSaldo;

        /// <summary>
        /// Balance at the day before the Data filter, set in consulta_OnFillDataComplete (zero if
        /// that lookup throws) and used as the starting value of the running balance in
        /// CalcularSaldoAcumulado.
        /// </summary>
        private decimal saldoAnterior;

        #endregion

        #region Métodos

        /// <summary>
        /// Items are added to the consulta actions menu in the order created here: Detalhar and
        /// Imprimir Recibo are always present, while the include, edit, rateio and transfer items
        /// depend on the three preferences read below.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

            // Each preference is read for the logged company and user; the two include items share
            // incluirContasReceber, and Editar and Rateio share editarContasReceber.
            bool incluirContasReceber = PreferenciaUsuarioFinanceiroBusiness.IsIncluirContasReceber(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            bool editarContasReceber = PreferenciaUsuarioFinanceiroBusiness.IsEditarContasReceber(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
            bool realizarTransferenciaFinanceira = PreferenciaUsuarioFinanceiroBusiness.IsRealizarTransferenciaFinanceira(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

            if (incluirContasReceber)
            {
                MenuItem menuIncluirCredito = new MenuItem
                {
                    ID = "menuIncluirCredito",
                    Text = "Incluir Crédito",
                    IconCls = "css-class-btnIncluir"
                };

                // A DirectEvent click posts back to the server and runs the handler in this class,
                // unlike the print item, which uses a client listener.
                menuIncluirCredito.DirectEvents.Click.Event += menuIncluirCredito_DirectClick;

                this.consulta.AddMenuItemAcoes(menuIncluirCredito);

                MenuItem menuIncluirDebito = new MenuItem
                {
                    ID = "menuIncluirDebito",
                    Text = "Incluir Débito",
                    IconCls = "css-class-btnIncluir"
                };

                menuIncluirDebito.DirectEvents.Click.Event += menuIncluirDebito_DirectClick;

                this.consulta.AddMenuItemAcoes(menuIncluirDebito);
            }

            // Detalhar has no permission check, so every user who opens this page can view a
            // movement.
            MenuItem menuDetalhar = new MenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };

            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            this.consulta.AddMenuItemAcoes(menuDetalhar);

            if (editarContasReceber)
            {
                MenuItem menuEditar = new MenuItem
                {
                    ID = "btnEditar",
                    Text = "Editar",
                    IconCls = "css-class-btnEditar"
                };

                menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;

                this.consulta.AddMenuItemAcoes(menuEditar);
            }

            // All three transfer items depend on the single realizarTransferenciaFinanceira
            // preference.
            if (realizarTransferenciaFinanceira)
            {
                MenuItem menuTransferirContaBancaria = new MenuItem
                {
                    ID = "menuTransferirContaBancaria",
                    Text = "Transf. para Conta Bancária",
                    IconCls = "css-class-icon-transferenciaBanco"
                };

                menuTransferirContaBancaria.DirectEvents.Click.Event += menuTransferirContaBancaria_DirectClick;

                this.consulta.AddMenuItemAcoes(menuTransferirContaBancaria);

                MenuItem menuTransferirTesouraria = new MenuItem
                {
                    ID = "menuTransferirTesouraria",
                    Text = "Transf. para Tesouraria",
                    IconCls = "css-class-icon-transferenciaTesouraria"
                };

                menuTransferirTesouraria.DirectEvents.Click.Event += menuTransferirTesouraria_DirectClick;

                this.consulta.AddMenuItemAcoes(menuTransferirTesouraria);

                MenuItem menuTransferirRegistradora = new MenuItem
                {
                    ID = "menuTransferirRegistradora",
                    Text = "Transf. para Registradora",
                    IconCls = "css-class-icon-transferenciaRegistradora"
                };

                menuTransferirRegistradora.DirectEvents.Click.Event += menuTransferirRegistradora_DirectClick;

                this.consulta.AddMenuItemAcoes(menuTransferirRegistradora);
            }

            MenuItem menuImprimir = new MenuItem
            {
                ID = "menuImprimir",
                Text = "Imprimir Recibo",
                IconCls = "css-class-icon-print-relatorio"
            };

            // The click first shows a yes/no confirmation on the client, and the answer is passed
            // as the bool argument of the btnImprimirRelatorioMovimentacao direct method.
            menuImprimir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Confirmação",
                                                                                      "Deseja realmente imprimir a movimentação?",
                                                                                      btnImprimirRelatorioMovimentacao);

            this.consulta.AddMenuItemAcoes(menuImprimir);

            if(editarContasReceber)
            {
                MenuItem menuRateio = new MenuItem
                {
                    ID = "menuRateio",
                    Text = "Rateio",
                    IconCls = "css-class-icon-Rateio"
                };

                menuRateio.DirectEvents.Click.Event += menuRateio_DirectClick;

                this.consulta.AddMenuItemAcoes(menuRateio);
            }

            // Called after every item has been added to the actions menu.
            this.consulta.SetMenuUpload();
        }

        /// <summary>
        /// Exposed to the client under this namespace so the confirmation dialog built in OnInit
        /// can call it; ShowMask covers the page while it runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.Tesouraria", ShowMask = true)]
        public void btnImprimirRelatorioMovimentacao(bool result)
        {
            try
            {
                // A false result means the user answered no, so nothing is printed and no message
                // is shown.
                if (!result)
                {
                    return;
                }

                // Uses the grid's first selection model; a SelectedIndex below zero means no row
                // is selected.
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                TesourariaMovimentacaoEspecieVO tesourariaMovimentacaoEspecieVO = new TesourariaMovimentacaoEspecieVO();

                // Loads only Id and Operacao.Empresa.Id for the selected record, which are the two
                // fields ImprimirRecibo puts into the report parameters.
                TesourariaMovimentacaoEspecieVO movimentacao = EntityUtils.GetEntityByCriteria<TesourariaMovimentacaoEspecieVO>(
                    tesourariaMovimentacaoEspecieVO,
                    ExpressionList.New(() => tesourariaMovimentacaoEspecieVO.Id, () => tesourariaMovimentacaoEspecieVO.Operacao.Empresa.Id),
                    DetachedCriteria.NewFromKeys<TesourariaMovimentacaoEspecieVO>(tesourariaMovimentacaoEspecieVO, sm.SelectedRecordID)
                );

                this.ImprimirRecibo(movimentacao);
            }
            catch (Exception ex)
            {
                // Any failure in the lookup or the report call is shown as a notification instead
                // of an application error.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Selecionar para não ter a necessidade de implementar a mesma lógica em todos os MENUS
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            // Assigned to consulta.GetOperacaoVO in Page_Load. It returns the Operacao of the one
            // selected movement, or null after showing an error when the selection is not exactly
            // one row or the lookup throws.
            try
            {
                // A count other than 1 rejects both an empty selection and a multiple selection
                // with the same message.
                if (this.consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                string key = this.consulta.GetSelectedId;

                if (key == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();

                // Only the Operacao property is requested, so the returned movement is not meant
                // for any other field.
                movimentacao = EntityUtils.GetEntityByCriteria<TesourariaMovimentacaoEspecieVO>(
                    movimentacao,
                    ExpressionList.New(() => movimentacao.Operacao),
                    DetachedCriteria.NewFromKeys<TesourariaMovimentacaoEspecieVO>(movimentacao, key)
                );

                return movimentacao.Operacao;
            }
            catch (Exception ex)
            {
                // Callers receive null here and must handle it; the error has already been shown
                // to the user.
                ControlUtils.ShowApplicationError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens FrmInclusaoTesouraria in a new tab with IsDebito=false. PageId, TabId and GridId
        /// are passed in the query string so the opened page knows its registered page and the tab
        /// panel and grid it came from.
        /// </summary>
        protected void menuIncluirCredito_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Repository.Paginas is indexed by the app-relative page path, and page.Url and
                // page.Id from that entry build the URL.
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmInclusaoTesouraria.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    "Inclusão Crédito",
                    this.Page,
                    string.Format("{0}?IsDebito=false&PageId={1}&TabId={2}&GridId={3}",
                        page.Url,
                        page.Id,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Same as the credit handler except for the tab title and IsDebito=true, which lets the
        /// shared inclusion page tell the two operations apart.
        /// </summary>
        protected void menuIncluirDebito_DirectClick(object sender, DirectEventArgs e)
        {
            PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmInclusaoTesouraria.aspx"];

            ControlUtils.ShowTabCadOperacao(
                consulta.TabPanel.ClientID,
                null,
                "Inclusão Débito",
                this.Page,
                string.Format("{0}?IsDebito=true&PageId={1}&TabId={2}&GridId={3}",
                    page.Url,
                    page.Id,
                    this.consulta.TabPanel.ClientID,
                    this.consulta.GridPanel.ClientID
                ),
                true);
        }

        /// <summary>
        /// The three transfer handlers differ only in the target page. Each takes its tab title
        /// from the page's TituloPage and passes only TabId and GridId.
        /// </summary>
        private void menuTransferirRegistradora_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaRegistradora.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    page.TituloPage,
                    this.Page,
                    string.Format("{0}?TabId={1}&GridId={2}",
                        page.Url,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuTransferirTesouraria_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaTesouraria.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    page.TituloPage,
                    this.Page,
                    string.Format("{0}?TabId={1}&GridId={2}",
                        page.Url,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void menuTransferirContaBancaria_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmTransferenciaTesourariaParaContaBancaria.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    page.TituloPage,
                    this.Page,
                    string.Format("{0}?TabId={1}&GridId={2}",
                        page.Url,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens FrmDetalharMovimentacao, the same page Detalhar uses, with the selected key as
        /// EntityPrimaryKey and Operacao=Editar. Only the title and this enum value differ from
        /// menuDetalhar_DirectClick.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // Guards against an empty selection before GetSelectedId is put into the URL.
                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    "Editar",
                    this.Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                        page.Url,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID,
                        consulta.GetSelectedId,
                        OperacaoTipoEnum.Editar
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Read-only counterpart of menuEditar_DirectClick, sending Operacao=Detalhar for the same
        /// key and target page.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                PageVO page = Repository.Paginas["~/Operacoes/Financeiro/Tesouraria/FrmDetalharMovimentacao.aspx"];

                ControlUtils.ShowTabCadOperacao(
                    consulta.TabPanel.ClientID,
                    null,
                    "Detalhar",
                    this.Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}",
                        page.Url,
                        this.consulta.TabPanel.ClientID,
                        this.consulta.GridPanel.ClientID,
                        consulta.GetSelectedId,
                        OperacaoTipoEnum.Detalhar
                    ),
                    true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Requires exactly one selected row, loads that movement and its financial record, and
        /// opens the cost-center split control with them.
        /// </summary>
        private void menuRateio_DirectClick(object sender, DirectEventArgs e)
        {
            RowSelectionModel sm = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

            // Checks SelectedRows.Count rather than SelectedIndex, so a multiple selection is
            // rejected here as well as an empty one.
            if (sm.SelectedRows.Count != 1)
            {
                ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                return;
            }

            string key = this.consulta.GetSelectedId;

            TesourariaMovimentacaoEspecieVO tesourariaMovimentacao = new TesourariaMovimentacaoEspecieVO();

            // Fetches the movement by the selected key with the financial record's Id and company
            // Id plus its Debito, Credito and Saldo values.
            tesourariaMovimentacao = EntityUtils.GetEntityByCriteria<TesourariaMovimentacaoEspecieVO>(
                tesourariaMovimentacao,
                ExpressionList.New(
                    () => tesourariaMovimentacao.RegistroFinanceiro.Id,
                    () => tesourariaMovimentacao.RegistroFinanceiro.Empresa.Id,
                    () => tesourariaMovimentacao.Debito,
                    () => tesourariaMovimentacao.Credito,
                    () => tesourariaMovimentacao.Saldo
                ),
                DetachedCriteria.NewFromKeys<TesourariaMovimentacaoEspecieVO>(tesourariaMovimentacao, key)
            );

            RegistroFinanceiroVO registroFinanceiro = new RegistroFinanceiroVO();

            // Loads the financial record whose Id and Empresa.Id both match the values read from
            // the movement.
            registroFinanceiro = EntityUtils.GetEntityByCriteria<RegistroFinanceiroVO>(
                registroFinanceiro,
                ExpressionList.New(
                    () => registroFinanceiro.Id,
                    () => registroFinanceiro.Empresa.Id
                ),
                DetachedCriteria.New(
                    () => registroFinanceiro.Id == tesourariaMovimentacao.RegistroFinanceiro.Id,
                    () => registroFinanceiro.Empresa.Id == tesourariaMovimentacao.RegistroFinanceiro.Empresa.Id
                ));

            // The movement's Saldo is passed as the amount to split, together with IsRateavel and
            // the message the control can show when splitting is not allowed.
            ucCentroCustoRateio.Open(
                tesourariaMovimentacao.Titulo,
                registroFinanceiro,
                tesourariaMovimentacao.Saldo,
                tesourariaMovimentacao.IsRateavel,
                tesourariaMovimentacao.MensagemIsNotRateavel,
                null);
        }

        #region Base

        /// <summary>
        /// Runs on every request, so the grid handlers and the GetOperacaoVO delegate are attached
        /// anew to this request's consulta control.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid receives the outer master page, meaning the master of this page's own
                // master.
                consulta.Master = ((FrmMovimentacao)Page).Master.Master;

                // PrepareGrid builds the columns, PrepareGridFilters the filters, FillDataComplete
                // the totals, and BeforeFillStore the running balance of the fetched rows.
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.FillDataComplete += this.consulta_OnFillDataComplete;
                consulta.BeforeFillStore += consulta_BeforeFillStore;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                consulta.GetOperacaoVO = GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Receives the grid's search criteria and fills the summary labels: totals come from that
        /// criteria, while the previous balance is asked of TesourariaBusiness.GetSaldo separately.
        /// </summary>
        private void consulta_OnFillDataComplete(DetachedCriteria criteria)
        {
            EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(Page);

            // A Tesouraria filter value of 0 leaves financeiroTesourariaVO null, so GetSaldo is
            // called without a specific treasury.
            double tesouraria = consulta.GridPanel.GetFilterValue<double>("Tesouraria");

            FinanceiroTesourariaVO financeiroTesourariaVO = null;
            if (tesouraria != 0)
            {
                financeiroTesourariaVO = new FinanceiroTesourariaVO();
                // The treasury object carries only the filter's id, which is all that is passed on
                // to GetSaldo.
                financeiroTesourariaVO.SetEntityId(tesouraria);
                financeiroTesourariaVO.MakeLoaded();
            }

            try
            {
                // Any exception while reading the Data filter or computing the balance is
                // swallowed and the previous balance becomes zero.
                DateTime data = consulta.GridPanel.GetFilterValue<DateTime>("Data");
                
                // The balance is taken at the day before the filter date: with Data on the 10th it
                // is the balance at the 9th. A new DetachedCriteria is passed instead of the
                // grid's criteria.
                this.saldoAnterior = TesourariaBusiness.GetSaldo(new DetachedCriteria(), empresaVO, financeiroTesourariaVO, data.AddDays(-1));
            }
            catch
            {
                this.saldoAnterior = default(decimal);
            }

            // Both totals use the grid criteria, so they follow every active filter.
            decimal credito = TesourariaBusiness.GetTotalCredito(criteria);
            decimal debito = TesourariaBusiness.GetTotalDebito(criteria);
            // Example: credito 500 and debito 200 give a period balance of 300; with saldoAnterior
            // at -100, lblSaldo shows 200.
            decimal saldoPeriodo = credito - debito;

            lblCredito.Text = FormaterUtils.FormatNumber(credito);
            lblDebito.Text = FormaterUtils.FormatNumber(debito);
            lblSaldoAnterior.Text = FormaterUtils.FormatNumber(this.saldoAnterior);
            lblSaldoPeriodo.Text = FormaterUtils.FormatNumber(saldoPeriodo);
            lblSaldo.Text = FormaterUtils.FormatNumber(this.saldoAnterior + saldoPeriodo);

            // The sign is checked by parsing the formatted label text back with pt-BR rules.
            // Removing one class before adding the other keeps only one of red or blue on the
            // label across repeated searches.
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

            // The final total's sign uses the decimal sum directly rather than parsing the label
            // text.
            if (this.saldoAnterior + saldoPeriodo < 0)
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
        /// Filters are registered against a fresh view instance; the Data filter uses
        /// BetweenInclusive and defaults to today's date.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            TesourariaMovimentacaoEspecieVW tesourariaMovimentacaoEspecieVW = new TesourariaMovimentacaoEspecieVW();

            this.consulta.GridPanel.InitFilters(tesourariaMovimentacaoEspecieVW);

            this.consulta.GridPanel.AddFilter(() => tesourariaMovimentacaoEspecieVW.Tesouraria.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            // The filter names "Tesouraria" and "Data" are the keys consulta_OnFillDataComplete
            // reads with GetFilterValue, so renaming them changes how the previous balance is
            // computed.
            this.consulta.GridPanel.AddFilter(() => tesourariaMovimentacaoEspecieVW.Tesouraria, "Tesouraria", true, null, "Tesouraria");
            this.consulta.GridPanel.AddFilter(() => tesourariaMovimentacaoEspecieVW.CentroCusto, "Centro de Custo", true);
            this.consulta.GridPanel.AddFilterExtra(() => tesourariaMovimentacaoEspecieVW.CentroCusto.CentroCustoGrupo, "Grupo C. Custo", false, null, null, false, false);
            this.consulta.GridPanel.AddFilter(() => tesourariaMovimentacaoEspecieVW.Observacao, "Observação", true, null, null, false, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => tesourariaMovimentacaoEspecieVW.Data, OperatorEnum.BetweenInclusive, "Data", false, new object[] { DateTime.Now.Date }, "Data", false, null, false);

            // Applied after all filters are added, so the per-company user control can act on the
            // complete filter set.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// PrepareGrid handler: sets the search title, the entity, the order and the columns; the
        /// first column added is the leftmost one shown.
        /// </summary>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            TesourariaMovimentacaoEspecieVW tesourariaMovimentacaoEspecieVW = new TesourariaMovimentacaoEspecieVW();

            args.GridPanel.SearchConfig.Title = "Movimentação de Tesourarias";
            args.GridPanel.SearchConfig.EntityInstance = tesourariaMovimentacaoEspecieVW;
            // AutoLoad false keeps the store empty until a search is run, which is also when the
            // totals and running balance are computed.
            args.GridPanel.StorePrimary.AutoLoad = false;
            // The running balance is summed only over the rows handed to BeforeFillStore, so a
            // page size of 1000 bounds how many rows it covers per fill.
            args.GridPanel.PageSize = 1000;

            // Rows come ordered by Id, and CalcularSaldoAcumulado accumulates in list order, so
            // this order decides the sequence of the Saldo column.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => tesourariaMovimentacaoEspecieVW.Id);

            // Shows a camera icon only when PrimeiroAnexo is not null, otherwise an empty cell.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null))
            });

            // Bound to the whole entity so TesourariaBusiness.IsDebitoByEntity can choose between
            // the red and the blue circle icon.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() }, new ImageRenderer { ImageClass = "css-class-icon-BlueCircle", Renderer = new EmptyRenderer() }, TesourariaBusiness.IsDebitoByEntity)
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Fixed = true,
                Width = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Tesouraria.Empresa.Id, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Empresa",
                Width = 10,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Tesouraria.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Tesouraria",
                Fixed = true,
                Width = 70,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Data, new ColumnMetaData
            {
                Sortable = true,
                Header = "Data",
                Fixed = true,
                Width = 100,
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Hora, new ColumnMetaData
            {
                Sortable = true,
                Header = "Hora",
                Fixed = true,
                Width = 70,
                Renderer = new TimeRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Observacao, new ColumnMetaData
            {
                Header = "Observação",
                Width = 60,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.CentroCusto.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Centro de Custo",
                Width = 30
            });

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.CentroCusto.CentroCustoGrupo.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Grupo C. Custo",
                Width = 30
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.NumeroDocumento, new ColumnMetaData
            {
                Sortable = true,
                Header = "Nr. Documento",
                Width = 30
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Debito, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Header = "Débito",
                Width = 20,
                Renderer = new CustomTextRenderer { Color = ColorTranslator.FromHtml("#CC3333"), TextRenderer = new DoubleRenderer() }
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Credito, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Width = 20,
                Header = "Crédito",
                Renderer = new CustomTextRenderer { Color = ColorTranslator.FromHtml("#3366CC"), TextRenderer = new DoubleRenderer() }
            });

            // SaldoAcumulado is computed in memory by CalcularSaldoAcumulado, hence not sortable.
            // TesourariaBusiness.IsDebito picks between the blue and the red text renderer for
            // each value.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.SaldoAcumulado, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Sortable = false,
                Width = 20,
                Header = "Saldo",
                Renderer = new ConditionalRenderer(
                    new CustomTextRenderer { Color = ColorTranslator.FromHtml("#3366CC"), TextRenderer = new DoubleRenderer() },
                    new CustomTextRenderer { Color = ColorTranslator.FromHtml("#CC3333"), TextRenderer = new DoubleRenderer() },
                    TesourariaBusiness.IsDebito
                )
            });

            // Hidden column for the per-row Saldo that CalcularSaldoAcumulado adds up.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.Saldo, new ColumnMetaData
            {
                Alignment = Alignment.Left,
                Width = 20,
                Header = "Saldo",
                Hidden = true,
                Renderer = new DoubleRenderer()
            });

            // Shows the rateio icon only when PossuiRateio is not null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => tesourariaMovimentacaoEspecieVW.PossuiRateio, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Rateio", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null))
            });

            // The page's typed Master property is used to show the search title as the page title.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Receives the entities fetched for the grid before they are placed in the store.
        /// </summary>
        private void consulta_BeforeFillStore(IList<IEntity> list)
        {
            CalcularSaldoAcumulado(list);
        }

        /// <summary>
        /// Example: saldoAnterior 100 and rows with Saldo +50 and -30 give SaldoAcumulado 150 then
        /// 120. An empty list is left untouched, and the foreach casts each item to
        /// TesourariaMovimentacaoEspecieVW.
        /// </summary>
        private void CalcularSaldoAcumulado(IList<IEntity> movimentacaoList)
        {
            if (movimentacaoList.Count > 0)
            {
                decimal saldoAcumulado = this.saldoAnterior;

                foreach (TesourariaMovimentacaoEspecieVW item in movimentacaoList)
                {
                    saldoAcumulado += item.Saldo;
                    item.SaldoAcumulado = saldoAcumulado;
                }
            }
        }
        #endregion

        #region Impressão

        /// <summary>
        /// A null movement prints nothing. Otherwise the company id and movement id are sent as
        /// string parameters to the receipt report, which opens in a new tab titled "Recibo - "
        /// plus the movement id.
        /// </summary>
        public void ImprimirRecibo(TesourariaMovimentacaoEspecieVO reciboImpressao)
        {
            if (reciboImpressao == null)
            {
                return;
            }

            Dictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();
            // Reads Operacao.Empresa.Id, so the movement must have been loaded with that path, as
            // btnImprimirRelatorioMovimentacao does.
            parameters.Add("cEmpresa", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Operacao.Empresa.Id) });
            parameters.Add("cTesourariaMovimentacaoEspecie", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(reciboImpressao.Id) });

            RelatorioVO movimentacaoReport = TesourariaBusiness.GetMovimentacaoReciboReport();

            PelnoDex.Web.Util.ReportUtils.PrintReportTab(
                this.Page,
                this.consulta.TabPanel.ClientID,
                "Recibo - " + reciboImpressao.Id.ToString(),
                movimentacaoReport,
                parameters,
                true);
        }

        #endregion

        #endregion

        #region Propriedades

        /// <summary>
        /// Hides Page.Master with a typed version; the cast throws if the page's master is not a
        /// WMGenericDefault.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)((System.Web.UI.Page)this).Master; }
        }

        #endregion
    }
}

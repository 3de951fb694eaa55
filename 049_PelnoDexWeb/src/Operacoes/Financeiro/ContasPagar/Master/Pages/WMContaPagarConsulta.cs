/*
 * Provides the shared accounts-payable query screen: a grid of payable instalments with an actions
 * menu, clickable summary labels that apply quick filters, and running totals for the selected
 * rows. Pages that use this master supply the entity to query, the titles and URLs for include,
 * detail, edit and payment, and optional hooks for extra actions, grid setup, filters and the
 * payment document type. Each request rebuilds the actions menu in OnLoad, and Page_Load wires the
 * grid's prepare, fill and filter events and the row selection handlers. Row selection events
 * trigger a server-side recalculation of the selection totals, which reloads every selected
 * instalment from the database. Most actions resolve the selected rows into instalment entities
 * and then either open a tab with an encrypted key in its query string or change the instalments
 * inside an entity manager transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web.UI;
using Ext.Net;
using Veltatec.Base.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasPagar;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Domain.Contracts;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro;
using PelnoDex.Web.Util;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Data;
using PelnoDex.Business.Operacoes.Financeiro.ContasPagar;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Business.Enums;
using System.Linq.Expressions;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages
{
    public partial class WMContaPagarConsulta : WMGenericClass
    {
        #region Properties

        /// <summary>
        /// Title and URL pairs set by the hosting page; the include, detail, edit and payment
        /// actions use them as the tab caption and the target page address.
        /// </summary>
        public string BtnIncluirTitle { get; set; }
        public string BtnIncluirUrl { get; set; }
        public string BtnDetalharTitle { get; set; }
        public string BtnDetalharUrl { get; set; }
        public string BtnEditarTitle { get; set; }
        public string BtnEditarUrl { get; set; }
        public string BtnBaixarTitle { get; set; }
        public string BtnBaixarUrl { get; set; }

        /// <summary>
        /// Raised in OnLoad after the Rateio item and before the Cancelar item, so items a
        /// subscriber adds to the actions menu come between those two.
        /// </summary>
        public event Action OnAddAcao;

        /// <summary>
        /// Receives the payment URL with a literal DocTipo={0} placeholder, and its return value
        /// replaces that URL, so the subscriber fills in the document type; the payment action
        /// calls it without a null check.
        /// </summary>
        public event Func<string, string> SetQueryStringDocTipo;

        #endregion

        #region Labels

        /// <summary>
        /// Each total below keeps no field of its own: the getter parses the label's current text
        /// as a Brazilian-format decimal, so a value read back is whatever the label displays.
        /// </summary>
        public decimal TotalVencer
        {
            get { return lblVencer.GetTextValue().ToDecimalPTBR(); }
            set { lblVencer.SetTextValue(value); }
        }

        public decimal TotalVencidas
        {
            get { return lblVencidas.GetTextValue().ToDecimalPTBR(); }
            set { lblVencidas.SetTextValue(value); }
        }

        public decimal TotalVenceHoje
        {
            get { return lblVenceHoje.GetTextValue().ToDecimalPTBR(); }
            set { lblVenceHoje.SetTextValue(value); }
        }

        public decimal TotalRecebidas
        {
            get { return lblRecebido.GetTextValue().ToDecimalPTBR(); }
            set { lblRecebido.SetTextValue(value); }
        }

        public decimal TotalEmitidas
        {
            get { return lblEmitidas.GetTextValue().ToDecimalPTBR(); }
            set { lblEmitidas.SetTextValue(value); }
        }

        public decimal TotalJuros
        {
            get { return lblJuros.GetTextValue().ToDecimalPTBR(); }
            set { lblJuros.SetTextValue(value); }
        }

        public decimal TotalJurosSelecionado
        {
            get { return lblJurosSelecionado.GetTextValue().ToDecimalPTBR(); }
            set { lblJurosSelecionado.SetTextValue(value); }
        }

        public decimal TotalMulta
        {
            get { return lblMulta.GetTextValue().ToDecimalPTBR(); }
            set { lblMulta.SetTextValue(value); }
        }

        public decimal TotalComJuros
        {
            get { return lblTotalCJuros.GetTextValue().ToDecimalPTBR(); }
            set { lblTotalCJuros.SetTextValue(value); }
        }

        public decimal TotalSelecionado
        {
            get { return lblTotalSelecionado.GetTextValue().ToDecimalPTBR(); }
            set { lblTotalSelecionado.SetTextValue(value); }
        }

        public decimal TotalSelecionadoAberto
        {
            get { return lblTotalSelecionadoAberto.GetTextValue().ToDecimalPTBR(); }
            set { lblTotalSelecionadoAberto.SetTextValue(value); }
        }

        public decimal TotalSelecionadoAbertoComJuros
        {
            get { return lblTotalSelecionadoAbertoComJuros.GetTextValue().ToDecimalPTBR(); }
            set { lblTotalSelecionadoAbertoComJuros.SetTextValue(value); }
        }
        /// <summary>
        /// Unlike the dynamic labels, this total is stored in the plain Text of a PLabel and is
        /// written with FormatNumber.
        /// </summary>
        public decimal Total
        {
            get { return lblTotal.Text.ToDecimalPTBR(); }
            set { lblTotal.Text = value.FormatNumber(); }
        }

        #endregion

        #region Events and Method Overrides

        /// <summary>
        /// Builds the actions menu on every request, postbacks included, because the direct-event
        /// handlers must be attached each time for the clicks to reach the server.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var btnIncluir = new PMenuItem
            {
                ID = "btnIncluir",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            btnIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnIncluir);

            var btnDetalhar = new PMenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            btnDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnDetalhar);

            var btnEditar = new PMenuItem
            {
                ID = "menuEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            btnEditar.DirectEvents.Click.Event += menuEditar_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnEditar);

            var btnPagamento = new PMenuItem
            {
                ID = "menuPagamento",
                Text = "Pagamento",
                IconCls = "css-class-icon-Pagamento"
            };
            btnPagamento.DirectEvents.Click.Event += menuPagamento_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnPagamento);

            var btnDetalhePagamento = new PMenuItem
            {
                ID = "menuDetalhesPagamento",
                Text = "Detalhar Pagamento",
                IconCls = "css-class-icon-Pagamento"
            };
            btnDetalhePagamento.DirectEvents.Click.Event += menuDetalhesPagamento_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnDetalhePagamento);

            var btnCancelarPagamento = new PMenuItem
            {
                ID = "menuCancelarPagamento",
                Text = "Cancelar Pagamento",
                IconCls = "css-class-icon-cancelarRecebimento"
            };
            btnCancelarPagamento.DirectEvents.Click.Event += menuCancelarPagamento_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnCancelarPagamento);

            var btnAgendar = new PMenuItem
            {
                ID = "menuAgendar",
                Text = "Marcar/Desmarcar como Agendado",
                IconCls = "css-class-icon-clock"
            };
            btnAgendar.DirectEvents.Click.Event += menuAgendar_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnAgendar);

            var btnRateio = new PMenuItem
            {
                ID = "menuRateio",
                Text = "Rateio",
                IconCls = "css-class-icon-Rateio"
            };
            btnRateio.DirectEvents.Click.Event += menuRateio_DirectClick;

            GridConsulta.AddMenuItemAcoes(btnRateio);

            // Lets the hosting page add its own actions here, so they are placed before Cancelar.
            if (OnAddAcao != null) OnAddAcao();

            var btnCancelamento = new PMenuItem
            {
                ID = "menuCancelamento",
                Text = "Cancelar",
                IconCls = "css-class-icon-cancelar"
            };
            btnCancelamento.DirectEvents.Click.Event += menuCancelamento_DirectClick;
            // The Raw parameter is evaluated in the browser, so the confirmation prompt runs
            // before the request and its answer is sent as the ConfirmaCancelamento value.
            btnCancelamento.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", String.Format("confirmar('{0}')", "Confirmar cancelamento?"), ParameterMode.Raw));

            GridConsulta.AddMenuItemAcoes(btnCancelamento);

            // The two attachment actions are added only when the logged company has GED enabled.
            if (Repository.HasGED(PageUtils.GetEmpresaLogada(Page)))
            {
                var btnAnexar = new PMenuItem
                {
                    ID = "menuAnexar",
                    Text = "Anexar Docs e Imagens",
                    IconCls = "css-class-icon-anexar"
                };
                btnAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;

                GridConsulta.AddMenuItemAcoes(btnAnexar);

                var btnExibirAnexos = new PMenuItem
                {
                    ID = "menuExibirAnexos",
                    Text = "Exibir Arquivos",
                    IconCls = "css-class-icon-exibir-anexo"
                };
                btnExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;

                GridConsulta.AddMenuItemAcoes(btnExibirAnexos);
            }

            // Supplies the extra report parameters used when the grid prints its records.
            GridConsulta.GridPanel.ImprimiRegistrosAditionalParameters += () => ReportUtils.GetImprimiRegistrosAditionalParameters(this.Page);

            if (!IsPostBack)
            {
                // On first load only, the cancel-payment action is hidden unless the user's
                // financial preference allows it.
                if (!PreferenciaUsuarioFinanceiroBusiness.IsCancelarRecebimento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
                {
                    btnCancelarPagamento.Visible = false;
                }
                // A TipoFiltro query-string value opens the screen already filtered: firing a
                // client click on the matching label calls the same direct method a user click
                // would; values other than these three apply no filter.
                if (!StringUtils.IsEmpty(Request.QueryString["TipoFiltro"])) 
                {
                    FinanceiroTipoFiltroEnum tipo = Request.QueryString["TipoFiltro"].ToEnum<FinanceiroTipoFiltroEnum>();

                    switch (tipo)
                    {
                        case FinanceiroTipoFiltroEnum.Vencidas:
                            lblVencidas.LeftLabel.FireEvent("click");
                            break;
                        case FinanceiroTipoFiltroEnum.VenceHoje:
                            lblVenceHoje.LeftLabel.FireEvent("click");
                            break;
                        case FinanceiroTipoFiltroEnum.AVencer:
                            lblVencer.LeftLabel.FireEvent("click");
                            break;
                    }
                }
            }

        }

        /// <summary>
        /// Attaching documents works on exactly one instalment: with none or several rows selected
        /// it shows a message and returns without error.
        /// </summary>
        private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");

                    return;
                }

                DocumentoParcelaPagarVO parcela = GetParcelasSelecionadas().First();

                // The attachment upload is keyed to the operation that generated the instalment,
                // and that key is encrypted before it goes into the query string.
                string url = String.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", parcela.OperacaoGeradora.PrimaryKey.Encrypt());

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Anexar Docs e Imagens", Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the stored files of the selected instalment's generating operation; exactly one
        /// row must be selected.
        /// </summary>
        private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar apenas uma linha do grid!");

                    return;
                }

                DocumentoParcelaPagarVO parcela = GetParcelasSelecionadas().First();
                // The upload return page is looked up by its URL in the repository's page registry
                // so its Id can be passed as PageId.
                PageVO page = Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];

                // The tag is the text "Parcela " followed by the document number, encrypted; for
                // document number 123 the plain text is "Parcela 123".
                var newUrl = String.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}",
                    parcela.OperacaoGeradora.PrimaryKey.Encrypt(), page.Id, ("Parcela " + parcela.NumeroDocumento).Encrypt());

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Exibir Arquivos", Page, newUrl);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the cost-centre apportionment control for a single selected instalment, using its
        /// total capital as the amount to apportion.
        /// </summary>
        private void menuRateio_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count != 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                // Obtém ID da entidade selecionada i.e. somente uma deve ser selecionada
                string primaryKey = GridConsulta.GetSelectedId;

                // Loads only the financial record reference, its company, the total capital and
                // the situation of the instalment whose key is the selected grid id.
                DocumentoParcelaPagarVO documentoParcela = new DocumentoParcelaPagarVO();

                documentoParcela = EntityUtils.GetEntityByCriteria(documentoParcela,
                       ExpressionList.New(() => documentoParcela.RegistroFinanceiro.Id, () => 
                           documentoParcela.RegistroFinanceiro.Empresa.Id, () => documentoParcela.ValorCapitalTotal, 
                           () => documentoParcela.Situacao.Id), 
                       DetachedCriteria.NewFromKeys(documentoParcela, primaryKey));

                // Reloads the financial record by both its Id and its company Id, because the
                // record is identified by that pair.
                RegistroFinanceiroVO registroFinanceiro = new RegistroFinanceiroVO();

                registroFinanceiro = EntityUtils.GetEntityByCriteria(registroFinanceiro,
                       ExpressionList.New(() => registroFinanceiro.Id, () => registroFinanceiro.Empresa.Id),
                       DetachedCriteria.New(() => registroFinanceiro.Id == documentoParcela.RegistroFinanceiro.Id, 
                                   () => registroFinanceiro.Empresa.Id == documentoParcela.RegistroFinanceiro.Empresa.Id));


                // Chama controle para realiar o processo
                ucCentroCustoRateio.Open(documentoParcela.Titulo, registroFinanceiro, documentoParcela.ValorCapitalTotal,
                documentoParcela.IsRateavel, documentoParcela.MensagemIsNotRateavel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Cancels every selected instalment in one transaction under one shared cancellation
        /// operation; if any instalment is not open, nothing is saved.
        /// </summary>
        private void menuCancelamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // This exception is caught by the outer handler below and shown to the user as an
                // application error.
                if (sm.SelectedRows.Count == 0)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                // The browser-side confirmation result arrives as text and is parsed here; a
                // refusal ends the action without touching the database.
                bool isConfirma = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);

                if (!isConfirma)
                {
                    return;
                }

                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        // The instalments are loaded before the transaction begins, one query per
                        // selected row.
                        List<DocumentoParcelaPagarVO> parcelas = GetParcelasSelecionadas();

                        manager.BeginTransaction();

                        // A single operation and a single cancellation record are created and
                        // shared by all instalments cancelled in this request.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page), true);

                        operacao.Descricao = "Operação de Cancelamento de Documentos Contas Pagar";
                        manager.Save(operacao);

                        ContaPagarCancelamentoVO cancelamento = new ContaPagarCancelamentoVO();
                        cancelamento.Operacao = operacao;

                        manager.Save(cancelamento);

                        foreach (DocumentoParcelaPagarVO parcela in parcelas)
                        {
                            // The open-situation check happens inside the loop, so a non-open
                            // instalment found after others were changed throws, and the rollback
                            // below undoes the operation, the cancellation record and every
                            // instalment saved so far.
                            if (parcela.Situacao.Id != ((int)DocumentoSituacaoEnum.Aberto).ToInteger())
                            {
                                throw new Exception("Todas as parcelas devem estar em aberto para o cancelamento.");
                            }

                            parcela.OperacaoCancelamento = cancelamento;
                            parcela.DataCancelamento = DateTime.Now.Date;
                            parcela.HoraCancelamento = DateTime.Now.TimeOfDay;

                            // The situation is replaced by a fresh entity that carries only the
                            // Cancelado id and is marked as loaded, so saving the instalment
                            // writes the new situation reference.
                            parcela.Situacao = new DocumentoSituacaoVO();

                            ((PelnoDexEntity)parcela.Situacao).SetEntityId(((int)DocumentoSituacaoEnum.Cancelado).ToInteger());
                            parcela.Situacao.MakeLoaded();

                            // Only these four properties are saved, so other fields of the
                            // partially loaded instalment are left as they are.
                            manager.Save(parcela, () => parcela.OperacaoCancelamento, () => parcela.DataCancelamento,
                                () => parcela.HoraCancelamento, () => parcela.Situacao);
                        }

                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Parcela(s) cancelada(s) com sucesso.");
                    }
                    catch
                    {
                        // Rolls back and rethrows so the outer handler shows the message and the
                        // grid reload below is skipped.
                        manager.RollbackTransaction();

                        throw;
                    }
                }

                // The grid is reloaded only after a successful commit.
                GridConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the payment page for between 1 and 100 selected instalments, passing their record
        /// ids as one encrypted list.
        /// </summary>
        private void menuPagamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                if (sm.SelectedRows.Count > 100)
                {
                    ControlUtils.ShowMessageBox("Só é possível fazer a baixa de no máximo 100 itens!");

                    return;
                }

                // Record ids are joined with semicolons and the trailing separator is removed;
                // rows 12 and 15 give "12;15;", which becomes "12;15".
                StringBuilder sb = new StringBuilder();

                foreach (SelectedRow item in sm.SelectedRows)
                {
                    sb.Append(item.RecordID).Append(";");
                }
                sb.Remove((sb.Length - 1), 1);

                PageVO page = new PageVO();

                // The payment page entity is looked up by the URL set in BtnBaixarUrl, so its Id
                // can be passed as PageId.
                page = EntityUtils.GetEntityByCriteria(page, () => page.Url == BtnBaixarUrl);

                // The doubled braces leave a literal {0} after DocTipo for SetQueryStringDocTipo
                // to replace.
                string url = String.Format("{0}?PageId={1}&TabId={2}&GridId={3}&PrimaryKeys={4}&DocTipo={{0}}",
                                                                page.Url, page.Id,
                                                                GridConsulta.TabPanel.ClientID,
                                                                GridConsulta.GridPanel.ClientID, sb.ToString().Encrypt());

                url = SetQueryStringDocTipo(url);

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, BtnBaixarTitle, Page, url, false);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the payment details of one instalment, which must have a payment document and a
        /// settled situation; otherwise the thrown message is shown as an application error.
        /// </summary>
        private void menuDetalhesPagamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }

                DocumentoParcelaPagarVO parcela = GetParcelasSelecionadas().First();

                if (parcela.DocumentoPagamento == null || !parcela.Situacao.Liquidado)
                {
                   throw new Exception("Esta parcela não foi paga.");
                }

                // TabId is prefixed with "parent." so the details page can refer to the tab panel
                // that belongs to the frame containing it.
                string url = String.Format("~/Operacoes/Financeiro/ContasPagar/FrmDetalhesPagamento.aspx?TabId={0}&Operacao={1}", 
                    ("parent." + GridConsulta.TabPanel.ClientID), parcela.DocumentoPagamento.PrimaryKey.Encrypt());

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Detalhes do Pagamento", Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Loads one instalment per selected grid row, in selection order, with only the fields the
        /// actions here read: number, situation, payment date, payment operation and generating
        /// operation, each with its company where it has one.
        /// </summary>
        private List<DocumentoParcelaPagarVO> GetParcelasSelecionadas()
        {
            RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

            List<DocumentoParcelaPagarVO> parcelas = new List<DocumentoParcelaPagarVO>();

            String primaryKey;

            foreach (SelectedRow item in sm.SelectedRows)
            {
                primaryKey = item.RecordID;

                DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();

                parcela = EntityUtils.GetEntityByCriteria(parcela,
                       ExpressionList.New(() => parcela.Id, () => parcela.NumeroDocumento, 
                                      () => parcela.Situacao.Id, () => parcela.Situacao.Liquidado, 
                                      () => parcela.DataPagamento, () => parcela.DocumentoPagamento.Operacao.Id,
                                      () => parcela.DocumentoPagamento.Operacao.Empresa.Id, 
                                      () => parcela.OperacaoGeradora.Id, 
                                      () => parcela.OperacaoGeradora.Empresa.Id), 
                       DetachedCriteria.NewFromKeys(parcela, primaryKey));

                parcelas.Add(parcela);
            }

            return parcelas;
        }

        /// <summary>
        /// Opens the cancel-payment page for one selected instalment; it refuses only when the
        /// instalment has no payment document, is not settled and has no payment date.
        /// </summary>
        private void menuCancelarPagamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedRows.Count != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid.");
                }

                DocumentoParcelaPagarVO parcela = GetParcelasSelecionadas().First();

                if (parcela.DocumentoPagamento == null && !parcela.Situacao.Liquidado && !parcela.DataPagamento.HasValue)
                {
                    throw new Exception("Esta parcela não foi paga.");
                }

                // The payment document's key, not the instalment's, is encrypted and passed as the
                // operation to cancel.
                string url = String.Format("~/Operacoes/Financeiro/ContasPagar/FrmCancelarPagamento.aspx?Operacao={0}", parcela.DocumentoPagamento.PrimaryKey.Encrypt());

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, "Cancelar Pagamento", Page, url, false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Inclusion needs no selected row; the new tab receives the tab and grid client ids only.
        /// </summary>
        protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                string newURL = string.Format("{0}?TabId={1}&GridId={2}",
                    BtnIncluirUrl, GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID);

                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, 
                    BtnIncluirTitle, Page, newURL);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// A negative SelectedIndex means no row is selected; with several rows selected the action
        /// refuses so that GetSelectedId refers to a single record.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    
                    return;
                }
            	
                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");

                    return;
                }

                // The enum value is formatted by name, so the target page receives
                // Operacao=Detalhar.
                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, BtnDetalharTitle, Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", BtnDetalharUrl,
                    GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID, GridConsulta.GetSelectedId, 
                    OperacaoTipoEnum.Detalhar));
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
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");

                    return;
                }

                if (sm.SelectedRows.Count > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");

                    return;
                }

                // Same URL shape as the detail action, with the edit page and Operacao=Editar.
                ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, BtnEditarTitle, Page,
                    string.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", BtnEditarUrl,
                    GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID, GridConsulta.GetSelectedId, OperacaoTipoEnum.Editar));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Toggles the scheduled flag on every selected instalment: a scheduled one becomes
        /// unscheduled and the reverse.
        /// </summary>
        private void menuAgendar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (sm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar ao menos uma linha do grid!");

                    return;
                }

                foreach (SelectedRow item in sm.SelectedRows)
                {
                    string primaryKey = item.RecordID;

                    DocumentoParcelaPagarVO parcelaSelecionada = new DocumentoParcelaPagarVO();

                    parcelaSelecionada = EntityUtils.GetEntityByCriteria(parcelaSelecionada,
                        ContaPagarDocumentoParcelaBusiness.ContaPagarDocumentoParcelaExpressionList,
                        DetachedCriteria.NewFromKeys(parcelaSelecionada, primaryKey));

                    // Each instalment is saved in its own transaction, so if the third of five
                    // rows fails, the first two stay toggled, the rest are not touched and the
                    // grid is not reloaded.
                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();

                            parcelaSelecionada.IsAgendada = !parcelaSelecionada.IsAgendada;

                            // Only IsAgendada is written back.
                            manager.Save(parcelaSelecionada, ExpressionList.NewArray(() => parcelaSelecionada.IsAgendada));

                            manager.CommitTransaction();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }

                }

                GridConsulta.ReloadGrid();

                ControlUtils.ShowMessageBox("Registro(s) marcado(s)/desmarcado(s) como Agendado(s).");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }

        }

        /// <summary>
        /// Wires the grid events and label click handlers, which must be in place on every request,
        /// and zeroes the totals on the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                GridConsulta.Master = (MasterPage)this.Master.Master;
                GridConsulta.PrepareGrid += new Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.GridConsultaFrmLoad);
                GridConsulta.FillDataComplete += GridConsultaFillDataComplete;
                GridConsulta.PrepareGridFilters += GridConsultaPrepareGridFilters;

                // The primary selection model gets the same select, deselect and check-all
                // handlers that GridConsultaFrmLoad later attaches to the checkbox model it
                // creates.
                RowSelectionModel SelectionModel = GridConsulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                GridSelectionConfiguration(SelectionModel);

                // Builds the client path of this control's direct methods, for example
                // "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages.<ClientID>.lbtnVencidas_Click()";
                // NAME_SPACE must match the Namespace in the DirectMethod attributes for these
                // calls to resolve.
                string self = this.NAME_SPACE + "." + this.ClientID;

                lblEmitidas.LeftClickHandler = self + ".lbtnEmitidas_Click()";
                lblRecebido.LeftClickHandler = self + ".lbtnRecebido_Click()";
                lblVenceHoje.LeftClickHandler = self + ".lbtnVenceHoje_Click()";
                lblVencer.LeftClickHandler = self + ".lbtnVencer_Click()";
                lblVencidas.LeftClickHandler = self + ".lbtnVencidas_Click()";

                // On first load every summary and selection total is set to zero, so the getters
                // parse a valid number before any search fills them.
                if (!IsPostBack)
                {
                    TotalVencer = decimal.Zero;
                    TotalVencidas = decimal.Zero;
                    TotalVenceHoje = decimal.Zero;
                    TotalRecebidas = decimal.Zero;
                    TotalEmitidas = decimal.Zero;
                    TotalJuros = decimal.Zero;
                    TotalMulta = decimal.Zero;
                    TotalComJuros = decimal.Zero;
                    TotalSelecionado = decimal.Zero;
                    TotalSelecionadoAberto = decimal.Zero;
                    TotalJurosSelecionado = decimal.Zero;
                    TotalSelecionadoAbertoComJuros = decimal.Zero;
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Each label click direct method only selects the preset filter; ExecutarCustomSearch does
        /// the work.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages", ShowMask = true)]
        public void lbtnEmitidas_Click()
        {
            ExecutarCustomSearch(CustomSearchEnum.Emitidas);
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages", ShowMask = true)]
        public void lbtnRecebido_Click()
        {
            ExecutarCustomSearch(CustomSearchEnum.Recebido);
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages", ShowMask = true)]
        public void lbtnVenceHoje_Click()
        {
            ExecutarCustomSearch(CustomSearchEnum.VenceHoje);
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages", ShowMask = true)]
        public void lbtnVencer_Click()
        {
            ExecutarCustomSearch(CustomSearchEnum.Vencer);
        }

        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages", ShowMask = true)]
        public void lbtnVencidas_Click()
        {
            ExecutarCustomSearch(CustomSearchEnum.Vencidas);
        }

        /// <summary>
        /// Sets the situation and due-date filters of the grid for a preset, then runs the search
        /// with whatever the other filters already hold.
        /// </summary>
        private void ExecutarCustomSearch(CustomSearchEnum customSearchEnum)
        {
            var situacaoFilter = (PEntitySearchField)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_SITUACAO);
            // The due-date range is two date boxes whose IDs add the suffixes ___0 for the start
            // and ___1 for the end to the date filter name.
            var dtVencFilterDe = (PDateBox)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_VENCIMENTO + "___0");
            var dtVencFilterAte = (PDateBox)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_VENCIMENTO + "___1");

            var situacao = new DocumentoSituacaoVO();

            // Emitidas clears the situation and both dates, so the search is limited only by the
            // other filters.
            if (customSearchEnum == CustomSearchEnum.Emitidas)
            {
                situacaoFilter.SetTextValue(null);
                dtVencFilterDe.SetTextValue("");
                dtVencFilterAte.SetTextValue("");
            }

            // Recebido sets the situation to settled and leaves both due dates as they were.
            if (customSearchEnum == CustomSearchEnum.Recebido)
            {
                var entSituacao = EntityUtils.GetEntityByCriteria(situacao,
                    () => situacao.Id == ((int)DocumentoSituacaoEnum.Liquidado).ToInteger());

                situacaoFilter.SetTextValue(entSituacao);
            }

            // Due today: open instalments with the range starting and ending on the current date.
            if (customSearchEnum == CustomSearchEnum.VenceHoje)
            {
                var entSituacao = EntityUtils.GetEntityByCriteria(situacao,
                    () => situacao.Id == ((int)DocumentoSituacaoEnum.Aberto).ToInteger());

                situacaoFilter.SetTextValue(entSituacao);
                dtVencFilterDe.SetTextValue(DateTime.Now);
                dtVencFilterAte.SetTextValue(DateTime.Now);
            }

            // To fall due: open instalments from today on, with no end date.
            if (customSearchEnum == CustomSearchEnum.Vencer)
            {
                var entSituacao = EntityUtils.GetEntityByCriteria(situacao,
                    () => situacao.Id == ((int)DocumentoSituacaoEnum.Aberto).ToInteger());

                situacaoFilter.SetTextValue(entSituacao);
                dtVencFilterDe.SetTextValue(DateTime.Now);
                dtVencFilterAte.SetTextValue("");
            }

            // Overdue: open instalments up to yesterday with no start date; on the 10th the end
            // date becomes the 9th.
            if (customSearchEnum == CustomSearchEnum.Vencidas)
            {
                var entSituacao = EntityUtils.GetEntityByCriteria(situacao,
                    () => situacao.Id == ((int)DocumentoSituacaoEnum.Aberto).ToInteger());

                situacaoFilter.SetTextValue(entSituacao);
                dtVencFilterDe.SetTextValue("");
                dtVencFilterAte.SetTextValue(DateTime.Now.AddDays(-1));
            }

            GridConsulta.FireSearch();
        }

        /// <summary>
        /// Control IDs of the situation and due-date filters looked up in ExecutarCustomSearch.
        /// </summary>
        public string FILTER_SITUACAO = "situacaoFilter";

        public string FILTER_VENCIMENTO = "dataFilter";

        /// <summary>
        /// Used to build the client handler paths in Page_Load and must equal the DirectMethod
        /// namespace.
        /// </summary>
        public string NAME_SPACE = "PelnoDex.Web.Operacoes.Financeiro.ContasPagar.Master.Pages";

        /// <summary>
        /// Hides the inherited Master so callers get it typed as WMGenericDefault;
        /// GridConsultaFrmLoad sets its Title through this property.
        /// </summary>
        public new WMGenericDefault Master { get { return (WMGenericDefault)((MasterPage)this).Master; } }

        /// <summary>
        /// Selecting or deselecting a row, and clicking check-all, recalculate the selection totals
        /// from the full current selection, not incrementally.
        /// </summary>
        private void GridConsulta_RowDeselect(object sender, DirectEventArgs e)
        {
            CalcularSelecionados();
        }

        private void GridConsulta_RowSelect(object sender, DirectEventArgs e)
        {
            CalcularSelecionados();
        }

        /// <summary>
        /// Sums the selected instalments into the selection totals: their capital, what remains
        /// open on those not cancelled, the interest of the open ones overdue until today, and
        /// the open amount with that interest.
        /// </summary>
        private void CalcularSelecionados()
        {
            try
            {
                RowSelectionModel sm = GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                decimal total = decimal.Zero, aberto = decimal.Zero, juros = decimal.Zero;

                // Every selected row is reloaded from the database on each selection event, so the
                // cost grows with the number of rows selected.
                foreach (SelectedRow item in sm.SelectedRows)
                {
                    DocumentoParcelaPagarVO parcela = new DocumentoParcelaPagarVO();

                    parcela = EntityUtils.GetEntityByCriteria(parcela,
                        ContaPagarDocumentoParcelaBusiness.ContaPagarDocumentoParcelaExpressionList,
                        DetachedCriteria.NewFromKeys(parcela, item.RecordID));

                    // Capital counts toward the total even for cancelled instalments; with
                    // capitals 100 and 50, the second one cancelled, the total is 150 and only the
                    // first one's remaining value goes into the open amount.
                    total += parcela.ValorCapitalTotal;

                    if (ContaPagarDocumentoParcelaBusiness.IsCancelada(parcela))
                        continue;

                    aberto += parcela.ValorRestante;

                    // Interest is computed only for open instalments, on the remaining value from
                    // the due date to today.
                    if (parcela.Situacao.Id == (int)DocumentoSituacaoEnum.Aberto)
                        juros += ContaPagarDocumentoParcelaBusiness.GetValorJuros(parcela, parcela.ValorRestante, parcela.DataVencimento, DateTime.Today);
                }

                TotalSelecionado = total;
                TotalSelecionadoAberto = aberto;
                TotalJurosSelecionado = juros;
                TotalSelecionadoAbertoComJuros = aberto + juros;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion

        /// <summary>
        /// Relays the grid's fill-complete criteria to the hosting page's subscribers, if any.
        /// </summary>
        private void GridConsultaFillDataComplete(DetachedCriteria criteria)
        {
            if (FillDataComplete != null) FillDataComplete(criteria);
        }

        public event Action<DetachedCriteria> FillDataComplete;

        /// <summary>
        /// Set by the hosting page before the grid is prepared: GridConsultaFrmLoad calls GetType
        /// on it and the filters are built from it.
        /// </summary>
        public IEntity EntityInstance;

        public event Action<Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs> PrepareGrid;
        /// <summary>
        /// Runs when the grid is prepared: turns off automatic loading so nothing is fetched until
        /// a search, enables paging and installs a checkbox selection model with the check-all box
        /// visible.
        /// </summary>
        private void GridConsultaFrmLoad(Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = true;
            GridConsulta.GridPanel.RowSelecionModel = new CheckboxSelectionModel() { HideCheckAll = false };
            var SelectionModel = GridConsulta.GridPanel.RowSelecionModel as RowSelectionModel;
            // The new checkbox model needs the same handlers, because it replaces the model that
            // Page_Load configured.
            GridSelectionConfiguration(SelectionModel);

            // Hosting-page subscribers run before the entity instance is assigned, and the title
            // set in their search configuration becomes the master page title.
            if (PrepareGrid != null)
            {
                PrepareGrid(args);
            }
            args.GridPanel.SearchConfig.EntityInstance = EntityInstance;
            args.GridPanel.EntityType = EntityInstance.GetType();
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        public event Action PrepareGridFilters;
        /// <summary>
        /// Builds the filter menu from EntityInstance first, then lets the hosting page add or
        /// change its filters.
        /// </summary>
        private void GridConsultaPrepareGridFilters()
        {
            GridConsulta.GridPanel.InitFilters(EntityInstance, false, false, false);
            if (PrepareGridFilters != null) PrepareGridFilters();
        }

        /// <summary>
        /// Attaches the selection-total handlers with client-side scripts that mask the screen
        /// during each request.
        /// </summary>
        public void GridSelectionConfiguration(RowSelectionModel selectionModel)
        {
            selectionModel.DirectEvents.RowSelect.Event += GridConsulta_RowSelect;
            // While a check-all request is running, the client flag markedAll makes single-row
            // select and deselect events return false, so checking all rows does not send one
            // request per row.
            selectionModel.DirectEvents.RowSelect.Before += "if (this.markedAll) { return false; } else { " + Web.UI.Entity.Utils.ExtHelper.BlockScreen() + " }";
            selectionModel.DirectEvents.RowSelect.Complete += Web.UI.Entity.Utils.ExtHelper.UnblockScreen();

            selectionModel.DirectEvents.RowDeselect.Event += GridConsulta_RowDeselect;
            selectionModel.DirectEvents.RowDeselect.Before += "if (this.markedAll) { return false; } else { " + Web.UI.Entity.Utils.ExtHelper.BlockScreen() + " }";
            selectionModel.DirectEvents.RowDeselect.Complete += Web.UI.Entity.Utils.ExtHelper.UnblockScreen();

            // Check-all uses the row-select handler once, which recalculates totals for the whole
            // selection; it sets markedAll before the request and clears it when the request
            // completes.
            selectionModel.DirectEvents.BeforeCheckAllClick.Event += GridConsulta_RowSelect;
            selectionModel.DirectEvents.BeforeCheckAllClick.Before += Web.UI.Entity.Utils.ExtHelper.BlockScreen().ToString() + " this.markedAll = true;";
            selectionModel.DirectEvents.BeforeCheckAllClick.Complete += Web.UI.Entity.Utils.ExtHelper.UnblockScreen().ToString() + " this.markedAll = false;" ;
        }
    }
}

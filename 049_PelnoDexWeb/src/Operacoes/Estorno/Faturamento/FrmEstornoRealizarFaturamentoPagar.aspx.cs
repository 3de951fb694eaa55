/*
 * Finishes the billing of a sale reversal, in which money goes back to a person, once the amounts
 * to pay out have been entered in an embedded billing page. Page_Load rebuilds request state on
 * every request from the encrypted query string: tab ids, total value, person and the allowed
 * payment types. It also re-wires the event handlers. Confirming runs through a browser
 * confirmation and then the release control, whose LiberacaoAceita event calls
 * ConfirmarEstornoFaturamento. That method opens one transaction and has
 * FinalizarEstornoFaturamento pick one of three paths: a return invoice, an invoice for a
 * concluded sale, or direct cash, credit and voucher movements. It then records the reversal
 * state, may send the invoice, recalculates stock, opens printing and closes the tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using System.Web;
using System.Web.Configuration;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Schema;
using System.Xml.Serialization;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Util;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.FaturamentoReceber;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Enums.Estoque;
using EstornoEstadoEnum = PelnoDex.Domain.Enums.Atendimento.EstornoEstadoEnum;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui;
using PelnoDex.Web.Gui.Controls.Operacao.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System.Data;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Operacoes.Estoque;

namespace PelnoDex.Web.Operacoes.Estorno.Faturamento
{
    ///<summary>
    /// Página de Operação de Faturamento de Pagar
    ///</summary>
    public class FrmEstornoRealizarFaturamentoPagar : WPGenerica
    {
        public const string NOTA_FISCAL_LIBERACAO = "notafiscal";

        /// <summary>
        /// Reset to an empty instance on every request and filled only by LoadVendaEstorno, so on
        /// postbacks it holds data only after FinalizarEstornoFaturamento has reloaded it.
        /// </summary>
        private VendaEstornoVO VendaEstorno;
        
        protected Ext.Net.Viewport Viewport1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;
        protected Ext.Net.Toolbar toolBarButtons;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenVendaEstorno;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PelnoDex.Web.UI.Entity.Controls.PTabPanel tabVendaEstorno;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlFaturamento;

        /// <summary>
        /// Built in OnInit and added to pnlGenerico; its LiberacaoAceita event is the only route
        /// from the confirm button to ConfirmarEstornoFaturamento.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        protected string PessoaPrimaryKey { get; set; }

        /// <summary>
        /// Pipe-separated payment type names passed as "Tipo" to the embedded billing page, for
        /// example "Dinheiro|Credito|Vale".
        /// </summary>
        protected string TipoPagamento { get; set; }

        private string TabId { get; set; }

        private string TabPrincipalId { get; set; }

        /// <summary>
        /// Decrypted total of the reversal; the sum of entered billings must reach it, and it is
        /// the amount of the receivable billing generated alongside a new invoice.
        /// </summary>
        private decimal ValorTotal { get; set; }

        private string ValorTotalString { get; set; }

        /// <summary>
        /// Hides the base Master property with a typed cast, so callers get WMGenericBase members
        /// without casting.
        /// </summary>
        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// The release control is created here rather than in Page_Load so it is part of the
        /// control tree before postback events are dispatched to it.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            pnlGenerico.Controls.Add(OperacaoLiberacaoControl);
        }

        private void OperacaoLiberacaoControl_WindowHide(object sender, DirectEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every request, postbacks included, so every value it decrypts and every handler
        /// it attaches is rebuilt each time; the handlers must stay here for the direct events to
        /// fire.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            OperacaoLiberacaoControl.WindowHide += OperacaoLiberacaoControl_WindowHide;
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarEstornoFaturamento;
            TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            // Prefixed with a parent reference; ConfirmarEstornoFaturamento prefixes it again when
            // it opens the invoice tab.
            TabPrincipalId = "parent. " + EncryptUtils.Decrypt(Request.QueryString["TabPrincipalId"]);

            // The encrypted form is kept as received, while the decrypted text is parsed with
            // Brazilian number formatting, so "150,50" becomes 150.50.
            ValorTotalString = Request.QueryString["ValorTotal"];
            ValorTotal = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(ValorTotalString));
            PessoaPrimaryKey = EncryptUtils.Decrypt(Request.QueryString["Pessoa"]);
            TipoPagamento = FaturamentoTipoEnum.Dinheiro.ToString();

            // Checked on every request, so a company without a configured general consumer cannot
            // open the page at all.
            ClienteVW clienteVW = PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page));
            if (clienteVW == null)
            {
                throw new Exception("Cliente consumidor não configurado");
            }
            // Credit is offered only when the reversal person is not the general consumer.
            // Example: any other person gives "Dinheiro|Credito|Vale", while the general consumer
            // gives "Dinheiro|Vale".
            if (PessoaPrimaryKey != clienteVW.Pessoa.PrimaryKey)
            {
                TipoPagamento = TipoPagamento + "|" + FaturamentoTipoEnum.Credito;
            }

            TipoPagamento = TipoPagamento + "|" + FaturamentoTipoEnum.Vale;

            OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;
            VendaEstorno = new VendaEstornoVO();
            ConfigureButtons();
            btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;
            // The raw expression is evaluated in the browser and its boolean result sent as
            // "Confirmacao", which btnConfirmar_Click reads to decide whether to continue.
            btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", "confirmar('Deseja realmente confirmar o faturamento?')", Ext.Net.ParameterMode.Raw));
            pnlFaturamento.DirectEvents.Activate.Event += pnlFaturamento_Activate;

            // The reversal is loaded only on the first request; there, an operation whose billing
            // is already confirmed loses its confirm button.
            if (!IsPostBack)
            {
                LoadVendaEstorno();
                if (OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(VendaEstorno.Operacao))
                {
                    btnConfirmar.Visible = false;
                }
            }
        }

        /// <summary>
        /// Clears the panel and loads the payable billing page again on each activation, passing
        /// the operation, the total and the allowed payment types re-encrypted.
        /// </summary>
        private void pnlFaturamento_Activate(object sender, DirectEventArgs e)
        {
            pnlFaturamento.ClearContent();
            ControlUtils.LoadPage(pnlFaturamento, "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagar.aspx", QueryStringArray.New(
                                      QueryString.New("Operacao", EncryptUtils.Encrypt(QueryStringParsed["Operacao"])),
                                      QueryString.New("ValorTotal", EncryptUtils.Encrypt(QueryStringParsed["ValorTotal"])),
                                      QueryString.New("Tipo", EncryptUtils.Encrypt(TipoPagamento))
                                      ));
        }

        /// <summary>
        /// Fills the observation of the release record the control creates for this operation.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Faturamento Estorno";
        }

        protected void VerificarLiberacoes()
        {
        }

        /// <summary>
        /// Read-only load: the transaction is opened only to read, and the connection is closed
        /// without a commit; any failure rolls back and is rethrown to the page.
        /// </summary>
        private void LoadVendaEstorno()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    LoadVendaEstorno(em);
                    em.CloseConnection();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }               
            }
        }

        /// <summary>
        /// Looks up the reversal by the operation key from the query string, which SetPrimaryKey
        /// splits into an operation id and a company id. Only the listed paths are loaded. Anything
        /// read later, such as Venda.Estado, the original invoice state or
        /// NotaDevolucaoFoiEmitidaPeloCliente, must appear in this list.
        /// </summary>
        private void LoadVendaEstorno(IEntityManager em)
        {
            OperacaoVO keys = new OperacaoVO();
            keys.SetPrimaryKey(QueryStringParsed["Operacao"]);
            VendaEstorno = EntityUtils.GetEntityByCriteria<VendaEstornoVO>(em, VendaEstorno, ExpressionList.New(
                    () => VendaEstorno.Operacao.Id,
                    () => VendaEstorno.Operacao.Empresa.Id,
                    () => VendaEstorno.Venda.Atendimento.Id,
                    () => VendaEstorno.Venda.Atendimento.Empresa.Id,
                    () => VendaEstorno.Venda.NotaFiscalPropria.Numero,
                    () => VendaEstorno.Venda.NotaFiscalPropria.Modelo.Id,
                    () => VendaEstorno.Venda.NotaFiscalPropria.Serie,
                    () => VendaEstorno.Venda.NotaFiscalPropria.Empresa.Id,
                    () => VendaEstorno.Venda.NotaFiscalPropria.Estado,
                    () => VendaEstorno.Venda.Empresa.Id,
                    () => VendaEstorno.Venda.Estado,
                    () => VendaEstorno.Pessoa.Id,
                    () => VendaEstorno.Cfop.Id,
                    () => VendaEstorno.Cfop.IsEntrada,
                    () => VendaEstorno.Cfop.IsForaUF,
                    () => VendaEstorno.Cfop.IsDevolucao,
                    () => VendaEstorno.NotaDevolucaoFoiEmitidaPeloCliente),
                DetachedCriteria.New(
                    () => VendaEstorno.Operacao.Id == keys.Id,
                    () => VendaEstorno.Operacao.Empresa.Id == keys.Empresa.Id
                    ));

        }

        /// <summary>
        /// The back button is handled purely client side: it closes the hosting tab with no server
        /// round trip.
        /// </summary>
        private void ConfigureButtons()
        {
            btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl(string.Empty);
        }

        /// <summary>
        /// Only starts the release check when the user accepted the browser confirmation. The
        /// actual billing continues when the release control raises LiberacaoAceita, and errors
        /// here are shown as application errors.
        /// </summary>
        private void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (confirmacao == false)
                {
                    return;
                }
                // Previous release data is cleared first, so each confirmation is checked afresh.
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Wraps the whole confirmation in one transaction. Any exception before a commit rolls it
        /// back and is shown to the user, not rethrown.
        /// </summary>
        private void ConfirmarEstornoFaturamento()
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        // Returns the generated invoice, or null when the reversal is settled only
                        // through cash, credit or voucher movements.
                        var notaFiscalPropria = FinalizarEstornoFaturamento(em);
                        EmpresaVW empresaVW = PageUtils.GetEmpresaVWLogada(Page);
                        UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                        string path = Server.MapPath("~");
                        string tabId = "parent." + TabPrincipalId;

                        VendaEstorno.UsuarioFaturamento = usuario;
                        // The user and time are set before the branch, so both branches save them.
                        VendaEstorno.DataFaturamento = DateTime.Now;

                        // Without a generated invoice the reversal is final, so it goes straight
                        // to Faturado and is committed here.
                        if (notaFiscalPropria == null)
                        {
                            VendaEstorno.MakeLoaded();
                            VendaEstorno.Estado = EstornoEstadoEnum.Faturado;
                            em.Save(VendaEstorno,
                                () => VendaEstorno.UsuarioFaturamento,
                                () => VendaEstorno.DataFaturamento,
                                () => VendaEstorno.Estado);
                            em.CommitTransaction();
                        }
                        else
                        {
                            // The new invoice is saved and linked to the reversal, which moves to
                            // FaturadoNfe. The flush writes these changes inside the still-open
                            // transaction before the invoice is sent.
                            em.Save(notaFiscalPropria);
                            VendaEstorno.MakeLoaded();
                            VendaEstorno.Estado = EstornoEstadoEnum.FaturadoNfe;
                            VendaEstorno.NotaFiscalPropriaGerada = notaFiscalPropria;
                            em.Save(VendaEstorno,
                                () => VendaEstorno.UsuarioFaturamento,
                                () => VendaEstorno.DataFaturamento,
                                () => VendaEstorno.Estado,
                                () => VendaEstorno.NotaFiscalPropriaGerada);
                            em.FlushTransaction();

                            try
                            {
                                // Automatic sending happens only when the company preference asks
                                // for it and the original sale is not concluded. Send errors are
                                // only displayed, so the reversal is still committed.
                                if (PreferenciaEmpresaEFDBusiness.IsNfeAutorizarAutomaticamenteNaVenda(empresaVW) && VendaEstorno.Venda.Estado != VendaEstadoEnum.Concluida)
                                {
                                   NotaFiscalPropriaBusiness.GerarAssinarEnviar(em, path, notaFiscalPropria);
                                }
                                
                            }
                            catch (Exception e1)
                            {
                                ControlUtils.ShowApplicationError(e1.Message);
                            }

                            // Both outcomes commit. With no protocol number the user is told to
                            // retry, and the invoice opens in an edit tab for resending.
                            if (!StringUtils.IsEmpty(notaFiscalPropria.NumeroProtocolo))
                            {
                                em.CommitTransaction();
                                ControlUtils.ShowMessageBox(string.Format("Nota fiscal emitida com sucesso.\nMotivo:\n{0}", notaFiscalPropria.Motivo), null);
                            }
                            else
                            {
                                em.CommitTransaction();
                                ControlUtils.ShowMessageBox(string.Format("Nota fiscal não enviada, tente novamente através do menu de notas fiscais próprias.\nMotivo: {0}", notaFiscalPropria.Motivo), null);
                                
                                PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];
                                ControlUtils.ShowTabCadOperacao(tabId, null, "Nota Fiscal Própria", Page, string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}", page.Url, EncryptUtils.Encrypt(notaFiscalPropria.PrimaryKey), EncryptUtils.Encrypt(EnumUtils.GetValueAsString(OperacaoTipoEnum.Editar)), tabId, MenuId), true);
                            }
                        }
                        // Fetches the packaging ids of the reversal items for the stock
                        // recalculation; this query does not take the entity manager of the
                        // transaction.
                        var vendaOperacaoItemVO = new VendaEstornoItemVO();
                        var vendaOperacaoItens = EntityUtils.GetAll(vendaOperacaoItemVO,
                            ExpressionList.New(() => vendaOperacaoItemVO.AtendimentoItem.ProdutoEmbalagem.Id),
                            DetachedCriteria.New(
                                () => vendaOperacaoItemVO.VendaEstorno.Operacao.Id == VendaEstorno.Operacao.Id,
                                () => vendaOperacaoItemVO.VendaEstorno.Operacao.Empresa.Id == VendaEstorno.Operacao.Empresa.Id
                            )
                        );

                        // Recalculates stock only for distinct packagings, as of the billing date.
                        // Example: items with packaging ids 7, 7 and 9 produce the set {7, 9}.
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(
                            empresaVW,
                            VendaEstorno.Operacao.Id,
                            vendaOperacaoItens.Select(x => x.AtendimentoItem.ProdutoEmbalagem.Id).Distinct(),
                            new[] { TipoOperacaoEstoqueEnum.VendaEstorno }, null, VendaEstorno.DataFaturamento
                            );

                        // Printing opens after the reversal has been committed, and the hosting
                        // tab is then closed.
                        Imprimir(EncryptUtils.Encrypt(VendaEstorno.PrimaryKey));

                        ControlUtils.ShowMessageBox("Faturamento realizado com sucesso.", null);
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(string.Empty));
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the reversal printing page with the encrypted reversal key and origin
        /// "Faturamento"; a failure only shows a message and does not undo the billing.
        /// </summary>
        private void Imprimir(string vendaOperacaoPrimaryKeyEncrypt)
        {

            try
            {
                var pag = "~/Operacoes/Impressoes/Atendimento/FrmVendaEstornoImpressoes.aspx";
                QueryStringArray qs = QueryStringArray.New(QueryString.New("VendaEstornoPrimaryKey", vendaOperacaoPrimaryKeyEncrypt), QueryString.New("Origem", EncryptUtils.Encrypt("Faturamento")));

                // Adds the parent prefix only once: "abc" becomes "parent.abc", while "parent.abc"
                // stays as it is.
                string tabIddd = TabId.StartsWith("parent.") ? TabId : "parent." + TabId;

                WMImpressoes.AbrirPaginaImpressoes(Page, "Impressões de Estorno", tabIddd, pag, qs, true, false);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Requires the billed total to be at least ValorTotal. Example: with a total of 100,
        /// entered billings of 80 throw, while 100 or 120 pass.
        /// </summary>
        private void ValidaFaturamento(IEntityManager em)
        {
            var totalLancado = OperacaoFaturamentoPagarBusiness.GetTotalLancado(em, VendaEstorno.Operacao);
            if (totalLancado < this.ValorTotal)
            {
                throw new Exception("O valor lançado não atingiu o valor total da operação.");
            }
        }

        /// <summary>
        /// Confirms the entered payable billings of the operation; FinalizarEstornoFaturamento
        /// calls it only on the two invoice-generating paths.
        /// </summary>
        private void ConfirmarFaturamentos(IEntityManager em)
        {

            OperacaoFaturamentoPagarBusiness.ConfirmarFaturamentos(em, VendaEstorno.Operacao);

        }

        /// <summary>
        /// Decides from the original sale invoice. Without one it returns null. An authorized
        /// invoice for a specific customer yields a return invoice. An authorized invoice for the
        /// general consumer, or any invoice that is not authorized, throws.
        /// </summary>
        private NotaFiscalPropriaVO GerarNotaFiscalPropriaDevolucao(IEntityManager em)
        {
            if (VendaEstorno.Venda.NotaFiscalPropria != null)
            {
                if (VendaEstorno.Venda.NotaFiscalPropria.Estado == NotaFiscalPropriaEstado.Autorizada)
                {
                    if (VendaEstorno.Pessoa.Id == PreferenciaEmpresaClienteBusiness.GetClienteConsumidorGeral(PageUtils.GetEmpresaLogada(Page)).Pessoa.Id)
                    {
                        throw new Exception("Selecione um Cliente. \nNão é possível realizar estorno para uma venda com Nota Fiscal Autorizada para um Consumidor Padrão");
                    }
                    else
                    {
                        return EstornarNotaPropriaDevolucao(em);
                    }
                }
                else
                {
                    throw new Exception("Não é possível realizar estorno para uma venda com Nota Fiscal não Autorizada");
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Re-reads the state and return flag of the original invoice inside the transaction before
        /// checking them, so the checks use stored values.
        /// </summary>
        private NotaFiscalPropriaVO EstornarNotaPropriaDevolucao(IEntityManager em)
        {
            NotaFiscalPropriaVO nota = VendaEstorno.Venda.NotaFiscalPropria;
            NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
            nota = EntityUtils.FillEntity(nota, em,
                ExpressionList.New(
                () => notaFiscalPropriaVO.Estado,
                () => notaFiscalPropriaVO.Cfop.IsDevolucao));

            if (nota.Cfop.IsDevolucao)
            {
                throw new Exception("Não é possível gerar uma nota de devolução a partir de uma outra nota de devolução!");
            }
            // Authorized or contingency invoices are accepted, and every other state is rejected.
            if (nota.Estado != NotaFiscalPropriaEstado.Autorizada && nota.Estado != NotaFiscalPropriaEstado.Contingencia)
            {

                throw new Exception("Não é possível formar preço de uma nota não autorizada.");
            }


            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(Page);

            // Generates the return invoice and its bill from the reversal, then a receivable
            // billing of ValorTotal of type Estorno for the query-string person; the caller saves
            // the returned invoice.
            NotaFiscalPropriaVO notaPropria = NotaFiscalPropriaDevolucaoBusiness.GerarNotaFiscalPropriaDevolucao(em, usuario, this.VendaEstorno);
            NotaFiscalPropriaBusiness.GerarFaturaFromEstorno(em, this.VendaEstorno, notaPropria);
            OperacaoFaturamentoReceberBusiness.GerarFaturamento(em, empresaVO, usuario, notaPropria.Operacao.PrimaryKey, this.PessoaPrimaryKey, this.ValorTotal, TipoOperacaoFinanceiraEnum.Estorno, true);

            return notaPropria;
        }

        /// <summary>
        /// Must run inside the caller's transaction. It reloads the reversal, checks the total,
        /// refuses operations already confirmed and requires at least one entered billing. The
        /// result decides the caller's branch: an invoice leads to FaturadoNfe, and null leads to
        /// Faturado.
        /// </summary>
        public NotaFiscalPropriaVO FinalizarEstornoFaturamento(IEntityManager em)
        {
            if (StringUtils.IsEmpty(QueryStringParsed["Operacao"]))
            {
                throw new Exception("Operação inválida.");
            }


            // Reload needed because VendaEstorno is empty on the postback that reaches this
            // method.
            this.LoadVendaEstorno(em);
            this.ValidaFaturamento(em);

            EmpresaVO empresaVO = VendaEstorno.Operacao.Empresa;
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            var opFinanceiraOrigem = TipoOperacaoFinanceiraEnum.Estorno;


            // Checked inside the transaction, in addition to the button hidden on first load.
            if (OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(em, VendaEstorno.Operacao))
            {
                throw new Exception("Não é possível faturar uma operação ja faturada.");
            }

            //*********Fazer faturamento convencional (Sempre EXECUTAR)**************

            OperacaoFaturamentoPagarVO operacaoFaturamentoVO = new OperacaoFaturamentoPagarVO();
            IList<OperacaoFaturamentoPagarVO> operacoesFaturamentoPagar = em.GetAllList(operacaoFaturamentoVO,
                            DetachedCriteria.New(
                                () => operacaoFaturamentoVO.Operacao.Id == VendaEstorno.Operacao.Id,
                                () => operacaoFaturamentoVO.Operacao.Empresa.Id == VendaEstorno.Operacao.Empresa.Id
                            ));
            if (operacoesFaturamentoPagar.Count == 0)
            {
                throw new Exception("Não há nenhum faturamento lançado.");
            }
            //*********Fazer faturamento convencional (Sempre EXECUTAR)**************


            if (!VendaEstorno.NotaDevolucaoFoiEmitidaPeloCliente && VendaEstorno.Venda.NotaFiscalPropria != null)
            {
                this.ConfirmarFaturamentos(em);
                return GerarNotaFiscalPropriaDevolucao(em);
            }
            else if (VendaEstorno.Venda.Estado == VendaEstadoEnum.Concluida)
            {
                this.ConfirmarFaturamentos(em);
                return EstornarVendaECF(em);
            }
            else
            {

                // The person comes from the query-string key, not from VendaEstorno.Pessoa.
                PessoaVO pessoa = new PessoaVO();
                pessoa = EntityUtils.GetEntityByCriteria(em, pessoa,
                    ExpressionList.New(() => pessoa),
                    DetachedCriteria.NewFromKeys(pessoa, this.PessoaPrimaryKey)
                    );

                // Reloaded because the operation's company carries only its id; this query also
                // brings the legal entity's person.
                empresaVO = EntityUtils.GetEntityByCriteria(em, empresaVO,
                    ExpressionList.New(() => empresaVO, () => empresaVO.PessoaJuridica.Pessoa),
                    DetachedCriteria.New(() => empresaVO.Id == VendaEstorno.Operacao.Empresa.Id)
                    );


                // Each entered billing is handled by its payment method. Entries that are not
                // cash, credit or voucher produce no movement here.
                foreach (OperacaoFaturamentoPagarVO item in operacoesFaturamentoPagar)
                {
                    //Efetuar deposito/debito de todo o dinheiro..
                    //faturado em dinheiro na tesouraria ou registradora do usuario logado..
                    if (item.FormaPagamento.MeioPagamento.Dinheiro)
                    {
                        // Cash with a treasury debits the treasury. Otherwise it debits the
                        // entry's own cash register, which must have an open session.
                        if (item.Tesouraria != null)
                        {
                            OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs();
                            args.Empresa = empresaVO;
                            args.Usuario = usuario;
                            args.Operacao = VendaEstorno.Operacao;
                            args.Pessoa = pessoa;
                            args.OperacaoFaturamentoPagar = item;
                            args.CentroCusto = item.CentroCusto;
                            args.Tesouraria = item.Tesouraria;
                            args.TipoOperacaoFinanceiraOrigem = opFinanceiraOrigem;
                            args.observacao = string.Format("Faturamento em [{0}] para Estorno [{1}] referente à Venda [{2}]",
                                    "Dinheiro",
                                    VendaEstorno.Operacao.Id,
                                    VendaEstorno.Venda.Id);
                            OperacaoFaturamentoPagarBusiness.GerarDebitoTesouraria(em, args);
                        }
                        else
                        {
                            FinanceiroRegistradoraVO registradora = item.Registradora;
                            if (registradora == null)
                            {
                                throw new Exception("Este usuário não possui registradora.");
                            }
                            RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);
                            if (registradoraAbertura == null)
                            {
                                throw new Exception("Não há nenhuma registradora aberta para este usuário.");
                            }

                            OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs();
                            args.Empresa = empresaVO;
                            args.Usuario = usuario;
                            args.Operacao = VendaEstorno.Operacao;
                            args.Pessoa = pessoa;
                            args.OperacaoFaturamentoPagar = item;
                            args.CentroCusto = item.CentroCusto;
                            args.RegistradoraAbertura = registradoraAbertura;
                            args.TipoOperacaoFinanceiraOrigem = opFinanceiraOrigem;
                            args.observacao = string.Format("Faturamento em [{0}] para Estorno [{1}] referente à Venda [{2}]",
                                    "Dinheiro",
                                    VendaEstorno.Operacao.Id,
                                    VendaEstorno.Venda.Id);
                            OperacaoFaturamentoPagarBusiness.GerarDebitoRegistradora(em, args);
                        }
                    }
                    //efetuar deposito de tudo que for feito em registradora "GENERICA" do usuario logado.

                    else if (item.FormaPagamento.MeioPagamento.Id == Veltatec.Base.Utils.ConvertibleUtils.ToInteger(MeioPagamentoEnum.Credito))
                    {
                        FinanceiroRegistradoraVO registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, empresaVO, usuario);
                        if (registradora == null)
                        {
                            throw new Exception("Este usuário não possui registradora.");
                        }
                        RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);
                        if (registradoraAbertura == null)
                        {
                            throw new Exception("Não há nenhuma registradora aberta para este usuário.");
                        }

                        OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs();
                        args.Empresa = empresaVO;
                        args.Usuario = usuario;
                        args.Venda = VendaEstorno.Venda;
                        args.Operacao = VendaEstorno.Operacao;
                        args.Pessoa = pessoa;
                        args.OperacaoFaturamentoPagar = item;
                        args.CentroCusto = item.CentroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOperacaoFinanceiraOrigem = opFinanceiraOrigem;
                        args.observacao = string.Format("Faturamento em [{0}] para Estorno [{1}] referente à Venda [{2}]",
                                "Crédito",
                                VendaEstorno.Operacao.Id,
                                VendaEstorno.Venda.Id);
                        OperacaoFaturamentoPagarBusiness.GerarFinanceiroCreditoEstorno(em, args);
                    }
                    else if (item.FormaPagamento.MeioPagamento.Id == Veltatec.Base.Utils.ConvertibleUtils.ToInteger(MeioPagamentoEnum.Vale))
                    {
                        FinanceiroRegistradoraVO registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, empresaVO, usuario);
                        if (registradora == null)
                        {
                            throw new Exception("Este usuário não possui registradora.");
                        }
                        RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora);
                        if (registradoraAbertura == null)
                        {
                            throw new Exception("Não há nenhuma registradora aberta para este usuário.");
                        }

                        OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs();
                        args.Empresa = empresaVO;
                        args.Usuario = usuario;
                        args.Venda = VendaEstorno.Venda;
                        args.Operacao = VendaEstorno.Operacao;
                        args.Pessoa = pessoa;
                        args.OperacaoFaturamentoPagar = item;
                        args.CentroCusto = item.CentroCusto;
                        args.RegistradoraAbertura = registradoraAbertura;
                        args.TipoOperacaoFinanceiraOrigem = opFinanceiraOrigem;
                        args.observacao = string.Format("Faturamento em [{0}] para Estorno [{1}] referente à Venda [{2}]",
                                "Vale",
                                VendaEstorno.Operacao.Id,
                                VendaEstorno.Venda.Id);
                        OperacaoFaturamentoPagarBusiness.GerarFinanceiroValeEstorno(em, args);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same sequence as the return invoice path, but the invoice is generated for a concluded
        /// sale, with the matching bill and a receivable billing of ValorTotal.
        /// </summary>
        private NotaFiscalPropriaVO EstornarVendaECF(IEntityManager em)
        {
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
            EmpresaVO empresaVO = PageUtils.GetEmpresaLogada(Page);

            NotaFiscalPropriaVO notaPropria = NotaFiscalBusiness.GerarNotaFiscalPropriaVendaEcf(em, usuario, this.VendaEstorno);
            NotaFiscalPropriaBusiness.GerarFaturaFromEstorno(em, this.VendaEstorno, notaPropria);
            OperacaoFaturamentoReceberBusiness.GerarFaturamento(em, empresaVO, usuario, notaPropria.Operacao.PrimaryKey, this.PessoaPrimaryKey, this.ValorTotal, TipoOperacaoFinanceiraEnum.Estorno, true);
            return notaPropria;

        }
    }
}

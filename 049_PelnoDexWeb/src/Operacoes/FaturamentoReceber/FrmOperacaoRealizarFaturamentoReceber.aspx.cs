/*
 * Runs the step that confirms billing of an operation's receivables: it reads the operation,
 * total, financial operation type and client from encrypted query string values, and it hosts a
 * supervisor release control. Confirming asks the user, clears the release control and starts its
 * release check. Billing is wired to the control's LiberacaoAceita event, so it runs only when
 * that control raises it. LiberarFaturamento then opens one transaction around
 * FinalizarFaturamento. That method checks the launched total, refuses an operation that is
 * already billed, and creates a cash debit or a financial entry for each launched row according to
 * its payment means. Any exception rolls back everything written so far.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.FaturamentoReceber;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoRealizarFaturamentoReceber : WPGenerica
    {
        public const string NOTA_FISCAL_LIBERACAO = "notafiscal";
        /// <summary>
        /// Starts as null and is replaced by an empty OperacaoVO on every request. It is filled
        /// from the database only on the first load or inside FinalizarFaturamento, so on a
        /// postback it holds no data until it is reloaded.
        /// </summary>
        private OperacaoVO Operacao = null;

        /// <summary>
        /// Built in OnInit instead of in markup; its events are subscribed across OnInit and
        /// Page_Load, which run on every request.
        /// </summary>
        protected Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        protected String ClientePrimaryKey { get; set; }

        private bool IsDevolucao { get; set; }
        private string TabId { get; set; }

        /// <summary>
        /// Decrypted total of the operation in Page_Load; ValidaFaturamento compares the launched
        /// amounts against it.
        /// </summary>
        private decimal ValorTotal { get; set; }

        /// <summary>
        /// Keeps the encrypted ValorTotal exactly as it came in the query string.
        /// </summary>
        private string ValorTotalString { get; set; }

        private TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }

        #region Eventos da página
        /// <summary>
        /// The release control is created and added to pnlGenerico in OnInit, before Page_Load, so
        /// it exists on every postback and can raise its direct events back to this page.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            this.OperacaoLiberacaoControl = new Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            // VerificarLiberacoes is subscribed here, but its handler has an empty body.
            this.OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
            // Fills the observation of a release record when the control asks for its data.
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;

            this.pnlGenerico.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Subscribed in Page_Load; its body is empty.
        /// </summary>
        private void OperacaoLiberacaoControl_WindowHide(object sender, Ext.Net.DirectEventArgs e)
        {
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // These subscriptions are repeated on every request because event handlers are not
            // kept between postbacks.
            this.OperacaoLiberacaoControl.WindowHide += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.OperacaoLiberacaoControl_WindowHide);
            // Billing is started only through this event, not directly by btnConfirmar_Click.
            this.OperacaoLiberacaoControl.LiberacaoAceita += LiberarFaturamento;

            // Each query string value is decrypted before use. TipoOperacaoFinanceira goes from
            // the decrypted text to an integer and then to the enum member with that value.
            TabId = EncryptUtils.Decrypt(Request.QueryString["TabId"]);
            ValorTotalString = Request.QueryString["ValorTotal"];
            // The decrypted text is parsed by ConvertibleUtils.ToDecimalPTBR.
            ValorTotal = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(ValorTotalString));
            TipoOperacaoFinanceira = EnumUtils.GetEnumByValue<TipoOperacaoFinanceiraEnum>(ConvertibleUtils.ToInteger(Veltatec.Base.Utils.EncryptUtils.Decrypt(Request.QueryString["TipoOperacaoFinanceira"])));
            ClientePrimaryKey = EncryptUtils.Decrypt(Request.QueryString["Cliente"]);

            // Hands the page's hidden fields to the release control so it can store its keys and
            // grid pre-filters in them.
            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
            OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

            // Empty instance used as the template for the key lookup in LoadOperacao(em).
            Operacao = new OperacaoVO();

            ConfigureButtons();

            btnConfirmar.DirectEvents.Click.Event += btnConfirmar_Click;
            // With ParameterMode.Raw the value is sent as a JavaScript expression. The browser
            // runs confirmar(...) and posts its result, which btnConfirmar_Click reads as a
            // boolean.
            btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", String.Format("confirmar('Deseja realmente confirmar o faturamento?')"),
                                                                Ext.Net.ParameterMode.Raw));
            pnlFaturamento.DirectEvents.Activate.Event += pnlFaturamento_Activate;

            // The operation is loaded, and the already-billed check runs, only on the first
            // request. Postbacks rely on FinalizarFaturamento reloading the operation.
            if (!IsPostBack)
            {
                LoadOperacao();

                if (OperacaoFaturamentoReceberBusiness.HasFaturamentoGerado(Operacao))
                {
                    // Hiding the button is only a convenience; FinalizarFaturamento repeats the
                    // check inside its transaction.
                    this.btnConfirmar.Visible = false;
                }
            }
        }

        /// <summary>
        /// Each time the billing panel is activated its content is cleared and the child billing
        /// page is loaded again. The operation key and total are re-encrypted into the child's
        /// query string.
        /// </summary>
        void pnlFaturamento_Activate(object sender, Ext.Net.DirectEventArgs e)
        {
            this.pnlFaturamento.ClearContent();
            ControlUtils.LoadPage(this.pnlFaturamento, "~/Operacoes/FaturamentoReceber/FrmOperacaoFaturamentoReceber.aspx",
                QueryStringArray.New(QueryString.New("Operacao", EncryptUtils.Encrypt(this.QueryStringParsed["Operacao"])),
                QueryString.New("ValorTotal", EncryptUtils.Encrypt(this.QueryStringParsed["ValorTotal"]))
            ));
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // Fixed text stored as the observation of every release record raised from this page.
            operacaoLiberacao.Observacao = "Faturamento";
        }

        protected void VerificarLiberacoes()
        {

        }

        #endregion Eventos da página

        #region Carregamento dos Componentes da Página

        /// <summary>
        /// Read-only load: a transaction is begun and the connection is closed without a commit. On
        /// failure it rolls back and rethrows, so the error reaches the page.
        /// </summary>
        private void LoadOperacao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
            {
                try
                {
                    em.BeginTransaction();
                    this.LoadOperacao(em);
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
        /// Looks up the operation by the key in QueryStringParsed["Operacao"], using the current
        /// Operacao instance as the template. The result replaces the field.
        /// </summary>
        private void LoadOperacao(IEntityManager em)
        {
            Operacao = EntityUtils.GetEntityByKeys<OperacaoVO>(em, Operacao,
                                                               this.QueryStringParsed["Operacao"]);
        }

        private void ConfigureButtons()
        {
            // Voltar only gets a client-side listener built by GetDestroyParentControl, so closing
            // needs no server round trip.
            btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");
        }

        #endregion Carregamento dos Componentes da Página

        /// <summary>
        /// A false result from the browser dialog stops here. An unparsable value makes
        /// Convert.ToBoolean throw, and the catch shows that as an application error.
        /// </summary>
        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                bool confirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);
                if (!confirmacao)
                {
                    return;
                }
                // The release state is cleared before each check so that releases from an earlier
                // attempt are not reused.
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// All billing writes share one transaction. The commit and success message happen only if
        /// FinalizarFaturamento finishes. Any exception rolls back, is rethrown, and is shown by
        /// the outer catch.
        /// </summary>
        private void LiberarFaturamento()
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity), null))
                {
                    try
                    {
                        em.BeginTransaction();
                        this.FinalizarFaturamento(em);
                        em.CommitTransaction();
                        ControlUtils.ShowMessageBox("Faturamento realizado com sucesso.");
                        // After a successful commit, the same client script used by Voltar closes
                        // the parent container.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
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
        /// Throws unless the amount launched for the operation reaches ValorTotal. For example,
        /// with ValorTotal 150.00, a launched total of 100.00 throws, while 150.00 or more returns
        /// true. The IsDevolucao flag is passed to the business query unchanged.
        /// </summary>
        private bool ValidaFaturamento(IEntityManager em)
        {
            var totalFaturado = OperacaoFaturamentoReceberBusiness.GetTotalLancado(em, Operacao, IsDevolucao);

            if (totalFaturado < ValorTotal)
            {
                throw new Exception("O valor lançado não atingiu o valor total da operação.");
            }
            return true;
        }

        /// <summary>
        /// Must run inside a transaction the caller has begun; it never commits or rolls back
        /// itself. Steps run in a fixed order: check the key, reload the operation, validate the
        /// total, check that it is not already billed, then generate entries. A failure at any step
        /// leaves the caller to undo the earlier writes.
        /// </summary>
        public void FinalizarFaturamento(IEntityManager em)
        {
            try
            {
                // Without an operation key, LoadOperacao(em) would have nothing to look up, so the
                // method stops here first.
                if (StringUtils.IsEmpty(this.QueryStringParsed["Operacao"]))
                {
                    throw new Exception("Operação inválida.");
                }
                // Reloads with the caller's entity manager because the Operacao field is empty on
                // postbacks.
                this.LoadOperacao(em);

                ValidaFaturamento(em);

                EmpresaVO empresa = Operacao.Empresa;
                var usuario = PageUtils.GetUsuarioLogado(this.Page);
                var tipoOperacaoFinanceiraOrigem = TipoOperacaoFinanceira;

                // Checked again inside the transaction, even though Page_Load hid the button,
                // because a page opened earlier can still post.
                if (OperacaoFaturamentoReceberBusiness.HasFaturamentoGerado(em, Operacao))
                {
                    throw new Exception("Não é possível faturar uma operação ja faturada.");
                }

                OperacaoFaturamentoReceberVO filterFaturamento = new OperacaoFaturamentoReceberVO();
                // Only the row, its payment method and that method's means are read: the whole graph
                // of a row joins more tables than MariaDB allows in one query (61).
                var operacoesFaturamento = em.GetAllList<OperacaoFaturamentoReceberVO>(filterFaturamento,
                                                                                       ExpressionList.New(() => filterFaturamento, () => filterFaturamento.FormaPagamento, () => filterFaturamento.FormaPagamento.MeioPagamento),
                                                                                       DetachedCriteria.New(
                                                                                           () => filterFaturamento.Operacao.Id == Operacao.Id,
                                                                                           () =>
                                                                                           filterFaturamento.Operacao.Empresa.Id ==
                                                                                           Operacao.Empresa.Id));

                // An operation with no launched rows is refused, so a successful run always
                // produces at least one row to process.
                if (operacoesFaturamento.Count == 0)
                {
                    throw new Exception("Não há nenhum faturamento lançado.");
                }

                // The client is looked up by the decrypted key from the query string, not from the
                // operation.
                ClienteVW clienteVW = new ClienteVW();
                clienteVW = EntityUtils.GetEntityByCriteria<ClienteVW>(em, clienteVW,
                                                                       ExpressionList.New(() => clienteVW),
                                                                       DetachedCriteria.NewFromKeys<ClienteVW>(clienteVW, this.ClientePrimaryKey));

                // The company is reloaded with its PessoaJuridica.Pessoa graph, and this fuller
                // instance is the one passed to every args object below.
                empresa = EntityUtils.GetEntityByCriteria<EmpresaVO>(em, empresa,
                                                                     ExpressionList.New(() => empresa, () => empresa.PessoaJuridica.Pessoa),
                                                                     DetachedCriteria.New(() => empresa.Id == Operacao.Empresa.Id));
                // Each launched row takes exactly one branch. Cash is checked first; the other
                // means are tried in the order Duplicata, Cartao, Cheque, Boleto. A row matching
                // none of them gets no financial entry.
                foreach (OperacaoFaturamentoReceberVO operacaoFaturamento in operacoesFaturamento)
                {
                    OperacaoFaturamentoReceberParcelaVO operacoesFaturamentoParcela = new OperacaoFaturamentoReceberParcelaVO();

                    // Cash never reads installments. It goes to the row's own treasury when one is
                    // set, otherwise to the user's cash register.
                    if (operacaoFaturamento.FormaPagamento.MeioPagamento.Dinheiro)
                    {
                        if (operacaoFaturamento.Tesouraria != null)
                        {
                            // The treasury case uses the row's own cost centre.
                            OperacaoFaturamentoReceberArgs faturamentoDebitoArgs = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = operacaoFaturamento.CentroCusto,
                                Tesouraria = operacaoFaturamento.Tesouraria,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem
                            };
                            OperacaoFaturamentoReceberBusiness.GerarDebitoRegistradora(em, faturamentoDebitoArgs);
                        }
                        else
                        {
                            // Without a treasury, the user's default register is needed and it
                            // must have an open session. Either missing value throws and rolls
                            // back the whole billing.
                            FinanceiroRegistradoraVO registradora = RegistradoraBusiness.GetRegistradoraPadrao(em, empresa, usuario);

                            if (registradora == null)
                            {
                                throw new Exception("Este usuário não possui registradora.");
                            }

                            // A null second argument is passed when looking up the open session of
                            // this register.
                            RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, registradora, null);

                            if (registradoraAbertura == null)
                            {
                                throw new Exception("Não há nenhuma registradora aberta para este usuário.");
                            }

                            // The register case uses the cost centre of the payment method instead
                            // of the row's.
                            FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
                            OperacaoFaturamentoReceberArgs faturamentoDebitoArgs = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = centroCusto,
                                RegistradoraAbertura = registradoraAbertura,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem
                            };
                            OperacaoFaturamentoReceberBusiness.GerarDebitoRegistradora(em, faturamentoDebitoArgs);
                        }
                    }
                    else
                    {
                        // The installments of this row are loaded, filtered by the row, its
                        // operation and the company, and passed to every non-cash generator below.
                        IList<OperacaoFaturamentoReceberParcelaVO> operacoesFatParcelas = em.GetAllList(operacoesFaturamentoParcela,
                                                                                                        ExpressionList.New(() => operacoesFaturamentoParcela),
                                                                                                        DetachedCriteria.New(
                                                                                                            () =>
                                                                                                            operacoesFaturamentoParcela.OperacaoFaturamentoReceber.Id ==
                                                                                                            operacaoFaturamento.Id,
                                                                                                            () =>
                                                                                                            operacoesFaturamentoParcela.OperacaoFaturamentoReceber
                                                                                                                                               .Operacao.Id ==
                                                                                                            operacaoFaturamento.Operacao.Id,
                                                                                                            () =>
                                                                                                            operacoesFaturamentoParcela.OperacaoFaturamentoReceber
                                                                                                                                               .Operacao
                                                                                                                                               .Empresa.Id ==
                                                                                                            operacaoFaturamento.Operacao
                                                                                                                               .Empresa.Id));
                        // Gera finaneiro com base no tipo de meio de pgto da forma de pgto
                        if (operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Duplicata))
                        {
                            // Duplicata, Cheque and Boleto are matched by the means' Id against
                            // the enum value, while Cartao is matched by its flag. A means whose
                            // Id is Duplicata is therefore handled before the flag is checked.
                            FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
                            OperacaoFaturamentoReceberArgs argsCredito = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = centroCusto,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
                                OperacaoFaturamentoReceberParcelaList = operacoesFatParcelas
                            };
                            // The Duplicata, Cartao, Cheque and Boleto branches all build the same
                            // args, using the payment method's cost centre and the installment
                            // list. They differ only in the business method called, and Boleto
                            // also sets Cedente.
                            OperacaoFaturamentoReceberBusiness.GerarFinanceiroDuplicata(em, argsCredito);
                        }
                        else if (operacaoFaturamento.FormaPagamento.MeioPagamento.Cartao)
                        {
                            FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
                            OperacaoFaturamentoReceberArgs argsCredito = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = centroCusto,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
                                OperacaoFaturamentoReceberParcelaList = operacoesFatParcelas
                            };
                            OperacaoFaturamentoReceberBusiness.GerarFinanceiroCartao(em, argsCredito);
                        }
                        else if (operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Cheque))
                        {
                            FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
                            OperacaoFaturamentoReceberArgs argsCredito = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = centroCusto,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
                                OperacaoFaturamentoReceberParcelaList = operacoesFatParcelas
                            };
                            OperacaoFaturamentoReceberBusiness.GerarFinanceiroCheque(em, argsCredito);
                        }
                        else if (operacaoFaturamento.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Boleto))
                        {
                            // Boleto also needs the company's default Cedente, read from its
                            // financial preferences with false as the last argument.
                            FinanceiroCentroCustoVO centroCusto = operacaoFaturamento.FormaPagamento.CentroCusto;
                            OperacaoFaturamentoReceberArgs argsCredito = new OperacaoFaturamentoReceberArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Cliente = clienteVW,
                                OperacaoFaturamentoReceber = operacaoFaturamento,
                                CentroCusto = centroCusto,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceiraOrigem,
                                OperacaoFaturamentoReceberParcelaList = operacoesFatParcelas,
                                Cedente = PreferenciaEmpresaFinanceiroBusiness.GetCedentePadrao(em, empresa, false),
                            };
                            OperacaoFaturamentoReceberBusiness.GerarFinanceiroBoleto(em, argsCredito);
                        }
                    }
                }
            }
            catch
            {
                // Rethrows the original exception unchanged, so LiberarFaturamento's rollback and
                // error message still run.
                throw;
            }
        }
    }
}

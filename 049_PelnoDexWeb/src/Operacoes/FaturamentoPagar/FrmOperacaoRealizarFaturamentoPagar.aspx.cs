/*
 * Confirms the payables billing of one operation and, when asked, turns its billing rows into
 * financial entries. Each request, Page_Load decrypts the operation context from the query string
 * and wires the supervisor-release control. The confirm button first asks the user to confirm in
 * the browser; then VerificarLiberacoes compares the launched total with the operation total and
 * either throws, adds a release request, or adds nothing. When the control raises LiberacaoAceita,
 * LiberarFaturamento opens one transaction and FinalizarFaturamento sends each billing row to a
 * business generator picked by its payment means.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business;
using PelnoDex.Business.Arguments;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Faturamento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.FaturamentoPagar
{
    public class FrmOperacaoRealizarFaturamentoPagar : Gui.Web.Pages.WPGenerica
    {
        public const string NOTA_FISCAL_LIBERACAO = "notafiscal";

        /// <summary>
        /// Holds only an empty instance on postbacks; VerificarLiberacoes sets its key from the
        /// query string, and FinalizarFaturamento reloads it through the caller's entity manager
        /// before use.
        /// </summary>
        private OperacaoVO Operacao;

        protected Ext.Net.Viewport Viewport1;
        protected PPanel pnlGenerico;
        protected Ext.Net.Toolbar toolBarButtons;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PCheckBox chkGerarFinanceiro;
        protected PHidden HiddenPreVenda;
        /// <summary>
        /// These two hidden fields are handed to the release control in Page_Load, so the keys of
        /// pending releases and the grid's pre-filters live in this page's markup.
        /// </summary>
        protected PHidden hiddenLiberacaoKeys;
        protected PHidden hiddenLiberacaoPreFilters;
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PTabPanel tabPreVenda;
        protected PPanel pnlFaturamento;

        /// <summary>
        /// Created in code rather than markup, so it exists only after OnInit has added it to
        /// pnlGenerico.
        /// </summary>
        protected Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        protected string PessoaPrimaryKey { get; set; }

        /// <summary>
        /// TabId, ValorTotal, ValorTotalString and TipoOperacaoFinanceira are not kept between
        /// requests; Page_Load fills them again from the encrypted query string on every postback.
        /// </summary>
        private string TabId { get; set; }

        private decimal ValorTotal { get; set; }

        private string ValorTotalString { get; set; }

        private TipoOperacaoFinanceiraEnum TipoOperacaoFinanceira { get; set; }

        /// <summary>
        /// The release callbacks are subscribed before the control is added to the panel, so they
        /// are in place for every event the control raises during this request.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.OperacaoLiberacaoControl = new Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            this.OperacaoLiberacaoControl.VerificarLiberacoes += new Action(this.VerificarLiberacoes);
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao += new Action<SupervisorOperacaoLiberacaoVO>(this.PreencherDadosLiberacao);

            this.pnlGenerico.Controls.Add(this.OperacaoLiberacaoControl);
        }

        private void OperacaoLiberacaoControl_WindowHide(object sender, Ext.Net.DirectEventArgs e)
        {
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // The page object is rebuilt on each request, so these subscriptions must be made
            // again on every load, postbacks included; direct events are raised after Load, so
            // they find the handlers attached.
            this.OperacaoLiberacaoControl.WindowHide += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.OperacaoLiberacaoControl_WindowHide);
            this.OperacaoLiberacaoControl.LiberacaoAceita += new Action(this.LiberarFaturamento);

            this.TabId = EncryptUtils.Decrypt(this.Request.QueryString["TabId"]);
            this.ValorTotalString = this.Request.QueryString["ValorTotal"];
            // The encrypted value is decrypted and then parsed by the pt-BR decimal converter; the
            // raw encrypted string is also kept in ValorTotalString.
            this.ValorTotal = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(this.ValorTotalString));
            // The decrypted text is turned into an integer and mapped onto the enum, which decides
            // later whether a total mismatch is fatal for supplier notes.
            this.TipoOperacaoFinanceira = EnumUtils.GetEnumByValue<TipoOperacaoFinanceiraEnum>(ConvertibleUtils.ToInteger(EncryptUtils.Decrypt(this.Request.QueryString["TipoOperacaoFinanceira"])));
            this.PessoaPrimaryKey = EncryptUtils.Decrypt(this.Request.QueryString["Pessoa"]);

            this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
            this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

            this.Operacao = new OperacaoVO();
            this.ConfigureButtons();

            this.btnConfirmar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.btnConfirmar_Click);
            // Raw mode makes the browser evaluate confirmar(...) and send its result as the
            // Confirmacao parameter, which btnConfirmar_Click reads as a boolean.
            this.btnConfirmar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("Confirmacao", string.Format("confirmar('Deseja realmente confirmar o faturamento?')"), Ext.Net.ParameterMode.Raw));

            this.pnlFaturamento.DirectEvents.Activate.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.pnlFaturamento_Activate);

            // The operation is read, and the confirm button hidden, only on the first load; once
            // hidden, the button cannot start the release check on later postbacks.
            if (!this.IsPostBack)
            {
                this.LoadOperacao();

                if (PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(this.Operacao))
                {
                    this.btnConfirmar.Visible = false;
                }
            }
        }

        private void pnlFaturamento_Activate(object sender, Ext.Net.DirectEventArgs e)
        {
            // Clearing first keeps repeated tab activations from stacking copies of the child page
            // inside the panel.
            this.pnlFaturamento.ClearContent();

            // The child page gets the operation key and total re-encrypted from QueryStringParsed,
            // so it works on the same operation this page does.
            ControlUtils.LoadPage(this.pnlFaturamento, "~/Operacoes/FaturamentoPagar/FrmOperacaoFaturamentoPagar.aspx", QueryStringArray.New(
                QueryString.New("Operacao", EncryptUtils.Encrypt(this.QueryStringParsed["Operacao"])),
                QueryString.New("ValorTotal", EncryptUtils.Encrypt(this.QueryStringParsed["ValorTotal"]))
            ));
        }

        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // Every release request raised from this page carries the fixed observation
            // "Faturamento".
            operacaoLiberacao.Observacao = "Faturamento";
        }

        /// <summary>
        /// Runs as the release control's VerificarLiberacoes callback. Example: launched 950.00
        /// against an operation total of 1000.00 differ, so for an NFFornecedor operation whose
        /// company requires exact values the method throws; otherwise it files a release request
        /// with the same two-decimal message.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            // Only the key is set here; GetTotalLancado receives an operation that has not been
            // loaded from the database.
            ManagedEntityUtils.SetPrimaryKey(this.Operacao, this.QueryStringParsed["Operacao"]);

            decimal vlrTotalLancado = PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancado(this.Operacao);

            if (vlrTotalLancado != this.ValorTotal)
            {
                if (this.TipoOperacaoFinanceira == TipoOperacaoFinanceiraEnum.NFFornecedor &&
                    PreferenciaEmpresaEFDBusiness.IsNotaFiscalFornecedorFaturamentoValorExato(PageUtils.GetEmpresaLogada(this.Page)))
                {
                    // This exception is not caught here; when the check is started by
                    // btnConfirmar_Click, that method's catch shows the message, and no release
                    // request is added.
                    throw new Exception(string.Format("Valor lançado (R${0:0.00}) diferente da operação (R${1:0.00}).", vlrTotalLancado, this.ValorTotal));
                }

                // A mismatch in any other case does not stop the flow; it becomes a release
                // request that a supervisor must accept before LiberarFaturamento runs.
                this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ValorFaturamentoPagarDiferenteOperacao(this.Operacao, string.Format("Valor lançado (R${0:0.00}) diferente da operação (R${1:0.00}).", vlrTotalLancado, this.ValorTotal)));
            }
        }

        /// <summary>
        /// Opens its own entity manager for a read only; if the read throws, the transaction is
        /// rolled back and the exception goes no further, so Operacao keeps its previous instance.
        /// </summary>
        private void LoadOperacao()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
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
                }
            }
        }

        private void LoadOperacao(IEntityManager em)
        {
            // The current Operacao is used as the template and is replaced by the entity found for
            // the key from the query string.
            this.Operacao = EntityUtils.GetEntityByKeys(em, this.Operacao, this.QueryStringParsed["Operacao"]);
        }

        private void ConfigureButtons()
        {
            // Voltar closes the parent container on the client with no server round trip.
            this.btnVoltar.Listeners.Click.Handler = ControlUtils.GetDestroyParentControl("");
        }

        #region Generate Operacoes
        private void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Holds the result of the browser confirm dialog; false means the user cancelled,
                // so no release check is started.
                bool isConfirmacao = Convert.ToBoolean(e.ExtraParams["Confirmacao"]);

                if (isConfirmacao == false)
                    return;

                // Pending releases from an earlier attempt are cleared, so each confirmation
                // starts a fresh check.
                this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();

                this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs when the release control raises LiberacaoAceita. All billing writes share one
        /// transaction; the success message and closing of the parent are issued only after the
        /// commit, and any failure rolls everything back and is shown as an application error.
        /// </summary>
        private void LiberarFaturamento()
        {
            try
            {
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        this.FinalizarFaturamento(em);

                        em.CommitTransaction();

                        ControlUtils.ShowMessageBox("Faturamento realizado com sucesso.");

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

        private bool ValidaFaturamento()
        {
            decimal vlrTotalLancado = PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancado(this.Operacao);

            if (vlrTotalLancado < this.ValorTotal)
            {
                throw new Exception("O valor lançado não atingiu o valor total da operação.");
            }

            return true;
        }

        /// <summary>
        /// Works inside the caller's transaction, so nothing is written unless the caller commits.
        /// If chkGerarFinanceiro is unchecked, no rows are read and no entries are generated, and
        /// LiberarFaturamento still commits and reports success.
        /// </summary>
        public void FinalizarFaturamento(IEntityManager em)
        {
            try
            {
                if (StringUtils.IsEmpty(this.QueryStringParsed["Operacao"]))
                    throw new Exception("Operação inválida.");

                // Reloads the operation with the caller's entity manager, so the company and id
                // used below come from the same transaction.
                LoadOperacao(em);

                if (chkGerarFinanceiro.Checked)
                {
                    EmpresaVO empresa = this.Operacao.Empresa;
                    UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                    TipoOperacaoFinanceiraEnum tipoOperacaoFinanceira = this.TipoOperacaoFinanceira;

                    // The already-billed check is repeated inside the transaction, because hiding
                    // the button on first load does not stop a second request from getting here.
                    if (PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.HasFaturamentoConfirmado(em, this.Operacao))
                        throw new Exception("Não é possível faturar uma operação ja faturada.");

                    OperacaoFaturamentoPagarVO operacaoFaturamento = new OperacaoFaturamentoPagarVO();
                    // The schedule rows are filtered by both operation and company. Only the row, its
                    // payment method and that method's means are read: the whole graph of a row joins
                    // more tables than MariaDB allows in one query (61).
                    IList<OperacaoFaturamentoPagarVO> list = em.GetAllList(operacaoFaturamento, ExpressionList.New(() => operacaoFaturamento, () => operacaoFaturamento.FormaPagamento, () => operacaoFaturamento.FormaPagamento.MeioPagamento), DetachedCriteria.New(() => operacaoFaturamento.Operacao.Id == this.Operacao.Id, () => operacaoFaturamento.Operacao.Empresa.Id == this.Operacao.Empresa.Id));

                    // An operation with no billing rows is refused before any entry is generated.
                    if (list.Count == 0)
                        throw new Exception("Não há nenhum faturamento lançado.");

                    PessoaVO pessoa = new PessoaVO();
                    // The person is read by the primary key passed in the query string, not taken
                    // from the operation.
                    pessoa = EntityUtils.GetEntityByCriteria<PessoaVO>(em, pessoa, ExpressionList.New(() => pessoa), DetachedCriteria.NewFromKeys(pessoa, this.PessoaPrimaryKey));

                    // The company is reloaded with its legal-entity person, since the operation
                    // was loaded by keys without that path.
                    empresa = EntityUtils.GetEntityByCriteria<EmpresaVO>(em, empresa, ExpressionList.New(() => empresa, () => empresa.PessoaJuridica.Pessoa), DetachedCriteria.New(() => empresa.Id == this.Operacao.Empresa.Id));

                    // Each row is dispatched by its payment means in this order: the cash flag,
                    // then the credit id, then, after loading its installments, duplicata, the
                    // card flag, cheque and boleto. A row matching none of them generates nothing.
                    foreach (OperacaoFaturamentoPagarVO operacaoFaturamentoItem in list)
                    {
                        // Serves only as the query template for the installment list in the last
                        // branch.
                        OperacaoFaturamentoPagarParcelaVO operacaoFaturamentoParcela = new OperacaoFaturamentoPagarParcelaVO();
                        RegistradoraAberturaVO registradoraAbertura = null;

                        if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Dinheiro)
                        {
                            // Cash rows tied to a register need an open session for it; a closed
                            // register throws, and in LiberarFaturamento that rolls back the
                            // entries already generated for earlier rows in this loop.
                            if (operacaoFaturamentoItem.Registradora != null)
                            {
                                registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(em, operacaoFaturamentoItem.Registradora);

                                if (registradoraAbertura == null)
                                {
                                    throw new Exception(string.Format("A registradora[{0:0}] não está aberta.", operacaoFaturamentoItem.Registradora.Id));
                                }
                            }

                            // Cash rows with no register reach here with RegistradoraAbertura null
                            // and pass their treasury and bank account instead.
                            OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Pessoa = pessoa,
                                OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                RegistradoraAbertura = registradoraAbertura,
                                Tesouraria = operacaoFaturamentoItem.Tesouraria,
                                ContaBancaria = operacaoFaturamentoItem.ContaBancaria,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira
                            };

                            PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarDebitoRegistradora(em, args);
                        }
                        else if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Credito))
                        {
                            // Credit rows are sent without installments or register data.
                            OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                            {
                                Empresa = empresa,
                                Usuario = usuario,
                                Operacao = Operacao,
                                Pessoa = pessoa,
                                OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira
                            };

                            PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarFinanceiroCreditoFornecedorNegativo(em, args);
                        }
                        else
                        {
                            // Installments are filtered by row, operation and company together,
                            // and are read before the means is matched, so a row that matches no
                            // branch below still costs this query.
                            IList<OperacaoFaturamentoPagarParcelaVO> operacaoFaturamentoParcelaList = em.GetAllList(operacaoFaturamentoParcela, ExpressionList.New(() => operacaoFaturamentoParcela), DetachedCriteria.New(() => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Id == operacaoFaturamentoItem.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Id == operacaoFaturamentoItem.Operacao.Id, () => operacaoFaturamentoParcela.OperacaoFaturamentoPagar.Operacao.Empresa.Id == operacaoFaturamentoItem.Operacao.Empresa.Id));

                            if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Duplicata))
                            {
                                OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                                {
                                    Empresa = empresa,
                                    Usuario = usuario,
                                    Operacao = Operacao,
                                    Pessoa = pessoa,
                                    OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                    CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                    TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira,
                                    OperacaoFaturamentoPagarParcelaList = operacaoFaturamentoParcelaList
                                };

                                PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarFinanceiroDuplicata(em, args);
                            }
                            else if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Cartao)
                            {
                                OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                                {
                                    Empresa = empresa,
                                    Usuario = usuario,
                                    Operacao = Operacao,
                                    Pessoa = pessoa,
                                    OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                    CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                    TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira,
                                    OperacaoFaturamentoPagarParcelaList = operacaoFaturamentoParcelaList
                                };

                                PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarFinanceiroCartao(em, args);
                            }
                            else if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Cheque))
                            {
                                OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                                {
                                    Empresa = empresa,
                                    Usuario = usuario,
                                    Operacao = Operacao,
                                    Pessoa = pessoa,
                                    OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                    CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                    TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira,
                                    OperacaoFaturamentoPagarParcelaList = operacaoFaturamentoParcelaList
                                };

                                PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarFinanceiroCheque(em, args);
                            }
                            else if (operacaoFaturamentoItem.FormaPagamento.MeioPagamento.Id == ConvertibleUtils.ToInteger(MeioPagamentoEnum.Boleto))
                            {
                                // Boleto is the only means that also passes the row's fee value to
                                // its generator.
                                OperacaoFaturamentoPagarArgs args = new OperacaoFaturamentoPagarArgs
                                {
                                    Empresa = empresa,
                                    Usuario = usuario,
                                    Operacao = Operacao,
                                    Pessoa = pessoa,
                                    OperacaoFaturamentoPagar = operacaoFaturamentoItem,
                                    CentroCusto = operacaoFaturamentoItem.CentroCusto,
                                    TipoOperacaoFinanceiraOrigem = tipoOperacaoFinanceira,
                                    OperacaoFaturamentoPagarParcelaList = operacaoFaturamentoParcelaList,
                                    TaxaValor = operacaoFaturamentoItem.TaxaValor
                                };

                                PelnoDex.Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GerarFinanceiroBoleto(em, args);
                            }
                        }
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Atributos

        #region Master
        /// <summary>
        /// Hides the base Master property with a typed cast, so callers get WMGenericBase members
        /// without casting; a master page of another type fails at the cast.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get { return (Gui.Master.Pages.WMGenericBase)base.Master; }
        }
        #endregion
        #endregion
    }
}

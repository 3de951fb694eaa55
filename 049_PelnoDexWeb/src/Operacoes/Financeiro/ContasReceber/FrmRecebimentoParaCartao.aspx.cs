/*
 * Records a card receipt for one receipt operation, identified by an encrypted key in the query
 * string. The page loads the operation's installments and proposes a card fee: the sum of each
 * installment's capital times its card fee percentage, shown in an editable field. Confirming goes
 * through the release control. If the typed fee differs from the computed one after formatting, a
 * supervisor release listing the installment numbers is requested. When the control raises its
 * accepted event, IncluirContaBancaria writes the receipt operation, the bank movements and the
 * per-installment fee shares in one transaction. Page_Load must run on each request before any
 * handler, because it reads the query string, sets the company and user fields and wires the
 * control.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Financeiro;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Cartao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmRecebimentoParaCartao : Gui.Web.Pages.WPGenerica
    {
        // Protected
        /// <summary>
        /// Atributo que controla o operacaoLiberacao.
        /// </summary>        
        protected Gui.Controls.Operacao.Supervisao.UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        // Private
        /// <summary>
        /// Atributo que controla o usuario.
        /// </summary>
        private UsuarioVO usuario;

        /// <summary>
        /// Atributo que controla o empresa.
        /// </summary>
        private EmpresaVO empresa;

        /// <summary>
        /// Atributo que controla o OperacaoPrimaryKey.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        /// <summary>
        /// Atributo que controla o ValorMaximo.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        /// <summary>
        /// Atributo que controla o ValorPrePreenchido.
        /// </summary>
        public decimal? ValorPrePreenchido { get; set; }

        /// <summary>
        /// Atributo que controla o ParentButton.
        /// </summary>
        public string ParentButton { get; set; }

        /// <summary>
        /// Atributo que controla o IsLancamentosSeparados.
        /// </summary>
        public bool IsLancamentosSeparados { get; set; }

        /// <summary>
        /// Handler for the control's PreencherDadosLiberacao event. It builds the release
        /// observation from the logged user's id and name, the fee recomputed from the database and
        /// formatted, and the raw text the user typed.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            // This local reads the user from the page again and hides the field of the same name.
            UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
            operacaoLiberacao.Observacao =
                string.Format("O usuário: {0} - {1} alterou a taxa de cartão calculada pelo sistema no valor de: {2} para o valor: {3}.",
                              usuario.Id, usuario.Nome,
                              FormaterUtils.FormatDecimal(this.CalcularTaxaCartaoValorTotal()),
                              txtCartaoTaxaValor.Value);
        }

        #region [ Events ]

        /// <summary>
        /// Método responsável por controlar o evento de inicialização da página.
        /// </summary>
        /// <param name="sender">Controle que disparou o evento.</param>
        /// <param name="e">Evento lançado pelo controle.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Any exception during loading is caught and shown as an application error message, so
            // later setup steps are skipped.
            try
            {
                base.Page_Load(sender, e);
                // The control is created and wired on every request, postbacks included, because a
                // dynamically added control must exist again for its events to be raised; the
                // fixed ID keeps it matched to its posted state.
                OperacaoLiberacaoControl = new UcOperacaoLiberacao();
                OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
                OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
                OperacaoLiberacaoControl.LiberacaoAceita += AceitarLiberacao;

                // All three handlers are attached before the control is added to formPanel.
                OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;

                formPanel.Controls.Add(OperacaoLiberacaoControl);


                // These hidden fields are declared on this page and handed to the control, which
                // keeps its release key and grid prefilters in them.
                OperacaoLiberacaoControl.HiddenLiberacaoKey = this.HiddenLiberacaoKey;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

                // This instance only serves as the root of the column and prefilter expressions.
                // The prefilter limits the account lookup to active accounts.
                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                // Clicking the trigger or pressing the special key opens the shared lookup
                // handlers, which use ConsultaUrl.
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The cost center picked here is charged with the negative fee movement in
                // IncluirContaBancaria.
                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCustoTaxa.SetDataColumn(() => centroCusto);
                txtCentroCustoTaxa.DefaultTextControl = txtCentroCustoTaxaDescricao;
                txtCentroCustoTaxa.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCustoTaxa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCustoTaxa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // After the fee is typed, focus moves to the confirm button.
                txtCartaoTaxaValor.NextComponentFocus = btnConfirmar;

                // Without a query string, OperacaoPrimaryKey stays null and PageId keeps whatever
                // value the base class gave it.
                if (Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection qs = Request.QueryString;

                    // Atribuindo a página Ativa
                    this.PageId = Convert.ToInt32(qs[QUERY_STRING_PAGE_ID]);

                    // This decrypted key is what every load of the DocumentoRecebimentoVO on this
                    // page uses through NewFromKeys.
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(qs["Operacao"]);

                    if (qs["ValorMaximo"] != null)
                    {
                        // The decrypted text is converted with ToDecimalPTBR. When the parameter
                        // is absent, ValorMaximo stays null.
                        this.ValorMaximo = EncryptUtils.Decrypt(qs["ValorMaximo"]).ToDecimalPTBR();
                    }

                    // With a parent button, Voltar hides the parent container and clicks that
                    // button. Without one, Voltar destroys the parent control.
                    // IncluirContaBancaria repeats the first sequence after a successful save.
                    if (qs["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(qs["ParentButton"]);

                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                    {
                        btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }

                    if (qs["IsLancamentosSeparados"] != null)
                    {
                        // Unlike the other parameters, this one is read without decryption and
                        // converted from integer to boolean. It selects per-installment movements
                        // instead of one unified movement.
                        this.IsLancamentosSeparados = qs["IsLancamentosSeparados"].ToInteger().ToBoolean();
                    }
                }

                // These fields are refreshed on every request. IncluirContaBancaria compares the
                // account's company against empresa and passes both fields to each movement.
                empresa = PageUtils.GetEmpresaLogada(Page);
                usuario = PageUtils.GetUsuarioLogado(Page);
                PageVO paginaAtiva = Repository.PaginasById[this.PageId];
                formPanel.Title = paginaAtiva.TituloPage;

                // The default account comes from the user's financial preferences for the logged
                // company.
                FinanceiroContaBancariaVO ccb = PreferenciaUsuarioFinanceiroBusiness.GetContaBancariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                // Unless the user may use all accounts, the lookup is narrowed to the default
                // account's id. With no default account, the field is disabled.
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasContasBancarias(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    if (ccb != null)
                    {
                        txtContaBancaria.AddPreFilter(() => contaBancaria.Id, ccb.Id);
                    }
                    else
                    {
                        txtContaBancaria.Disabled = true;
                    }
                }

                // The fee is filled only on the first load, so a value the user edited is not
                // overwritten on postbacks.
                if (!this.IsPostBack)
                {
                    this.CalcularTaxa();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The formatted total goes to the visible field and the unformatted decimal goes to the
        /// hidden field.
        /// </summary>
        private void CalcularTaxa()
        {
            decimal taxaCartaoValorTotal = this.CalcularTaxaCartaoValorTotal();

            txtCartaoTaxaValor.Value = FormaterUtils.FormatDecimal(taxaCartaoValorTotal);
            hiddenCartaoTaxaValor.Value = taxaCartaoValorTotal;
        }

        /// <summary>
        /// Loads the operation by its key and its installments with number, client and capital. For
        /// each installment it fetches the matching card installment's TaxaCartao and adds capital
        /// times TaxaCartao/100. For example, 200.00 at 3 plus 100.00 at 2.5 gives 6.00 + 2.50 =
        /// 8.50. No rounding is done here; callers format the result. With no installments the
        /// total is 0.
        /// </summary>
        private decimal CalcularTaxaCartaoValorTotal()
        {
            DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
            using (IEntityManager emConsulta = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                recebimentoOperacao = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(
                       recebimentoOperacao,
                       ExpressionList.New(() => recebimentoOperacao),
                       DetachedCriteria.NewFromKeys(recebimentoOperacao, this.OperacaoPrimaryKey));

                DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                IList<DocumentoRecebimentoParcelaVO> recebimentoParcelasList = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(emConsulta, recebimentoOperacao
                     , ExpressionList.New(() => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento
                     , () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id
                     , () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                     , () => recebimentoOperacaoParcela.ValorCapitalReceber)
                     );

                decimal taxaCartaoValorTotal = default(decimal);

                foreach (var recebimentoParcela in recebimentoParcelasList)
                {
                    CartaoParcelaReceberVO cartaoParcela = new CartaoParcelaReceberVO();
                    // The card installment is matched by the id of the installment's
                    // DocumentoParcelaReceber, and only TaxaCartao is selected.
                    cartaoParcela = emConsulta.GetEntityByCriteria(cartaoParcela,
                                            ExpressionList.New(() => cartaoParcela.TaxaCartao),
                                             DetachedCriteria.New(() => cartaoParcela.DocumentoParcelaReceber.Id == recebimentoParcela.DocumentoParcelaReceber.Id)
                                            );

                    decimal taxaCartao = cartaoParcela.TaxaCartao;
                    decimal valorDocumento = recebimentoParcela.ValorCapitalReceber;
                    decimal controleValorDocumentoCartao = valorDocumento * (taxaCartao / 100);

                    taxaCartaoValorTotal += controleValorDocumentoCartao;
                }

                return taxaCartaoValorTotal;
            }
        }

        /// <summary>
        /// Raised by the control when Confirm is pressed. Both the computed and the typed fees go
        /// through FormatDecimal before comparing, so only differences that survive formatting
        /// count. When they match, no release is added.
        /// </summary>
        protected void VerificarLiberacoes()
        {
            decimal taxaCartaoValorCalculado = this.CalcularTaxaCartaoValorTotal();
            if (FormaterUtils.FormatDecimal(taxaCartaoValorCalculado) != FormaterUtils.FormatDecimal(txtCartaoTaxaValor.Value))
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
                IList<string> parcelas = new List<string>();
                // A separate manager is opened just to collect the installment numbers that go
                // into the release description.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        recebimentoOperacao = em.GetEntityByCriteria<DocumentoRecebimentoVO>(
                                                 recebimentoOperacao,
                                                 ExpressionList.New(() => recebimentoOperacao),
                                                 DetachedCriteria.NewFromKeys(recebimentoOperacao, this.OperacaoPrimaryKey));

                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        IList<DocumentoRecebimentoParcelaVO> recebimentoParcelasList = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(em, recebimentoOperacao
                             , ExpressionList.New(() => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento)
                             );

                        foreach (var item in recebimentoParcelasList)
                        {
                            parcelas.Add(item.DocumentoParcelaReceber.NumeroDocumento);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }

                // BloqueioTaxaCartao receives the formatted values, so the release shows them the
                // same way the comparison saw them.
                OperacaoLiberacaoControl.AddLiberacao(
                      SupervisorOperacaoLiberacaoBusiness.BloqueioTaxaCartao(
                          parcelas,
                          FormaterUtils.FormatDecimal(taxaCartaoValorCalculado),
                          FormaterUtils.FormatDecimal(txtCartaoTaxaValor.Value),
                          usuarioLogado
                      )
                  );
            }
        }

        /// <summary>
        /// Accepting the release is what finally persists the receipt.
        /// </summary>
        protected void AceitarLiberacao()
        {
            this.IncluirContaBancaria();
        }

        /// <summary>
        /// Confirm never saves directly. It starts the control's verification, which raises
        /// VerificarLiberacoes, and saving follows only through the accepted event.
        /// </summary>
        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
        }

        /// <summary>
        /// Validates the account and cost center, reads the installments, then writes every record
        /// with a second manager inside one transaction. Validation failures return after showing a
        /// message. Exceptions, including the company check, reach the outer catch and appear as a
        /// message box.
        /// </summary>
        private void IncluirContaBancaria()
        {
            try
            {
                // Convert.ToDecimal parses the field text with the current culture.
                decimal taxaCartaoValor = Convert.ToDecimal(txtCartaoTaxaValor.Value);
                // valorMaximoInt is the amount recorded for the cash receipt operation and for the
                // unified movement.
                decimal valorMaximoInt = ValorMaximo.ToDecimal();

                FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

                if (contaBancaria == null)
                {
                    ControlUtils.ShowMessageBox("Selecione uma conta bancária.");
                    return;
                }

                // Rejects an account that belongs to another company. The exception text is what
                // the user sees through the outer catch.
                if (contaBancaria.Empresa.Id != empresa.Id)
                {
                    throw new Exception("Esta conta bancária não pertence à empresa logada.");
                }

                FinanceiroCentroCustoVO centroCusto = txtCentroCustoTaxa.GetEntity<FinanceiroCentroCustoVO>();

                if (centroCusto == null)
                {
                    ControlUtils.ShowMessageBox("Selecione um centro de custo para a taxa dos cartões.");
                    return;
                }

                // This company preference is needed only in the unified branch, which throws when
                // it is null.
                FinanceiroCentroCustoVO centroCustoCartao = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoCartao(empresa);

                DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
                recebimentoOperacao = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(
                                         recebimentoOperacao,
                                         ExpressionList.New(() => recebimentoOperacao),
                                         DetachedCriteria.NewFromKeys(recebimentoOperacao, this.OperacaoPrimaryKey));

                IList<DocumentoRecebimentoParcelaVO> recebimentoParcelasList;
                // The installments are read in their own committed transaction before any write
                // begins. CentroCusto.Id is included here because the per-installment movements
                // use each document's cost center.
                using (IEntityManager emConsulta = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        emConsulta.BeginTransaction();
                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        recebimentoParcelasList = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(emConsulta, recebimentoOperacao
                             , ExpressionList.New(() => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento
                             , () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id
                             , () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao
                               , () => recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto.Id
                             , () => recebimentoOperacaoParcela.ValorCapitalReceber)
                             );
                        emConsulta.CommitTransaction();
                    }
                    catch
                    {
                        emConsulta.RollbackTransaction();
                        throw;
                    }
                }

                // Every write below shares this transaction. Any exception rolls all of them back
                // and is rethrown to the outer catch.
                using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();
                        if (ValorMaximo.HasValue && valorMaximoInt > ValorMaximo.ToDecimal())
                        {
                            ControlUtils.ShowMessageBox(string.Format("Valor máximo do recebimento: {0}.", FormaterUtils.FormatDecimal(valorMaximoInt)));
                            return;
                        }

                        // Operação de recebimento do valor total.
                        OperacaoRecebimentoVO recebimentoOperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(
                                                                                     recebimentoOperacao.Operacao,
                                                                                     valorMaximoInt,
                                                                                     TipoOperacaoFinanceiraEnum.Recebimento,
                                                                                     TipoOperacaoFinanceiraEnum.InclusaoCartaoReceber);

                        // The operation is saved before the movements so that each one can
                        // reference it through OperacaoRecebimento.
                        em.Save(recebimentoOperacaoRecebimento);

                        // In separate mode, each installment gets its own movement for its
                        // capital, charged to its document's cost center and tied to the client's
                        // person. The history reads "Rec. Boleto" for boletos and "Rec. Doc." for
                        // any other type.
                        if (this.IsLancamentosSeparados)
                        {
                            foreach (var recebimentoParcela in recebimentoParcelasList)
                            {
                                string historico;
                                string numeroDocumento = recebimentoParcela.DocumentoParcelaReceber.NumeroDocumento;

                                FinanceiroCentroCustoVO centroCustoDoc = recebimentoParcela.DocumentoParcelaReceber.CentroCusto;

                                if (recebimentoParcela.DocumentoParcelaReceber.Tipo == DocumentoTipoEnum.Boleto)
                                {
                                    historico = string.Format("Rec. Boleto: {0} - {1} ", recebimentoParcela.DocumentoParcelaReceber.NumeroDocumento, ((ClienteVO)recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa.NomeRazao);
                                }
                                else
                                {
                                    historico = string.Format("Rec. Doc.: {0} - {1} ", recebimentoParcela.DocumentoParcelaReceber.NumeroDocumento, ((ClienteVO)recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa.NomeRazao);
                                }

                                ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario,
                                                                                  recebimentoOperacao.Operacao,
                                                                                  ((ClienteVO)recebimentoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa,
                                                                                  contaBancaria, recebimentoParcela.ValorCapitalReceber, centroCustoDoc,
                                                                                  historico,
                                                                                  numeroDocumento);

                                movimentacao.OperacaoRecebimento = recebimentoOperacaoRecebimento;
                                // Only the OperacaoRecebimento link is saved here, after
                                // InserirMovimentacaoEspecie returns the movement.
                                em.Save(movimentacao, () => movimentacao.OperacaoRecebimento);
                            }
                        }
                        else
                        {
                            // In unified mode, one movement for valorMaximoInt is written with no
                            // person, charged to the company's card cost center. The formatted
                            // operation serves as both history text and document number.
                            if (centroCustoCartao == null)
                            {
                                throw new Exception("É necessário configurar um centro de custo para recebimento de cartões nas preferências financeiras de empresa.");
                            }

                            string operacao = FormaterUtils.FormatString(recebimentoOperacao.Operacao);

                            string historico = string.Format("Rec. Doc.: {0} - Recebimento unificado de cartões", operacao);

                            ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario,
                                                                                  recebimentoOperacao.Operacao,
                                                                                  null,
                                                                                  contaBancaria, valorMaximoInt, centroCustoCartao,
                                                                                  historico,
                                                                                  operacao);

                            movimentacao.OperacaoRecebimento = recebimentoOperacaoRecebimento;
                            em.Save(movimentacao, () => movimentacao.OperacaoRecebimento);
                        }

                        // A fee of zero or less writes nothing. A positive fee is booked as a
                        // negative movement on the same account, charged to the chosen cost
                        // center, and then split across the installments.
                        if (taxaCartaoValor > 0)
                        {
                            ContaBancariaMovimentacaoEspecieVO movimentacaoTaxa = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario,
                                                                                  recebimentoOperacao.Operacao,
                                                                                  null,
                                                                                  contaBancaria, -taxaCartaoValor, centroCusto,
                                                                                  "TAXA DE CARTÕES");

                            movimentacaoTaxa.OperacaoRecebimento = recebimentoOperacaoRecebimento;
                            em.Save(movimentacaoTaxa, () => movimentacaoTaxa.OperacaoRecebimento);

                            // The installments loaded by the first manager are updated through the
                            // writing manager, so their fee shares commit or roll back together
                            // with the movements.
                            SalvarTaxaCartaoValor(em, recebimentoParcelasList, taxaCartaoValor);
                        }

                        em.CommitTransaction();
                    }
                    catch (Exception ex)
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // After the commit, the page either returns to the parent as Voltar does, or
                // clears the form for another entry.
                if (this.ParentButton != null)
                {
                    ControlUtils.Call(ControlUtils.GetHideParentControl());
                    ControlUtils.Call(ControlUtils.GetParentButtonClick(this.ParentButton));
                }
                else
                {
                    ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
                    return;
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Splits the fee across the installments in proportion to capital, rounds each share to 2
        /// decimals, and gives the rounding remainder to the last installment. For example, a 10.00
        /// fee over capitals of 100, 100 and 100 gives 3.33 each, which sums to 9.99, so the last
        /// share becomes 3.34. An empty list makes Last() throw before anything is saved. A zero
        /// capital sum makes the decimal division throw.
        /// </summary>
        public void SalvarTaxaCartaoValor(IEntityManager em, IList<DocumentoRecebimentoParcelaVO> recebimentoParcelasList, decimal taxaCartaoValorTotal)
        {
            decimal acumuladoTaxaCartaoValor = default(decimal);

            // The last installment is recognized by reference equality while iterating the same
            // list.
            DocumentoRecebimentoParcelaVO lastRecebimentoParcela = recebimentoParcelasList.Last();

            foreach (var recebimentoParcela in recebimentoParcelasList)
            {
                // The share is the fee times this installment's capital over the total capital,
                // rounded to 2 places. The sum is recomputed on each iteration over the unchanged
                // list.
                decimal controleValorDocumentoCartao = MathUtils.Round((taxaCartaoValorTotal * recebimentoParcela.ValorCapitalReceber) /
                    recebimentoParcelasList.Sum(a => a.ValorCapitalReceber), 2);

                acumuladoTaxaCartaoValor += controleValorDocumentoCartao;
                recebimentoParcela.CartaoTaxaValor = controleValorDocumentoCartao;

                if (lastRecebimentoParcela == recebimentoParcela)
                {
                    if (acumuladoTaxaCartaoValor != taxaCartaoValorTotal)
                    {
                        // The difference can be positive or negative. Adding it to both the
                        // running total and the last share makes the total match exactly.
                        decimal divergencia = taxaCartaoValorTotal - acumuladoTaxaCartaoValor;
                        acumuladoTaxaCartaoValor += divergencia;
                        recebimentoParcela.CartaoTaxaValor += divergencia;
                    }
                }

                // Only CartaoTaxaValor is saved for each installment, including the last one after
                // its adjustment.
                em.Save(recebimentoParcela, () => recebimentoParcela.CartaoTaxaValor);
            }

            // The last guard compares the accumulated shares against the requested total. Throwing
            // here rolls back the caller's transaction.
            if (acumuladoTaxaCartaoValor != taxaCartaoValorTotal)
            {
                throw new Exception("Valor da taxa não foi processado corretamente. (Contatar suporte)");
            }
        }

        /// <summary>
        /// Exposes the master page as WMGenericBase. A master page of another type makes the cast
        /// throw InvalidCastException.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)base.Master;
            }
        }

        #endregion

    }
}

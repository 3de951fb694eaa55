/*
 * Records the cash payment of an accounts-payable payment operation as a movement in a cash
 * register, a treasury or a bank account. Page_Load reads the query-string parameters into the
 * page properties and sets up the lookup fields. The user's financial preferences can narrow or
 * disable the three destination fields, and on first load the default register and cost centre are
 * filled in. btnConfirmar_Click validates the entry, loads the operation's parcels and, inside one
 * transaction, calls GerarRegistroDinheiro once for the whole amount or once per parcel.
 * GerarRegistroDinheiro writes the movement for whichever destination is set, using the empresa
 * and usuario fields that Page_Load fills on every request.
 */
namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Web.UI;
    using Veltatec.Base.Utils;
    using Veltatec.Data;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Framework.Util;
    using Veltatec.Data.Utils;
    using log4net;
    using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
    using PelnoDex.Business.Operacoes.Financeiro.ContasPagar.Pagamento;
    using PelnoDex.Business.Operacoes.Financeiro.Registradora;
    using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
    using PelnoDex.Business.Preferencias.Empresa.Financeiro;
    using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
    using PelnoDex.Core;
    using PelnoDex.Domain.Contracts;
    using PelnoDex.Domain.Entities.Cadastro.Financeiro;
    using PelnoDex.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Domain.Entities.Cadastro.Tabelas;
    using PelnoDex.Domain.Entities.Operacao.Financeiro;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Pagamento;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
    using PelnoDex.Domain.Entities.Sistema;
    using PelnoDex.Domain.Enums.Financeiro;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Entity.Extensions;
    using PelnoDex.Web.UI.Utils;

    public class FrmPagamentoDinheiro : WPGenerica
    {
        #region Controls

        protected PPanel PPanel1;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtPessoa;
        protected PTextBox txtPessoaDescricao;
        protected Ext.Net.CompositeField CompositeField3;
        protected PEntitySearchField txtRegistradora;
        protected PTextBox txtRegistradoraDescricao;
        protected Ext.Net.CompositeField CompositeField4;
        protected PEntitySearchField txtTesouraria;
        protected PTextBox txtTesourariaDescricao;
        protected Ext.Net.CompositeField CompositeField5;
        protected PEntitySearchField txtContaBancaria;
        protected PTextBox txtContaBancariaDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtCentroCusto;
        protected PTextBox txtCentroCustoDescricao;
        /// <summary>
        /// Holds the amount as a positive number; the confirm handler flips its sign to build the
        /// outgoing Valor.
        /// </summary>
        protected PTextBox txtValor;
        protected PTextBox txtNumeroDocumento;
        protected PTextArea txtObservacao;
        #endregion

        #region Properties

        /// <summary>
        /// Holds the decrypted key of the payment operation, read again from the query string on
        /// every request. Both handlers load the DocumentoPagamentoVO and its parcels through it.
        /// </summary>
        public string OperacaoPrimaryKey { get; set; }

        public string PessoaPrimaryKey { get; set; }

        /// <summary>
        /// Used three ways. In separate-parcel mode the entered amount must equal it exactly. For a
        /// treasury or bank account it is a ceiling. For a register it is the point above which the
        /// excess is recorded as change.
        /// </summary>
        public decimal? ValorMaximo { get; set; }

        public decimal? ValorPrePreenchido { get; set; }

        public string ParentButton { get; set; }

        /// <summary>
        /// When true, confirming writes one movement per parcel, each with that parcel's own
        /// amount, person, cost centre and origin record. When false, one movement is written for
        /// the entered amount.
        /// </summary>
        public bool IsPagarDocumentosLancamentosSeparados { get; set; }
        #endregion

        #region Private fields

        /// <summary>
        /// Filled in Page_Load outside the IsPostBack check, so it is also set on the request that
        /// runs the confirm handler and GerarRegistroDinheiro.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;
        #endregion

        #region Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs before the explicit assignment further down, which replaces the observation
                // length taken from the column with 300.
                this.SetControlsMaxLength();

                // Each lookup is bound to an entity type through a lambda over a fresh local
                // instance. The same locals are reused in the later AddPreFilter lambdas, so those
                // filters name properties of the bound entity.
                PessoaVO pessoa = new PessoaVO();
                txtPessoa.SetDataColumn(() => pessoa);
                txtPessoa.DefaultTextControl = txtPessoaDescricao;
                txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // Only active registers, treasuries and bank accounts are offered; person and cost
                // centre have no active filter.
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                this.txtObservacao.MaxLength = 300;

                // Without a query string none of these properties are set and the back button gets
                // no click handler.
                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection request = this.Page.Request.QueryString;
                    // The page id is read as a plain integer, while the operation, amounts, person
                    // and parent button values are decrypted first.
                    this.PageId = Convert.ToInt32(request[QUERY_STRING_PAGE_ID]);
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(request["Operacao"]);

                    if (request["ValorMaximo"] != null)
                    {
                        this.ValorMaximo = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(request["ValorMaximo"]));
                    }

                    if (request["ValorPrePreenchido"] != null)
                    {
                        this.ValorPrePreenchido = ConvertibleUtils.ToDecimalPTBR(EncryptUtils.Decrypt(request["ValorPrePreenchido"]));

                        // The pre-filled amount is written only on the first load, so later
                        // requests do not overwrite what the user typed.
                        if (!this.IsPostBack)
                        {
                            this.txtValor.SetTextValue(this.ValorPrePreenchido);
                        }
                    }

                    if (request["IsPagarDocumentosLancamentosSeparados"] != null)
                    {
                        // This flag is not encrypted; it is read as an integer and then turned
                        // into a boolean.
                        this.IsPagarDocumentosLancamentosSeparados = ConvertibleUtils.ToBoolean(ConvertibleUtils.ToInteger(request["IsPagarDocumentosLancamentosSeparados"]));
                    }

                    if (request["Pessoa"] != null)
                    {
                        this.PessoaPrimaryKey = EncryptUtils.Decrypt(request["Pessoa"]);

                        // A person passed by the caller is loaded and locked, so the payment
                        // cannot be moved to someone else.
                        if (!this.IsPostBack && !StringUtils.IsEmpty(this.PessoaPrimaryKey))
                        {
                            this.txtPessoa.SearchEntity<PessoaVO>(this.PessoaPrimaryKey);
                            this.txtPessoa.Disabled = true;
                        }
                    }

                    if (request["ParentButton"] != null)
                    {
                        this.ParentButton = EncryptUtils.Decrypt(request["ParentButton"]);
                        // With a parent button, Back hides the hosting window and clicks that
                        // button in the parent. Without one, Back destroys the parent control.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(this.ParentButton);
                    }
                    else
                    {
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                    }
                }

                this.empresa = PageUtils.GetEmpresaLogada(this.Page);
                this.usuario = PageUtils.GetUsuarioLogado(this.Page);
                // The page title comes from the page registry entry for PageId.
                PageVO objPage = Repository.PaginasById[this.PageId];
                this.formPanel.Title = objPage.TituloPage;

                FinanceiroRegistradoraVO registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(this.empresa, usuario);
                FinanceiroTesourariaVO tesourariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(this.empresa, usuario);
                FinanceiroContaBancariaVO ContaBancariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetContaBancariaPadrao(this.empresa, usuario);

                // When the user may not use every register, the lookup is limited to the user's
                // default register. With no default, the field is disabled and no register can be
                // chosen. The treasury and bank account blocks below follow the same rule.
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(this.empresa, usuario))
                {
                    if (registradoraPadrao != null)
                    {
                        this.txtRegistradora.AddPreFilter(() => registradora.Id, registradoraPadrao.Id);
                    }
                    else
                    {
                        this.txtRegistradora.Disabled = true;
                    }
                }

                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasTesourarias(this.empresa, usuario))
                {
                    if (tesourariaPadrao != null)
                    {
                        this.txtTesouraria.AddPreFilter(() => tesouraria.Id, tesourariaPadrao.Id);
                    }
                    else
                    {
                        this.txtTesouraria.Disabled = true;
                    }
                }

                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasContasBancarias(this.empresa, usuario))
                {
                    if (ContaBancariaPadrao != null)
                    {
                        this.txtContaBancaria.AddPreFilter(() => contaBancaria.Id, ContaBancariaPadrao.Id);
                    }
                    else
                    {
                        this.txtContaBancaria.Disabled = true;
                    }
                }

                if (!this.IsPostBack)
                {
                    // Pre-fills the user's default register on first load; the value passed may be
                    // null when there is no default.
                    this.txtRegistradora.SearchEntity<FinanceiroRegistradoraVO>(registradoraPadrao);

                    DocumentoPagamentoVO pagamentoOperacao = new DocumentoPagamentoVO();
                    // Loads the payment operation by its decrypted key so its parcels can supply a
                    // fallback cost centre.
                    pagamentoOperacao = EntityUtils.GetEntityByKeys<DocumentoPagamentoVO>(pagamentoOperacao, this.OperacaoPrimaryKey);

                    IList<DocumentoPagamentoParcelaVO> pagamentosParcela;
                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            // The parcel read runs in its own transaction; on any failure it is
                            // rolled back and the exception goes on to the outer catch.
                            manager.BeginTransaction();
                            DocumentoPagamentoParcelaVO pagamento = new DocumentoPagamentoParcelaVO();
                            // Asks for the parcel's cost centre, the only related value read here.
                            pagamentosParcela = ContasPagarPagamentoBusiness.GetPagamentoParcelas(manager, pagamentoOperacao, ExpressionList.New<Expression<Func<object>>>(() => pagamento.DocumentoParcelaPagar.CentroCusto));
                            manager.CommitTransaction();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }

                    // In separate-parcel mode the cost centre is not pre-filled, because each
                    // parcel's own cost centre is used on confirm.
                    if (!this.IsPagarDocumentosLancamentosSeparados)
                    {
                        //Aplicar o centro de custo configurado na empresa
                        FinanceiroCentroCustoVO centroCustoPadrao = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoPagamentoDocumento(this.empresa);
                        this.txtCentroCusto.SearchEntity<FinanceiroCentroCustoVO>(centroCustoPadrao);

                        if (centroCustoPadrao == null)
                        {
                            // With no company default, the cost centre of the first parcel is
                            // shown.
                            DocumentoPagamentoParcelaVO pagamento = pagamentosParcela[0];
                            if (pagamento != null)
                            {
                                this.txtCentroCusto.SearchEntity<FinanceiroCentroCustoVO>(pagamento.DocumentoParcelaPagar.CentroCusto);
                            }
                        }
                    }
                }
            }
            catch (Exception error)
            {
                // Errors during loading are shown to the user instead of failing the request.
                ControlUtils.ShowApplicationError(error.Message);
            }
        }

        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                bool sucesso = false;
                int quantidadeValido = 0;
                // Example: typing 150 gives ValorAbsoluto 150 and Valor -150. The negative Valor
                // is what the movement and the payment operation receive.
                decimal ValorAbsoluto = this.txtValor.GetDecimalValue();
                decimal Valor = this.txtValor.GetDecimalValue() * -1;
                FinanceiroCentroCustoVO centroCusto = this.txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                PessoaVO pessoa = this.txtPessoa.GetEntity<PessoaVO>();
                FinanceiroRegistradoraVO registradora = this.txtRegistradora.GetEntity<FinanceiroRegistradoraVO>();
                FinanceiroTesourariaVO tesouraria = this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>();
                FinanceiroContaBancariaVO contaBancaria = this.txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

                // Counts how many of register, treasury and bank account were chosen. Zero passes
                // this check; with nothing chosen, GerarRegistroDinheiro writes nothing and the
                // "select a valid" message appears.
                if (registradora != null)
                {
                    quantidadeValido++;
                }

                if (tesouraria != null)
                {
                    quantidadeValido++;
                }

                if (contaBancaria != null)
                {
                    quantidadeValido++;
                }

                if (quantidadeValido > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione uma registradora, uma tesouraria ou uma conta bancária apenas.");
                    return;
                }

                // Zero and negative amounts are refused: they would write a movement with no value or reversed.
                if (ValorAbsoluto <= 0)
                {
                    this.txtValor.Focus();
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.");
                    return;
                }

                if (this.IsPagarDocumentosLancamentosSeparados)
                {
                    // The comparison is between a decimal and a nullable decimal. If ValorMaximo
                    // is absent, the lifted != is true and every amount is refused in this mode.
                    if (ValorAbsoluto != this.ValorMaximo)
                    {
                        this.txtValor.Focus();
                        ControlUtils.ShowMessageBox("O valor não pode ser menor que o montante total das parcelas.");
                        return;
                    }
                }

                DocumentoPagamentoVO pagamentoOperacao = new DocumentoPagamentoVO();
                // The operation is loaded again on each confirm, because the page keeps only its
                // key between requests.
                pagamentoOperacao = EntityUtils.GetEntityByKeys<DocumentoPagamentoVO>(pagamentoOperacao, this.OperacaoPrimaryKey);

                IList<DocumentoPagamentoParcelaVO> pagamentosParcela;
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();
                        DocumentoPagamentoParcelaVO pagamentoOperacaoParcela = new DocumentoPagamentoParcelaVO();
                        // Names every parcel property that is read later: amounts, cost centre,
                        // document number, payment date, the contract's person and the origin
                        // financial record with its company.
                        pagamentosParcela = ContasPagarPagamentoBusiness.GetPagamentoParcelas(manager, pagamentoOperacao, ExpressionList.New<Expression<Func<object>>>(
                                                                                               () => pagamentoOperacaoParcela.ValorCapitalPagar,
                                                                                               () => pagamentoOperacaoParcela.ValorTotalPagar,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.CentroCusto.Id,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.DataPagamento,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.Id,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.RegistroFinanceiro.Id,
                                                                                               () => pagamentoOperacaoParcela.DocumentoParcelaPagar.RegistroFinanceiro.Empresa.Id));
                        manager.CommitTransaction();
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }

                // Built once from the form values. In separate-parcel mode the per-parcel fields
                // are overwritten on each loop pass, while the destination stays the same.
                GerarRegistroDinheiroPagarArgs gerarRegistroArgs = new GerarRegistroDinheiroPagarArgs
                {
                    PagamentoOperacao = pagamentoOperacao,
                    Registradora = registradora,
                    Tesouraria = tesouraria,
                    ContaBancaria = contaBancaria,
                    CentroCusto = centroCusto,
                    Pessoa = pessoa,
                    Valor = Valor,
                    ValorAbsoluto = ValorAbsoluto
                };

                if (this.IsPagarDocumentosLancamentosSeparados)
                {
                    // All parcels share one transaction, so an exception for any parcel rolls back
                    // every movement already written in this loop.
                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            foreach (DocumentoPagamentoParcelaVO pagamentoOperacaoParcela in pagamentosParcela)
                            {
                                gerarRegistroArgs.PagamentoOperacaoParcela = pagamentoOperacaoParcela;
                                // Movements use each parcel's total, not the typed amount.
                                // Example: parcels of 60 and 40 with ValorMaximo 100 and 100 typed
                                // give two movements, -60 and -40.
                                gerarRegistroArgs.Valor = pagamentoOperacaoParcela.ValorTotalPagar * -1;
                                gerarRegistroArgs.ValorAbsoluto = pagamentoOperacaoParcela.ValorTotalPagar;
                                gerarRegistroArgs.Pessoa = pagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa;
                                gerarRegistroArgs.CentroCusto = pagamentoOperacaoParcela.DocumentoParcelaPagar.CentroCusto;
                                // The origin record is set only in this mode; in the
                                // single-movement path it stays null.
                                gerarRegistroArgs.RegistroFinanceiroOrigem = pagamentoOperacaoParcela.DocumentoParcelaPagar.RegistroFinanceiro;

                                sucesso = this.GerarRegistroDinheiro(manager, gerarRegistroArgs);
                            }
                            manager.CommitTransaction();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }
                }
                else
                {
                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            manager.BeginTransaction();
                            // The single movement is tied to the first parcel. First() throws on
                            // an empty list, and that exception is rolled back and shown by the
                            // outer catch.
                            gerarRegistroArgs.PagamentoOperacaoParcela = pagamentosParcela.First();

                            // With no cost centre chosen on the form, the first parcel's cost
                            // centre is used.
                            if (centroCusto == null)
                            {
                                gerarRegistroArgs.CentroCusto = gerarRegistroArgs.PagamentoOperacaoParcela.DocumentoParcelaPagar.CentroCusto;
                            }

                            sucesso = this.GerarRegistroDinheiro(manager, gerarRegistroArgs);
                            manager.CommitTransaction();
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }
                    }
                }

                // ParentButton is non-null only when the query string carried it.
                if (this.ParentButton != null)
                {
                    // On success the hosting window is hidden and the parent's button is clicked.
                    if (sucesso)
                    {
                        ControlUtils.Call(ControlUtils.GetHideParentControl());
                        ControlUtils.Call(ControlUtils.GetParentButtonClick(this.ParentButton));
                    }
                    else
                    {
                        ControlUtils.ShowMessageBox("Selecione uma registradora, tesouraria ou conta bancária válida para este usuário.");
                    }
                }
                else
                {
                    // Without a parent window the form is cleared for the next entry once a
                    // movement was written.
                    if (sucesso)
                    {
                        ControlUtils.LimpaTodosOsCamposNoContainer(this.formPanel);
                    }
                    else
                    {
                        ControlUtils.ShowMessageBox("Selecione uma registradora, tesouraria ou conta bancária válida para este usuário.");
                    }
                }
            }
            catch (Exception error)
            {
                // Shows messages from exceptions thrown in GerarRegistroDinheiro as well, such as
                // a closed register, another company's destination or an amount above the maximum.
                // They reach this point after the transaction was rolled back.
                ControlUtils.ShowMessageBox(error.Message);
            }
        }

        /// <summary>
        /// Writes at most one movement through the given manager, in the caller's transaction. It
        /// returns true once a movement is saved and false when no destination is set. It throws
        /// when the destination belongs to another company, the register is not open, or a treasury
        /// or bank amount is above ValorMaximo.
        /// </summary>
        private bool GerarRegistroDinheiro(IEntityManager em, GerarRegistroDinheiroPagarArgs args)
        {
            try
            {
                bool sucesso = false;
                decimal troco = default(decimal);
                // The user's note is appended after a generated prefix. Example: document 123 for
                // a person named X gives "Pag. Doc.: 123 - X " followed by the note.
                string observacao = this.txtObservacao.Text;
                string numero = args.PagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento;
                // The movement date comes from the payment operation's payment date, not from the
                // current time.
                DateTime? dataMovimento = DateTimeUtils.FillTime(args.PagamentoOperacao.DataPagamento, null);

                if (args.PagamentoOperacaoParcela.DocumentoParcelaPagar.Tipo == DocumentoTipoEnum.Boleto)
                {
                    // For a boleto, as for other documents, the contract's person is used when no
                    // person is set.
                    observacao = string.Format("Pag. Boleto: {0} - {1} ", args.PagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento, (args.Pessoa ?? args.PagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa).NomeRazao) + observacao;
                }
                else
                {
                    // For other document types the same fallback applies: the argument's person,
                    // else the contract's person.
                    if (args.Pessoa == null)
                    {
                        observacao = string.Format("Pag. Doc.: {0} - {1} ", args.PagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento, args.PagamentoOperacaoParcela.DocumentoParcelaPagar.DocumentoContratoPagar.Pessoa.NomeRazao) + observacao;
                    }
                    else
                    {
                        observacao = string.Format("Pag. Doc.: {0} - {1} ", args.PagamentoOperacaoParcela.DocumentoParcelaPagar.NumeroDocumento, args.Pessoa.NomeRazao) + observacao;
                    }
                }

                // Checked in the order register, treasury, bank account. The confirm handler has
                // already refused more than one, so at most one branch can apply.
                if (args.Registradora != null)
                {
                    // A register accepts an overpayment and records the excess as change, while
                    // the other two destinations refuse it. Example: ValorMaximo 100 and
                    // ValorAbsoluto 120 give troco (100 - 120) * -1 = 20.
                    if (this.ValorMaximo.HasValue && args.ValorAbsoluto > this.ValorMaximo)
                    {
                        troco = (this.ValorMaximo.Value - args.ValorAbsoluto) * -1;
                    }

                    // The destination must belong to the logged-in company; otherwise the
                    // exception aborts the caller's transaction.
                    if (this.empresa.Id != args.Registradora.Empresa.Id)
                    {
                        throw new Exception("Não é possível realizar uma inclusão em uma registradora de outra empresa.");
                    }

                    // Movements can only be written into a register that has an open session; with
                    // none, an exception is thrown.
                    RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(args.Registradora);
                    if (registradoraAbertura != null)
                    {
                        // The full negative Valor is passed with the change as a separate
                        // argument, together with the built observation, the parcel's document
                        // number and the movement date.
                        RegistradoraMovimentacaoEspecieVO movimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(em, this.empresa, this.usuario, args.PagamentoOperacao.Operacao, args.Pessoa, registradoraAbertura, args.Valor, troco, args.CentroCusto, observacao, numero, false, dataMovimento, false, null);
                        // A cash payment operation is generated for the same amount and tagged as
                        // a register movement. It is saved before the movement, so the movement
                        // can then be saved with its references to it and to the origin record.
                        movimentacao.OperacaoPagamento = PelnoDex.Business.Operacoes.Generic.OperacaoPagamentoBusiness.GerarOperacaoPagamentoAVista(args.PagamentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Pagamento, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);
                        movimentacao.RegistroFinanceiroOrigem = args.RegistroFinanceiroOrigem;
                        em.Save(movimentacao.OperacaoPagamento);
                        em.Save(movimentacao, () => movimentacao.OperacaoPagamento, () => movimentacao.RegistroFinanceiroOrigem);
                        sucesso = true;
                    }
                    else
                    {
                        throw new Exception("Esta registradora não está aberta.");
                    }
                }
                else if (args.Tesouraria != null)
                {
                    // Unlike the register branch, an amount above the maximum is refused here,
                    // with the maximum formatted in the message.
                    if (this.ValorMaximo.HasValue && args.ValorAbsoluto > this.ValorMaximo)
                    {
                        throw new Exception(string.Format("Valor máximo do pagamento: {0}.", FormaterUtils.FormatDecimal(this.ValorMaximo.Value)));
                    }

                    if (this.empresa.Id != args.Tesouraria.Empresa.Id)
                    {
                        throw new Exception("Não é possível realizar uma inclusão em uma tesouraria de outra empresa.");
                    }

                    TesourariaMovimentacaoEspecieVO movimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(em, this.empresa, this.usuario, args.PagamentoOperacao.Operacao, args.Pessoa, args.Tesouraria, args.Valor, args.CentroCusto, observacao, numero, false, dataMovimento);
                    // Follows the register branch: payment operation generated and saved first,
                    // then the movement with both references, tagged as a treasury movement.
                    movimentacao.OperacaoPagamento = PelnoDex.Business.Operacoes.Generic.OperacaoPagamentoBusiness.GerarOperacaoPagamentoAVista(args.PagamentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Pagamento, TipoOperacaoFinanceiraEnum.TesourariaEspecie);
                    movimentacao.RegistroFinanceiroOrigem = args.RegistroFinanceiroOrigem;
                    em.Save(movimentacao.OperacaoPagamento);
                    em.Save(movimentacao, () => movimentacao.OperacaoPagamento, () => movimentacao.RegistroFinanceiroOrigem);
                    sucesso = true;
                }
                else if (args.ContaBancaria != null)
                {
                    if (this.ValorMaximo.HasValue && args.ValorAbsoluto > this.ValorMaximo)
                    {
                        throw new Exception(string.Format("Valor máximo do pagamento: {0}.", FormaterUtils.FormatDecimal(this.ValorMaximo.Value)));
                    }

                    if (this.empresa.Id != args.ContaBancaria.Empresa.Id)
                    {
                        throw new Exception("Não é possível realizar uma inclusão em uma conta bancária de outra empresa.");
                    }

                    ContaBancariaMovimentacaoEspecieVO movimentacao = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, this.empresa, this.usuario, args.PagamentoOperacao.Operacao, args.Pessoa, args.ContaBancaria, args.Valor, args.CentroCusto, observacao, numero, false, dataMovimento);
                    // Same save order as the other branches, tagged as a bank account movement.
                    movimentacao.OperacaoPagamento = PelnoDex.Business.Operacoes.Generic.OperacaoPagamentoBusiness.GerarOperacaoPagamentoAVista(args.PagamentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Pagamento, TipoOperacaoFinanceiraEnum.ContaBancariaEspecie);
                    movimentacao.RegistroFinanceiroOrigem = args.RegistroFinanceiroOrigem;
                    em.Save(movimentacao.OperacaoPagamento);
                    em.Save(movimentacao, () => movimentacao.OperacaoPagamento, () => movimentacao.RegistroFinanceiroOrigem);
                    sucesso = true;
                }
                // Stays false only when none of the three destinations was set.
                return sucesso;
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Limits the inputs to the column sizes of TesourariaMovimentacaoEspecieVO: the amount box
        /// uses the Credito column, and number and observation use their matching columns.
        /// </summary>
        public void SetControlsMaxLength()
        {
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();

            this.txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
            this.txtNumeroDocumento.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.NumeroDocumento).StringMaxSize;
            this.txtObservacao.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Observacao).StringMaxSize;
        }
        #endregion

        #region Property Page

        /// <summary>
        /// Hides the base Master with a version typed as WMGenericBase; it fails with a cast
        /// exception if the page's master is of another type.
        /// </summary>
        public new WMGenericBase Master
        {
            get
            {
                return (WMGenericBase)this.Page.Master;
            }
        }
        #endregion

        /// <summary>
        /// Carries the inputs of one GerarRegistroDinheiro call. In separate-parcel mode one
        /// instance is reused and changed for each parcel.
        /// </summary>
        public class GerarRegistroDinheiroPagarArgs
        {
            public DocumentoPagamentoVO PagamentoOperacao { get; set; }
            public DocumentoPagamentoParcelaVO PagamentoOperacaoParcela { get; set; }
            public FinanceiroRegistradoraVO Registradora { get; set; }
            public FinanceiroTesourariaVO Tesouraria { get; set; }
            public FinanceiroContaBancariaVO ContaBancaria { get; set; }
            public FinanceiroCentroCustoVO CentroCusto { get; set; }
            public RegistroFinanceiroVO RegistroFinanceiroOrigem { get; set; }
            /// <summary>
            /// Valor is the negative amount passed to the movement and the payment operation;
            /// ValorAbsoluto is the same amount as a positive number, used in the maximum and
            /// change checks.
            /// </summary>
            public decimal Valor { get; set; }
            public decimal ValorAbsoluto { get; set; }
            public PessoaVO Pessoa { get; set; }
        }
    }
}

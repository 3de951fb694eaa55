/*
 * Records a cash receipt against an existing receivable settlement operation and posts the money
 * to one destination: a cash register, a treasury or a bank account. Page_Load wires the lookup
 * fields and reads the query string into the page properties. When the user lacks access to all
 * destinations of a kind, it narrows or disables that lookup. On first load it also pre-fills
 * client, register and cost center. btnConfirmar_Click validates the choice and amount, reads the
 * operation's installments in one transaction, then calls GerarRegistroDinheiro once per
 * installment or once for the first installment inside a second transaction. The usuario and
 * empresa fields set in Page_Load are read by both later methods.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.ContaBancaria;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContaBancaria;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Recebimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
    public partial class FrmRecebimentoDinheiro : WPGenerica
    {
        #region [PROPERTIES]
        /// <summary>
        /// Decrypted key from the "Operacao" query parameter, used on first load and again on
        /// confirm to fetch the DocumentoRecebimentoVO through DetachedCriteria.NewFromKeys;
        /// Page_Load reads it again on every request, so it is available when the click handler
        /// runs.
        /// </summary>
        public String OperacaoPrimaryKey { get; set; }
        public String ClientePrimaryKey { get; set; }
        /// <summary>
        /// Decrypted and parsed with ToDecimalPTBR; in the separate-entries or different-persons
        /// modes confirm rejects amounts below it, and when the parameter is absent it stays null
        /// and no lower bound is checked.
        /// </summary>
        public decimal? ValorMaximo { get; set; }
        /// <summary>
        /// Only copied into txtValor on first load, so an amount the user has typed is not
        /// overwritten on postback.
        /// </summary>
        public decimal? ValorPrePreenchido { get; set; }
        /// <summary>
        /// When set, Voltar and a successful confirm both hide the parent container and click this
        /// parent button; when null, Voltar destroys the parent container and a confirm just clears
        /// the form.
        /// </summary>
        public String ParentButton { get; set; }
        /// <summary>
        /// When true, the cost center becomes optional, the amount must reach ValorMaximo, and one
        /// movement is written per installment using that installment's own amount, client person
        /// and cost center.
        /// </summary>
        public bool IsLancamentosSeparados { get; set; }
        /// <summary>
        /// Selects the same per-installment path as IsLancamentosSeparados and also stops the
        /// client from being pre-filled and locked on first load.
        /// </summary>
        public bool IsBaixaPessoasDiferentes { get; set; }
        #endregion
        #region [CONSTRUCTOR]
        #region [WEB]
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Any exception during setup is reported with its message through ShowApplicationError
            // rather than rethrown; the steps after the failing one are skipped.
            try
            {
                //Controle de cliente
                ClienteVO pessoa = new ClienteVO();
                // Binds the lookup to the entity type, links its description box and lookup page,
                // and hooks the shared click and special-key handlers; the same pattern repeats
                // for each lookup below.
                txtCliente.SetDataColumn(() => pessoa);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Controle de registradora
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // Only active registers can be looked up; treasury and bank account get the same
                // filter, client and cost center do not.
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Controle de tesouraria
                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Controle de conta bancária
                FinanceiroContaBancariaVO contaBancaria = new FinanceiroContaBancariaVO();
                txtContaBancaria.SetDataColumn(() => contaBancaria);
                txtContaBancaria.DefaultTextControl = txtContaBancariaDescricao;
                txtContaBancaria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroContaBancaria.aspx";
                txtContaBancaria.AddPreFilter(() => contaBancaria.Ativo, true);
                txtContaBancaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContaBancaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Controle de centro de custo
                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                //Observação
                txtObservacao.MaxLength = 300;

                //Verificar se há parâmetros
                if (Page.Request.QueryString.Count > 0)
                {
                    // All parameters are read only when the query string has at least one entry;
                    // otherwise the properties keep their defaults and btnVoltar gets no click
                    // handler.
                    NameValueCollection requestValues = Page.Request.QueryString;

                    // The page id selects the entry in Repository.PaginasById whose title is shown
                    // on the form panel.
                    this.PageId = Convert.ToInt32(requestValues[QUERY_STRING_PAGE_ID]);
                    // Unlike the parameters below, Operacao is decrypted without a presence check.
                    this.OperacaoPrimaryKey = EncryptUtils.Decrypt(requestValues["Operacao"]);

                    if (requestValues["ValorMaximo"] != null)
                        ValorMaximo = EncryptUtils.Decrypt(requestValues["ValorMaximo"]).ToDecimalPTBR();
                    // These two flags arrive as plain integers, not encrypted, and are converted
                    // with ToInteger and then ToBoolean.
                    if (requestValues["IsLancamentosSeparados"] != null)
                        IsLancamentosSeparados = requestValues["IsLancamentosSeparados"].ToInteger().ToBoolean();
                    if (requestValues["IsBaixaPessoasDiferentes"] != null)
                        IsBaixaPessoasDiferentes = requestValues["IsBaixaPessoasDiferentes"].ToInteger().ToBoolean();
                    if (requestValues["ValorPrePreenchido"] != null)
                    {
                        ValorPrePreenchido = EncryptUtils.Decrypt(requestValues["ValorPrePreenchido"]).ToDecimalPTBR();
                        // Guarded by IsPostBack so the pre-filled amount is only set when the page
                        // first opens.
                        if (!IsPostBack)
                        {
                            txtValor.SetTextValue(ValorPrePreenchido);
                        }
                    }
                    if (requestValues["Cliente"] != null)
                    {
                        // Used only on first load to pre-select and lock the client lookup.
                        ClientePrimaryKey = EncryptUtils.Decrypt(requestValues["Cliente"]);
                    }
                    if (requestValues["ParentButton"] != null)
                    {
                        ParentButton = EncryptUtils.Decrypt(requestValues["ParentButton"]);
                        // Appends client-side script to the Voltar handler: first hide the parent
                        // container, then click the named parent button.
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetHideParentControl();
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetParentButtonClick(ParentButton);
                    }
                    else
                        this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                }

                //Recupera Usuario e Empresa. poderia usar a propriedade Session pois já foi guardado no Login
                this.empresa = PageUtils.GetEmpresaLogada(this.Page);
                // Both are stored in fields on every request; btnConfirmar_Click and
                // GerarRegistroDinheiro compare entity companies against empresa and pass both to
                // the business calls.
                this.usuario = PageUtils.GetUsuarioLogado(this.Page);

                //Recupera o nome da página
                PageVO page = Repository.PaginasById[this.PageId];

                //Recupera Title
                this.formPanel.Title = page.TituloPage;


                //Pegar preferencias padrões de apenas uma vez
                FinanceiroRegistradoraVO registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                // The defaults are fetched once here and reused by the three restriction blocks
                // below and by the register pre-selection on first load.
                FinanceiroTesourariaVO tesourariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                FinanceiroContaBancariaVO contaBancariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetContaBancariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                //Caso o usuario não tenha liberação de todas as registradoras, carrega a prefenrecia
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    // A user without access to all registers may only pick the default one; with
                    // no default the field is disabled and no register can be chosen. Treasury and
                    // bank account follow the same rule, and confirm checks it again on the
                    // server.
                    if (registradoraPadrao != null)
                        txtRegistradora.AddPreFilter(() => registradora.Id, registradoraPadrao.Id, false);
                    else
                        txtRegistradora.Disabled = true;
                }

                //Caso o usuario não tenha liberação de todas as tesourarias, carrega a prefenrecia
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasTesourarias(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    if (tesourariaPadrao != null)
                        txtTesouraria.AddPreFilter(() => tesouraria.Id, tesourariaPadrao.Id, false);
                    else
                        txtTesouraria.Disabled = true;
                }

                //Caso o usuario não tenha liberação de todas as contas bancárias, carrega a prefenrecia
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasContasBancarias(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    if (contaBancariaPadrao != null)
                        txtContaBancaria.AddPreFilter(() => contaBancaria.Id, contaBancariaPadrao.Id, false);
                    else
                        txtContaBancaria.Disabled = true;
                }

                //Se a primeira vez que a pagina está carregando
                if (!IsPostBack)
                {
                    // With installments from different persons each one carries its own client, so
                    // the client is only pre-filled in the single-person case.
                    if (!IsBaixaPessoasDiferentes)
                    {
                        if (!StringUtils.IsEmpty(ClientePrimaryKey))
                        {
                            txtCliente.SearchEntity<ClienteVO>(ClientePrimaryKey);
                            // Disabled so the pre-selected client cannot be swapped for another.
                            txtCliente.Disabled = true;
                        }
                    }

                    // Pre-selects the user's default register, which may be null.
                    txtRegistradora.SearchEntity(registradoraPadrao);

                    DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
                    // Loads the receipt document for OperacaoPrimaryKey, fetching only the listed
                    // paths (operation, its company, client person and receipt date).
                    recebimentoOperacao = EntityUtils.GetEntityByCriteria(recebimentoOperacao,
                                        ExpressionList.New(
                                            () => recebimentoOperacao.Operacao.Id,
                                            () => recebimentoOperacao.Operacao.Empresa.Id,
                                            () => recebimentoOperacao.Cliente.Pessoa.Id,
                                            () => recebimentoOperacao.DataRecebimento),
                                        DetachedCriteria.NewFromKeys<DocumentoRecebimentoVO>(
                                            recebimentoOperacao, OperacaoPrimaryKey));

                    IList<DocumentoRecebimentoParcelaVO> recebimentosParcelas;
                    // A short-lived entity manager, without a transaction, used only to read the
                    // installments with their cost centers.
                    using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        DocumentoRecebimentoParcelaVO recebimento = new DocumentoRecebimentoParcelaVO();
                        recebimentosParcelas = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(
                            em, recebimentoOperacao, ExpressionList.New(
                                () => recebimento.DocumentoParcelaReceber.CentroCusto));
                    }

                    // The company preference for cash-receipt cost center takes precedence; only
                    // when it is null does the first installment's cost center fill the field.
                    FinanceiroCentroCustoVO centroCustoPadrao = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoDinheiro(empresa);
                    txtCentroCusto.SearchEntity(centroCustoPadrao);

                    //Se o centro de custo for nulo pegar do primeiro recebimento que a é parcela
                    if (centroCustoPadrao == null)
                    {
                        // Only the first installment is consulted, even when the installments have
                        // different cost centers.
                        DocumentoRecebimentoParcelaVO recebimentoParcela = recebimentosParcelas[0];

                        if (recebimentoParcela != null)
                            txtCentroCusto.SearchEntity(recebimentoParcela.DocumentoParcelaReceber.CentroCusto);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion
        #endregion

        #region [EVENTOS]
        /// <summary>
        /// Validates the destination, cost center and amount, reloads the operation and its
        /// installments, writes the cash movements in one transaction, then returns to the parent
        /// or clears the form; every failure ends as a message box.
        /// </summary>
        protected void btnConfirmar_Click(Object sender, DirectEventArgs e)
        {
            try
            {
                bool isSucesso = false;
                // Counts how many of register, treasury and bank account were filled and passed
                // their checks; the count must end at exactly 1.
                int camposUsados = 0;

                decimal valor = txtValor.GetDecimalValue();
                FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();
                ClienteVO cliente = new ClienteVO();
                // The customer Id and Pessoa are requested. Pessoa is read from this entity later for the
                // single-movement path.
                cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => cliente.Id, () => cliente.Pessoa));
                FinanceiroRegistradoraVO registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>();
                FinanceiroTesourariaVO tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>();
                FinanceiroContaBancariaVO contaBancaria = txtContaBancaria.GetEntity<FinanceiroContaBancariaVO>();

                #region [CAMPOS USADOS]
                if (registradora != null)
                {
                    // Ownership and permission are checked again on the server regardless of the
                    // lookup filters set in Page_Load; a throw here is turned into a message box
                    // by the outer catch.
                    if (registradora.Empresa.Id != empresa.Id)
                        throw new Exception("Esta registradora não pertence à empresa logada.");

                    // Registers flagged IsPDV are rejected for receipts even when they belong to
                    // the company.
                    if (registradora.IsPDV)
                        throw new Exception("Registradoras de PDV não podem ser utilizadas para recebimentos.");

                    if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        FinanceiroRegistradoraVO registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                        // For a restricted user only the default register is accepted; a null
                        // default rejects every register.
                        if (registradoraPadrao == null || registradoraPadrao.Id != registradora.Id)
                            throw new Exception("Esta registradora não está liberada para este usuário.");
                    }

                    camposUsados++;
                }
                if (tesouraria != null)
                {
                    if (tesouraria.Empresa.Id != empresa.Id)
                        throw new Exception("Esta tesouraria não pertence à empresa logada.");

                    if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasTesourarias(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        FinanceiroTesourariaVO tesourariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                        if (tesourariaPadrao == null || tesourariaPadrao.Id != tesouraria.Id)
                            throw new Exception("Esta tesouraria não está liberada para este usuário.");
                    }

                    camposUsados++;
                }
                if (contaBancaria != null)
                {
                    if (contaBancaria.Empresa.Id != empresa.Id)
                        throw new Exception("Esta conta bancária não pertence à empresa logada.");

                    if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasContasBancarias(PageUtils.GetEmpresaLogada(Page), usuario))
                    {
                        FinanceiroContaBancariaVO contaBancariaPadrao = PreferenciaUsuarioFinanceiroBusiness.GetContaBancariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                        if (contaBancariaPadrao == null || contaBancariaPadrao.Id != contaBancaria.Id)
                            throw new Exception("Esta conta bancária não está liberada para este usuário.");
                    }

                    camposUsados++;
                }

                // Example: register and treasury both filled gives 2, so the message is shown and
                // nothing is saved.
                if (camposUsados > 1)
                {
                    ControlUtils.ShowMessageBox("Selecione uma registradora, uma tesouraria ou uma conta bancária apenas.", null);
                    txtRegistradora.Focus();
                    return;
                }
                if (camposUsados == 0)
                {
                    ControlUtils.ShowMessageBox("Selecione uma registradora, uma tesouraria ou uma conta bancária.", null);
                    txtRegistradora.Focus();
                    return;
                }
                #endregion

                #region [CAMPOS OBRIGATÓRIOS]
                // The cost center is required only for the single-movement path; in the separate
                // path each installment supplies its own cost center.
                if (!IsLancamentosSeparados)
                {
                    if (centroCusto == null)
                    {
                        ControlUtils.ShowMessageBox("Selecione um centro de custo.", null);
                        txtCentroCusto.Focus();
                        return;
                    }
                }
                #endregion

                // Zero and negative amounts are rejected here.
                if (valor <= 0)
                {
                    ControlUtils.ShowMessageBox("O valor deve ser maior que zero.", null);
                    return;
                }
                else if ((IsBaixaPessoasDiferentes || IsLancamentosSeparados) && ValorMaximo != null && valor < (decimal)ValorMaximo)
                {
                    // Example: ValorMaximo 150.00 and typed 120.00 is rejected, 150.00 or more
                    // passes; in this path the typed amount is only checked, since each movement
                    // uses its installment's ValorTotalReceber.
                    txtValor.Focus();
                    ControlUtils.ShowMessageBox("O valor deve ser igual ao valor total das parcelas.", null);
                    return;
                }

                DocumentoRecebimentoVO recebimentoOperacao = new DocumentoRecebimentoVO();
                // Fetched again because nothing from Page_Load is kept between requests.
                recebimentoOperacao = EntityUtils.GetEntityByCriteria<DocumentoRecebimentoVO>(recebimentoOperacao,
                                                          ExpressionList.New(
                                                              () => recebimentoOperacao.Operacao.Id,
                                                              () => recebimentoOperacao.Operacao.Empresa.Id,
                                                              () => recebimentoOperacao.Cliente.Pessoa.Id,
                                                              () => recebimentoOperacao.DataRecebimento),
                                                          DetachedCriteria.NewFromKeys<DocumentoRecebimentoVO>(
                                                              recebimentoOperacao, OperacaoPrimaryKey));

                // Rejects an operation from another company before any installment is read or
                // movement written.
                if (recebimentoOperacao != null && recebimentoOperacao.Operacao.Empresa.Id != empresa.Id)
                    throw new Exception("Este recebimento não pertence à empresa logada.");

                IList<DocumentoRecebimentoParcelaVO> recebimentos;
                // The installments are read in their own transaction, committed before any
                // movement is written; the writes below run in a separate transaction.
                using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    try
                    {
                        em.BeginTransaction();

                        DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela = new DocumentoRecebimentoParcelaVO();
                        // Loads the amounts, cost center Id, document number and the contract
                        // client's Id, person and name, which the per-installment args and the
                        // note text in GerarRegistroDinheiro read.
                        recebimentos = ContasReceberRecebimentoBusiness.GetRecebimentoParcelas(
                            em, recebimentoOperacao, ExpressionList.New(
                                () => recebimentoOperacaoParcela.ValorCapitalReceber,
                                () => recebimentoOperacaoParcela.ValorTotalReceber,
                                () => recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto.Id,
                                () => recebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento,
                                () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Id,
                                () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.Id,
                                () => recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao));
                        em.CommitTransaction();
                    }
                    catch
                    {
                        em.RollbackTransaction();
                        throw;
                    }
                }

                // The person comes from the selected client and stays null when no client was
                // chosen.
                PessoaVO pessoa = null;
                if (cliente != null)
                    pessoa = cliente.Pessoa;

                // Filled with the form values; the per-installment loop overwrites installment,
                // amount, person and cost center on each pass, while the destination and operation
                // stay the same.
                GerarRegistroDinheiroArgs args = new GerarRegistroDinheiroArgs();
                args.Registradora = registradora;
                args.Tesouraria = tesouraria;
                args.ContaBancaria = contaBancaria;
                args.RecebimentoOperacao = recebimentoOperacao;
                args.RecebimentoOperacaoParcela = null;
                args.CentroCusto = centroCusto;
                args.Pessoa = pessoa;
                args.Valor = valor;

                if (IsBaixaPessoasDiferentes || IsLancamentosSeparados)
                {
                    // All installments share one transaction, so a throw on any of them rolls back
                    // the movements already written for the others.
                    using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();

                            foreach (DocumentoRecebimentoParcelaVO recebimentoOperacaoParcela in recebimentos)
                            {
                                args.RecebimentoOperacaoParcela = recebimentoOperacaoParcela;
                                args.Valor = recebimentoOperacaoParcela.ValorTotalReceber;
                                args.Pessoa = ((ClienteVO)recebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa;
                                args.CentroCusto = recebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto;

                                // isSucesso holds the result of the last installment processed; an
                                // empty list leaves it false.
                                isSucesso = GerarRegistroDinheiro(em, args);
                            }

                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }
                else
                {
                    using (IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        try
                        {
                            em.BeginTransaction();

                            // The single movement is tied to the first installment and carries the
                            // typed amount and the chosen cost center.
                            args.RecebimentoOperacaoParcela = recebimentos.First();

                            if (centroCusto == null)
                                args.CentroCusto = args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.CentroCusto;

                            isSucesso = GerarRegistroDinheiro(em, args);
                            em.CommitTransaction();
                        }
                        catch
                        {
                            em.RollbackTransaction();
                            throw;
                        }
                    }
                }

                // isSucesso is false only when GerarRegistroDinheiro found no destination set; on
                // success with a parent, the parent container is hidden and its button clicked.
                if (ParentButton != null)
                {
                    if (isSucesso)
                    {
                        ControlUtils.Call(ControlUtils.GetHideParentControl());
                        ControlUtils.Call(ControlUtils.GetParentButtonClick(ParentButton));
                    }
                    else
                        ControlUtils.ShowMessageBox("Selecione uma registradora, tesouraria ou conta bancária válida para este usuário.", null);
                }
                else
                    ControlUtils.LimpaTodosOsCamposNoContainer(formPanel);
            }
            catch (Exception ex)
            {
                // Validation throws and exceptions rethrown after rollback all end here and are
                // shown by message.
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }
        #endregion

        #region [FUNCTIONS]
        /// <summary>
        /// Writes one cash movement for args.RecebimentoOperacaoParcela through em, whose
        /// transaction the caller owns. It checks register, then treasury, then bank account and
        /// uses only the first non-null one. It returns true when a movement was saved and false
        /// when none is set. The installment must have its document number, type and contract
        /// client with person loaded.
        /// </summary>
        private Boolean GerarRegistroDinheiro(IEntityManager em, GerarRegistroDinheiroArgs args)
        {
            bool isSucesso = false;
            // The note becomes a prefix plus the typed text; example: document 123 for client Id
            // 45 gives "Rec. Doc.: 123 - 45 - " followed by the client's name and then the user's
            // note, and {1:0} prints the Id with no decimals.
            string observacao = txtObservacao.Text;
            // The document number is also passed on its own to each InserirMovimentacaoEspecie
            // call.
            string numeroDocumento = args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento;

            // Boleto documents get the "Rec. Boleto" label; every other type gets "Rec. Doc.".
            if (args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.Tipo == DocumentoTipoEnum.Boleto)
                observacao = string.Format(string.Format("Rec. Boleto: {0} - {1:0} - {2}", args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento, ((ClienteVO)args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Id, ((ClienteVO)args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa.NomeRazao)) + observacao;
            else
                observacao = string.Format(string.Format("Rec. Doc.: {0} - {1:0} - {2}", args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.NumeroDocumento, ((ClienteVO)args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Id, ((ClienteVO)args.RecebimentoOperacaoParcela.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente).Pessoa.NomeRazao)) + observacao;

            if (args.Registradora != null)
            {
                // Repeats the company check already made on confirm, right before writing.
                if (empresa.Id != args.Registradora.Empresa.Id)
                    throw new Exception("Não é possível realizar uma inclusão em uma registradora de outra empresa.");

                // A register movement needs the register's current opening; without one this
                // throws "not open", which rolls back the whole transaction, including movements
                // already written for earlier installments.
                RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(args.Registradora);

                if (registradoraAbertura != null)
                {
                    RegistradoraMovimentacaoEspecieVO registradoraDinheiro = RegistradoraBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, args.RecebimentoOperacao.Operacao,
                        args.Pessoa, registradoraAbertura, args.Valor, 0, args.CentroCusto, observacao, numeroDocumento);

                    // Creates the matching receipt operation for the same amount, typed
                    // Recebimento with RegistradoraEspecie, and saves it before the movement that
                    // points to it.
                    registradoraDinheiro.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(args.RecebimentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.RegistradoraEspecie);
                    em.Save(registradoraDinheiro.OperacaoRecebimento);
                    em.Save(registradoraDinheiro);

                    isSucesso = true;
                }
                else
                    throw new Exception("Esta registradora não está aberta.");
            }
            else if (args.Tesouraria != null)
            {
                if (empresa.Id != args.Tesouraria.Empresa.Id)
                    throw new Exception("Não é possível realizar uma inclusão em uma tesouraria de outra empresa.");

                // Unlike the register path, the treasury path needs no opening record; it writes
                // the movement directly after the company check.
                TesourariaMovimentacaoEspecieVO tesourariaDinheiro = TesourariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, args.RecebimentoOperacao.Operacao,
                    args.Pessoa, args.Tesouraria, args.Valor, args.CentroCusto, observacao, numeroDocumento);

                tesourariaDinheiro.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(args.RecebimentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.TesourariaEspecie);
                em.Save(tesourariaDinheiro.OperacaoRecebimento);
                em.Save(tesourariaDinheiro);

                isSucesso = true;
            }
            else if (args.ContaBancaria != null)
            {
                // Mirrors the treasury path, tagging the receipt operation as
                // ContaBancariaEspecie.
                ContaBancariaMovimentacaoEspecieVO contaBancariaDinheiro = ContaBancariaBusiness.InserirMovimentacaoEspecie(em, empresa, usuario, args.RecebimentoOperacao.Operacao,
                    args.Pessoa, args.ContaBancaria, args.Valor, args.CentroCusto, observacao, numeroDocumento);

                contaBancariaDinheiro.OperacaoRecebimento = OperacaoRecebimentoBusiness.GerarOperacaoRecebimentoAVista(args.RecebimentoOperacao.Operacao, args.Valor, TipoOperacaoFinanceiraEnum.Recebimento, TipoOperacaoFinanceiraEnum.ContaBancariaEspecie);
                em.Save(contaBancariaDinheiro.OperacaoRecebimento);
                em.Save(contaBancariaDinheiro);

                isSucesso = true;
            }

            // Stays false only when args has no register, treasury or bank account.
            return isSucesso;
        }
        #endregion

        #region [ATTRIBUTES]
        /// <summary>
        /// Logged user and company, set in Page_Load on every request and read by the confirm
        /// handler and GerarRegistroDinheiro.
        /// </summary>
        private UsuarioVO usuario;
        private EmpresaVO empresa;
        #endregion

    }
}

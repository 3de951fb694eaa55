/*
 * Moves cash from an open cash register to a treasury. Page_Load sets up the register and treasury
 * search fields and, on the first load only, fills in the user's default register.
 * btnConfirmar_Click only validates the form and starts the supervisor-release check on
 * OperacaoLiberacaoControl. The control's LiberacaoAceita event then calls ConfirmarTransferencia,
 * which reads the fields again and, in one transaction, writes a debit on the register's open
 * session and a matching credit on the treasury. It then opens the receipt print page. The two
 * handlers share nothing but the page controls, so every value is re-read from the fields.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Util;
using Veltatec.Web.Services.Lib;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Master.Pages.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    /// <summary>
    /// Transfer page built on WPGenerica. Its validation and saving are split across two requests,
    /// joined by the release control's events.
    /// </summary>
    public class FrmTransferenciaRegistradoraParaTesouraria : WPGenerica
    {
        #region Controllers
        
        protected PPanel pnlPrincipal;
        protected PButton btnConfirmar;
        protected PButton btnVoltar;
        protected PPanel formPanel;
        protected PHidden hiddenLiberacaoPreFilters;
        protected PHidden hiddenLiberacaoKeys;
        protected Ext.Net.CompositeField CompositeField1;
        protected PEntitySearchField txtRegistradora;
        protected PTextBox txtRegistradoraDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PEntitySearchField txtTesouraria;
        protected PTextBox txtTesourariaDescricao;
        protected PTextBox txtValor;
        protected PTextArea txtObservacao;
        /// <summary>
        /// Created in code in OnInit rather than declared in markup, so it is not among the
        /// designer-wired fields above.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
        
        #endregion
        

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // A control added in code must be built and re-subscribed on every request, postbacks
            // included. Otherwise its events would not fire when the supervisor release comes
            // back. It is created here so that it exists before Page_Load wires its hidden fields.
            OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
            OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
            OperacaoLiberacaoControl.LiberacaoAceita += ConfirmarTransferencia;
            pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Called by the release control when it builds a release record. It stamps a fixed text so
        /// supervisors can see which operation is asking for approval.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Transferência de Registradora";
        }

        /// <summary>
        /// Adds the release requirement for inserting a movement into the given register. Only
        /// btnConfirmar_Click subscribes it, and only when the user preference asks for a
        /// supervisor.
        /// </summary>
        void VerificarLiberacoesEncerramento(FinanceiroRegistradoraVO registradora)
        {
            OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.InclusaoMovimentacaoRegistradora(registradora));
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // The hidden fields carry the release keys and the grid pre-filters across
                // postbacks, so the control keeps its state between the confirm click and the
                // acceptance.
                OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
                OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

                // This instance only serves as the target of the column and filter expressions.
                // The AddPreFilter call limits searches to active registers.
                var registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                var tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Back runs client script that destroys the parent container, closing the window
                // without a server round trip.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // The defaults and the lock apply only on the first load, so a later postback
                // keeps whatever the user selected.
                if (!IsPostBack)
                {
                    var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
                    bool isTodasRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                    
                    registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    formPanel.Title = "Transferência de Registradora para Tesouraria";

                    // A user allowed to use every register gets the default prefilled but can
                    // change it. Any other user is locked to the default register, and that
                    // register must have an open session.
                    if (isTodasRegistradoras)
                    {
                        if (registradora != null)
                        {
                            txtRegistradora.SearchEntity(registradora);
                        }
                    }
                    else
                    {
                        if (registradora != null)
                        {
                            txtRegistradora.Disabled = true;
                            txtRegistradora.SearchEntity(registradora);

                            var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

                            if (registradoraAbertura == null)
                            {
                                // Both exceptions are caught below and shown as an application
                                // error. The page still renders, but the transfer can't succeed,
                                // because btnConfirmar_Click repeats these checks.
                                throw new Exception("A registradora deste usuário não está aberta.");
                            }
                        }
                        else
                        {
                            throw new Exception("Este usuário não esta vínculado a nenhuma registradora.");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Validates only; nothing is saved here. Each failed check throws, and the catch below
        /// shows the message. The order matters because the register null check must come before
        /// any use of registradora's members.
        /// </summary>
        protected void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var empresa = PageUtils.GetEmpresaLogada(Page);
                var usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                var registradora = GetRegistradora();
                decimal valor = txtValor.GetDecimalValue();
                var centroCustoTransferenciaRegistradora = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(empresa);
                var tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>();

                #region Critica

                if (registradora == null)
                {
                    throw new Exception("Registradora inválida.");
                }

                // Repeated on the server because the disabled field only restricts the browser.
                // Comparing ids rejects any other register sent in a postback by a restricted
                // user.
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(empresa, usuarioLogado))
                {
                    var registradoraPadrao = RegistradoraBusiness.GetRegistradoraPadrao(empresa, usuarioLogado);
                    if (registradoraPadrao == null || !Equals(registradoraPadrao.Id, registradora.Id))
                    {
                        throw new Exception("Este usuário só pode transferir da registradora vinculada a ele.");
                    }
                }

                if (registradora.IsPDV)
                {
                    throw new Exception("É possível apenas transferir de registradoras que não estão vinculadas a PDVs.");
                }

                if (!PreferenciaUsuarioFinanceiroBusiness.IsRealizarTransferenciaFinanceira(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    throw new Exception("O usuário não possui permissão para realizar transferências financeiras.");
                }

                if(tesouraria == null)
                {
                    throw new Exception("Tesouraria inválida.");
                }

                if(centroCustoTransferenciaRegistradora == null)
                {
                    throw new Exception("Centro de custo de transferência não cadastrado.");
                }

                // Zero and negative amounts are rejected. The sign is applied later, when the
                // register is debited.
                if (valor <= 0)
                {
                    throw new Exception("O valor deve ser maior que zero.");
                }

                // A null result means the register has no open session. It is checked only after
                // the company comparison, so a mismatch in company is reported first.
                var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

                if(registradora.Empresa.Id != tesouraria.Empresa.Id)
                {
                    throw new Exception("Registradora e Tesouraria devem pertencer à mesma empresa");
                }

                if(registradoraAbertura == null)
                {
                    throw new Exception("Esta registradora não está aberta.");
                }

                #endregion

                // This subscription lives only for the current request's control instance.
                // ClearOperacaoLiberacao resets the releases gathered earlier before
                // OnVerificarLiberacoes collects them again.
                if (PreferenciaUsuarioFinanceiroBusiness.IsPedirSupervisorInclusaoRegistradora(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                {
                    OperacaoLiberacaoControl.VerificarLiberacoes += () => VerificarLiberacoesEncerramento(registradora);
                }
                OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                OperacaoLiberacaoControl.OnVerificarLiberacoes();
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// The local instance is only the target for the expression list. Only Id, Descricao,
        /// Empresa.Id and IsPDV are requested, which are the members that the validation and the
        /// movement description read.
        /// </summary>
        private FinanceiroRegistradoraVO GetRegistradora()
        {
            var registradora = new FinanceiroRegistradoraVO();
            registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(ExpressionList.New(() => registradora.Id, () => registradora.Descricao, () => registradora.Empresa.Id, () => registradora.IsPDV));
            return registradora;
        }

        /// <summary>
        /// Raised through LiberacaoAceita rather than called by the button. It re-reads every input
        /// from the controls, and of the checks in btnConfirmar_Click it repeats only the
        /// open-session check.
        /// </summary>
        protected void ConfirmarTransferencia()
        {
            var empresa = PageUtils.GetEmpresaLogada(Page);
            var usuarioLogado = PageUtils.GetUsuarioLogado(Page);
            var registradora = GetRegistradora();
            decimal valor = txtValor.GetDecimalValue();
            var centroCustoTransferenciaRegistradora = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(empresa);
            var tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>();
            var registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

            if(registradoraAbertura != null)
            {
                using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        // The operation and both movements are committed together or rolled back
                        // together, so neither side of the transfer can exist without the other.
                        entityManager.BeginTransaction();
                        
                        // For example, register 5, treasury 2 and a value of 150 give
                        // "Transferência Registradora[5] para Tesouraria[2] - Valor: " followed by
                        // 150 as formatted by FormatDecimal.
                        var descricao = FormaterUtils.FormatString("Transferência Registradora[{0}] para Tesouraria[{1}] - Valor: {2}", registradora.Id, tesouraria.Id, valor.FormatDecimal());

                        // A single operation groups both movements. It is saved before the
                        // movements are inserted with a reference to it.
                        var operacao = OperacaoBusiness.GerarOperacao(empresa, usuarioLogado, true);
                        operacao.Descricao = descricao;
                        entityManager.Save(operacao);                         

                        // The user's note is appended only to the movement descriptions; the
                        // operation keeps the plain text set above.
                        descricao = descricao + " " + txtObservacao.Text;
                        // The register side receives the negated value and the treasury side the
                        // positive one: 150 becomes -150 on the register and +150 on the treasury.
                        // Both use the company's transfer cost center.
                        var movimentacaoRegistradora = RegistradoraBusiness.InserirMovimentacaoEspecie(entityManager, empresa, usuarioLogado, operacao, null as PessoaVO, registradoraAbertura, valor * -1, 0, centroCustoTransferenciaRegistradora, descricao);
                        var movimentacaoTesouraria = TesourariaBusiness.InserirMovimentacaoEspecie(entityManager, empresa, usuarioLogado, operacao, null as PessoaVO, tesouraria, valor, centroCustoTransferenciaRegistradora, descricao);

                        // Each movement is linked to the other side of the transfer and then saved
                        // again, so the link is stored.
                        movimentacaoRegistradora.Tesouraria = tesouraria;
                        movimentacaoTesouraria.RegistradoraAbertura = registradoraAbertura;

                        entityManager.Save(movimentacaoRegistradora);
                        entityManager.Save(movimentacaoTesouraria);

                        // AbrirTelaImpressao catches its own exceptions, so a failure to open the
                        // print page does not roll back the transfer.
                        AbrirTelaImpressao(movimentacaoRegistradora); //abre a tela de impressao
                        
                        ControlUtils.ShowMessageBox("Transferência realizada com sucesso.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                        
                        entityManager.CommitTransaction();
                    }
                    catch
                    {
                        // Undoes every save in this transaction, then rethrows so the failure
                        // still reaches the caller.
                        entityManager.RollbackTransaction();
                        throw;
                    }
                }
            }
            else
            {
                // The session can close between the confirm click and the supervisor's acceptance,
                // so this is checked again before anything is written.
                throw new Exception("Esta registradora não está aberta.");
            }
        }

        /// <summary>
        /// Sets txtValor's maximum length from the StringMaxSize declared on the treasury
        /// movement's Credito column.
        /// </summary>
        public void SetControlsMaxLength()
        {
            TesourariaMovimentacaoEspecieVO movimentacao = new TesourariaMovimentacaoEspecieVO();

            txtValor.MaxLength = ManagedEntityUtils.GetColumnAttribute(() => movimentacao.Credito).StringMaxSize;
        }

        /// <summary>
        /// Opens the receipt page for the register-side movement. Errors are shown in a message box
        /// rather than thrown, so the caller carries on.
        /// </summary>
        private void AbrirTelaImpressao(RegistradoraMovimentacaoEspecieVO registradoraMovimentacao)
        {
            try
            {
                if (registradoraMovimentacao == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                string impressaoURL = "~/Operacoes/Impressoes/ReciboImpressao/FrmFinanceiroImpressoes.aspx";

                // The movement key and the origin type go in the query string encrypted.
                // RegistradoraEspecie tells the print page which kind of movement the key belongs
                // to.
                QueryStringArray param = QueryStringArray.New(
                    QueryString.New("TransferenciaPrimaryKey", registradoraMovimentacao.PrimaryKey.Encrypt()),
                    QueryString.New("Origem", EnumUtils.GetValueAsString(TipoOperacaoFinanceiraEnum.RegistradoraEspecie).Encrypt()));

                WMImpressoes.AbrirPaginaImpressoes(Page, "Impressões de Comprovante", (string)null, impressaoURL, param);
                
            }
            catch (Exception e)
            {
                ControlUtils.ShowMessageBox(e.Message);
            }
        }

        #region Master

        /// <summary>
        /// Hides the base Master with a typed one. It is null when the page's master is not a
        /// WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get
            {
                return base.Master as WMGenericBase;
            }
        }

        #endregion
    }
}

/*
 * Opens a cash register session for the logged-in user's company and funds it from a treasury.
 * Page_Load sets up the register and treasury search fields on every request. On the first request
 * only, it preselects the user's default register and treasury, and it refuses to go on when a
 * restricted user has no register or one that is already open. Picking a register, through the
 * search or its companion button, runs a company check that clears the field on a mismatch.
 * btnAbrir_Click repeats the checks on the server, then saves the opening, the treasury
 * withdrawal, the register entry and an optional Ralbeto entry in one transaction.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Web.Gui.Controls;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Linq.Expressions;
using System.Collections.Specialized;
using Veltatec.Data.Framework.Manager;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmAberturaRegistradora : WPGenerica
    {
        /// <summary>
        /// Reread from the TabId and GridId query values on every load, because a new page instance
        /// serves each request. tabPanelId is what closes the hosting tab after a successful
        /// opening.
        /// </summary>
        string tabPanelId, gridPanelId;
        /// <summary>
        /// Filled in Page_Load only on the first request, so btnAbrir_Click loads both again before
        /// using them on a postback.
        /// </summary>
        UsuarioVO usuario;
        EmpresaVO empresa;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                #region SearchFields

                // Serves as the target of the SetDataColumn and pre-filter lambdas, which limit
                // the search to active registers. On the first request it is replaced by the
                // user's default register.
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = this.txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                // Handlers attached in code belong only to the current page instance, so this
                // wiring sits outside the IsPostBack test and runs on postbacks too.
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                // Both a finished search and a click on btnRegistradoraSearchComplete end in the
                // same company check.
                txtRegistradora.SearchComplete += txtCliente_OnSearchComplete;
                txtRegistradora.BtnAfterSearch = btnRegistradoraSearchComplete;
                btnRegistradoraSearchComplete.DirectClick += BtnRegistradoraSearchCompleteClick;


                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();
                txtTesouraria.SetDataColumn(() => tesouraria);
                txtTesouraria.DefaultTextControl = this.txtTesourariaDescricao;
                txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);
                txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                #endregion

                if (this.Page.Request.QueryString.Count > 0)
                {
                    NameValueCollection q = this.Page.Request.QueryString;
                    tabPanelId = q["TabId"];
                    gridPanelId = q["GridId"];
                }

                // Moves focus from the password box straight to the open button.
                txtSenha.NextComponentFocus = btnAbrir;

                if (!this.Page.IsPostBack)
                {
                    usuario = this.Page.GetUsuarioLogado();
                    // When true, the user may pick any register and the default is only a
                    // preselection. When false, the field is locked to the default register.
                    Boolean todasRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario);

                    registradora = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);
                    tesouraria = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                    formPanel.Title = "Abertura de Registradora";

                    if (todasRegistradoras == true)
                    {
                        if (registradora != null)
                            txtRegistradora.SearchEntity(registradora);
                    }
                    else
                    {
                        // Restricted users must have a default register with no open session.
                        // Either failed rule throws into the catch below, which shows the message
                        // and closes the form.
                        if (registradora != null)
                        {
                            txtRegistradora.Disabled = true;
                            txtRegistradora.SearchEntity(registradora);

                            // A non-null result is taken as an open session for this register.
                            RegistradoraAberturaVO registradoraUltimaAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);
                            if (registradoraUltimaAbertura != null)
                            {
                                throw new Exception("A registradora deste usuário já está aberta.");
                            }
                        }
                        else
                            throw new Exception("Este usuário não esta vínculado a nenhuma registradora.");
                    }

                    // The default treasury is optional. When one exists, focus goes on to the
                    // opening amount.
                    if (tesouraria != null)
                    {
                        txtTesouraria.SearchEntity(tesouraria);
                        txtValorAbertura.Focus();
                    }
                }

                // Appends the script that closes the parent container to the back button's client
                // click handler.
                btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
            }
            catch (Exception ex)
            {
                // Any load failure, including the two rule exceptions above, shows the message and
                // then closes the parent container. The form is not left usable.
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
            }
        }

        /// <summary>
        /// The argument is ignored and the register is read back from the field. This is why the
        /// button handler can pass null.
        /// </summary>
        private void txtCliente_OnSearchComplete(IEntity obj)
        {
            if (!VerificaEmpresaRegistradora())
            {
                ControlUtils.ShowMessageBox("Selecione uma registradora da própria empresa.", null);
                txtRegistradora.Focus();
            }
        }

        /// <summary>
        /// Loads only the Empresa.Id of the selected register and compares it with the logged-in
        /// company. An empty field returns true, leaving the null case to btnAbrir_Click. On a
        /// mismatch, for example logged company 1 and register company 2, it clears both the code
        /// and description fields and returns false.
        /// </summary>
        private Boolean VerificaEmpresaRegistradora()
        {
            FinanceiroRegistradoraVO registradoraVO = new FinanceiroRegistradoraVO();

            FinanceiroRegistradoraVO registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(ExpressionList.New(() => registradoraVO.Empresa.Id));

            if (registradora != null)
            {
                if (registradora.Empresa.Id == PageUtils.GetEmpresaLogada(this.Page).Id)
                    return true;
                else
                {
                    txtRegistradora.Clear();
                    txtRegistradoraDescricao.Clear();
                    return false;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Exceptions from the check are shown in a message box instead of escaping the direct
        /// event.
        /// </summary>
        private void BtnRegistradoraSearchCompleteClick(object sender, DirectEventArgs e)
        {
            try
            {
                txtCliente_OnSearchComplete(null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// The checks run in a fixed order before anything is written: company, register present,
        /// company again, not a PDV, then password. Any failure throws to the outer catch.
        /// </summary>
        protected void btnAbrir_Click(object sender, DirectEventArgs e)
        {
            try
            {
                if (!VerificaEmpresaRegistradora())
                {
                    txtRegistradora.Focus();
                    throw new Exception("Selecione uma registradora da própria empresa.");
                }

                empresa = this.Page.GetEmpresaLogada();
                usuario = this.Page.GetUsuarioLogado();

                FinanceiroRegistradoraVO registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>();

                if (registradora == null)
                {
                    throw new Exception("Registradora inválida.");
                }

                if (registradora.Empresa.Id != empresa.Id)
                {
                    throw new Exception("Não é possível abrir uma registradora de outra empresa.");
                }

                // Registers flagged IsPDV are refused here.
                if (registradora.IsPDV)
                {
                    throw new Exception("É possível apenas abrir registradoras que não estão vinculadas a PDVs.");
                }

                // The system administrator (login sysadmin) and master users pass this gate whatever
                // password is typed. For anyone else the typed text is encrypted and compared with the stored register password.
                if (registradora.Senha == EncryptUtils.Encrypt(txtSenha.Text) || usuario.Login == "sysadmin" || usuario.Master)
                {
                    // The manager is disposed at the end of this block, after either commit or
                    // rollback.
                    using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                    {
                        RegistradoraAberturaVO registradoraUltimaAbertura = new Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraAberturaVO();
                        FinanceiroTesourariaVO tesouraria = txtTesouraria.GetEntity<FinanceiroTesourariaVO>();


                        if (tesouraria == null)
                        {
                            throw new Exception("Tesouraria inválida.");
                        }

                        if (tesouraria.Empresa == null || tesouraria.Empresa.Id != empresa.Id)
                        {
                            throw new Exception("Não é possível utilizar uma tesouraria de outra empresa.");
                        }

                        // Looks for any opening of this register with no closing date and not
                        // marked closed, loading only Id. Any hit means the register is still
                        // open. This query runs before the transaction starts.
                        var pr = ExpressionList.New(() => registradoraUltimaAbertura.Id);

                        DetachedCriteria dc = DetachedCriteria.New(() => registradoraUltimaAbertura.Registradora.Id == registradora.Id,
                            () => registradoraUltimaAbertura.DataEncerramento == null, () => registradoraUltimaAbertura.IsEncerrada == false);

                        RegistradoraAberturaVO[] registradoraAbertura = manager.GetAllArray(registradoraUltimaAbertura, pr, dc);

                        if (registradoraAbertura.Any())
                        {
                            throw new Exception("Esta registradora ja está aberta.");
                        }


                        #region Transacao

                        try
                        {
                            // Everything up to the commit is one unit. The catch rolls back and
                            // rethrows to the outer catch. An insufficient balance found after the
                            // opening was saved therefore undoes that save too.
                            manager.BeginTransaction();

                            RegistradoraAberturaVO registradoraAberturaVO = new RegistradoraAberturaVO()
                            {
                                Registradora = registradora,
                                SaldoInicial = txtValorAbertura.GetDecimalValue(),
                                DataAbertura = DateTime.Now,
                                HoraAbertura = DateTime.Now.TimeOfDay,
                                IsEncerrada = false,
                                UsuarioAbertura = usuario
                            };

                            manager.Save(registradoraAberturaVO);
                            
                            // Read once and used for both the treasury and the register movements.
                            FinanceiroCentroCustoVO centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaTesourariaRegistradora(manager, empresa);

                            // Only a positive opening amount draws from the treasury. Zero or a
                            // negative amount skips this block, but the register movement below is
                            // still written with that amount.
                            if (registradoraAberturaVO.SaldoInicial > 0)
                            {
                                #region Tesouraria

                                TesourariaMovimentacaoEspecieVO tesourariaMovimentacao = new TesourariaMovimentacaoEspecieVO();
                                // Filters cash movements by this treasury and binds the criteria
                                // to the same manager, so the balance is computed inside the
                                // running transaction. With a balance of 500 and an opening of
                                // 600, the exception below fires and everything rolls back.
                                DetachedCriteria criteriaTes = DetachedCriteria.New(() => tesourariaMovimentacao.Tesouraria.Id == tesouraria.Id);                
                                criteriaTes.SetEntityManager(manager);
                                DetachedCriteria.SetPrintTableNameAsAlias(criteriaTes, true);
                                decimal saldo = TesourariaBusiness.GetSaldo(manager, criteriaTes, empresa);

                                if (registradoraAberturaVO.SaldoInicial > saldo)
                                {
                                    throw new Exception("Saldo insuficiente na tesouraria.");
                                }

                                // The amount is negated, so an opening of 150 is written to the
                                // treasury as -150. The description carries the register Id.
                                tesourariaMovimentacao = TesourariaBusiness.InserirMovimentacaoEspecie(manager, empresa, usuario, null, null, tesouraria, registradoraAberturaVO.SaldoInicial * -1,
                                    centroCusto, FormaterUtils.FormatString("Abertura da registradora[{0}]", registradora.Id), null);

                                // Links the treasury withdrawal to the new opening before saving
                                // it.
                                tesourariaMovimentacao.RegistradoraAbertura = registradoraAberturaVO;

                                manager.Save(tesourariaMovimentacao);

                                #endregion
                            }

                            #region REGISTRADORA

                            // The register receives the opening amount as a positive value. It is
                            // tied to the same opening and, at the next step, to the source
                            // treasury.
                            RegistradoraMovimentacaoEspecieVO registradoraMovimentacao = RegistradoraBusiness.InserirMovimentacaoEspecie(manager, empresa, usuario,
                                null, null, registradoraAberturaVO, registradoraAberturaVO.SaldoInicial, 0, centroCusto,
                                FormaterUtils.FormatString("Abertura da registradora[{0}]", registradora.Id), null);

                            registradoraMovimentacao.Tesouraria = tesouraria;

                            manager.Save(registradoraMovimentacao);

                            #endregion

                            #region RALBETO

                            // The automatic Ralbeto entry is added only when the company
                            // preference asks for it. It is part of the same transaction.
                            Boolean enviarRalbeto = PreferenciaEmpresaFinanceiroBusiness.IsEnviarRalbetoAberturaRegistradora(manager, empresa);

                            if (enviarRalbeto == true)
                            {
                                RalbetoBusiness.InserirRalbetoAutomaticoAberturaRegistradora(manager, empresa, usuario, registradoraAberturaVO);
                            }

                            #endregion

                            // The success message and the tab close follow the commit, so they
                            // appear only once the data is stored.
                            manager.CommitTransaction();

                            ControlUtils.ShowMessageBox("Registradora aberta com sucesso.", null);
                            CadastroUtils.CloseTabPanelScript(this.Page, tabPanelId, true);
                        }
                        catch
                        {
                            manager.RollbackTransaction();
                            throw;
                        }

                        #endregion
                    }
                }
                else
                {
                    throw new Exception("Senha da registradora incorreta.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Hides Page.Master with a typed view of it. The cast throws InvalidCastException if the
        /// page runs under a master of another type.
        /// </summary>
        public WMGenericBase Master
        {
            get { return ((WMGenericBase)base.Master); }
        }
    }
}

/*
 * Drives the closing of an open cash-register session (abertura). The operator picks the session
 * and a treasury, types the counted amount for each of eight payment kinds and enters the register
 * password. When a session is chosen, the page loads the system-computed amount for each kind.
 * Whenever a counted field loses focus, it recalculates the per-kind difference. On confirm, PDV
 * sessions first go through the supervisor release control, whose acceptance event calls
 * ConfirmarEncerramento; other sessions call it directly. ConfirmarEncerramento revalidates the
 * inputs and then, in one transaction, writes the operation, the closing record, one withdrawal
 * movement per payment kind, the treasury cash entry and the closing flags on the session.
 */
using Ext.Net;
using EntityManagerHelper = Veltatec.Data.EntityManagerHelper;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Business.Operacoes.Financeiro.Tesouraria;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Tesouraria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Usuario;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Financeiro;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq.Expressions;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;

namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    #region FrmEncerramentoRegistradora

    public partial class FrmEncerramentoRegistradora : WPGenerica
    {
        #region Properties

        /// <summary>
        /// Supervisor release control, created in OnInit on every request; its events connect the
        /// release flow back to this page.
        /// </summary>
        protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

        /// <summary>
        /// Taken from the query string on each Page_Load and checked there; ConfirmarEncerramento
        /// prefixes it with "parent." to build the client-side target for the closing printout.
        /// </summary>
        protected string TabId { get; set; }

        #endregion

        #region Form methods

        /// <summary>
        /// The release control is built and wired here, before Page_Load, on every request
        /// including postbacks, so it is already in the control tree when Page_Load assigns its
        /// hidden fields.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
            this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";

            // The release control calls this back so the page can fill in the release record
            // before it is stored.
            this.OperacaoLiberacaoControl.PreencherDadosLiberacao +=
                new Action<SupervisorOperacaoLiberacaoVO>(PreencherDadosLiberacao);

            // For PDV sessions, the actual closing runs only when the release control reports the
            // release as accepted.
            this.OperacaoLiberacaoControl.LiberacaoAceita +=
                new Action(this.ConfirmarEncerramento);

            this.pnlPrincipal.Controls.Add(this.OperacaoLiberacaoControl);
        }

        /// <summary>
        /// Sets only the note text; every other field of the release record is left to the control.
        /// </summary>
        private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
        {
            operacaoLiberacao.Observacao = "Encerramento de Registradora";
        }

        /// <summary>
        /// Any exception here shows the error and destroys the parent container, so an invalid
        /// TabId or a failed default lookup closes the form instead of leaving it half set up.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                base.Page_Load(sender, e);

                // A missing TabId is allowed through, because the regex check below runs only when
                // a value is present.
                this.TabId = this.Request.QueryString["TabId"];

                // The tab identifier is written into client script, so it must be a plain script
                // member path.
                if (this.TabId != null && !System.Text.RegularExpressions.Regex.IsMatch(this.TabId, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
                {
                    throw new Exception("Identificador de aba inválido.");
                }

                // These hidden fields are assigned on every load, not only the first, because the
                // control is recreated on each request.
                this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
                this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

                // Template instance whose only job here is to name properties inside the lambdas
                // below; its values are never read.
                RegistradoraAberturaVO abertura = new RegistradoraAberturaVO();

                this.txtAberturaEncerramento.SetDataColumn(() => abertura);
                this.txtAberturaEncerramento.DefaultTextControl = this.txtAberturaEncerramentoDescricao;
                // Lists DataEncerramento, the field that txtAberturaEncerramento_SearchComplete
                // tests to reject sessions that are already closed.
                this.txtAberturaEncerramento.ExpressionList = ExpressionList.New(
                    () => abertura.DataEncerramento);
                this.txtAberturaEncerramento.ConsultaUrl = "~/Consultas/Financeiro/Registradora/FrmConsulta_FinanceiroRegistradoraAbertura.aspx";

                this.txtAberturaEncerramento.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtAberturaEncerramento.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // Once a lookup resolves a session, txtAberturaEncerramento_SearchComplete fills
                // the calculated amounts.
                this.txtAberturaEncerramento.AddSearchComplete(abertura, this.txtAberturaEncerramento_SearchComplete);

                FinanceiroTesourariaVO tesouraria = new FinanceiroTesourariaVO();

                this.txtTesouraria.SetDataColumn(() => tesouraria);
                this.txtTesouraria.DefaultTextControl = this.txtTesourariaDescricao;
                this.txtTesouraria.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroTesouraria.aspx";
                // Restricts the treasury lookup to records whose Ativo is true.
                this.txtTesouraria.AddPreFilter(() => tesouraria.Ativo, true);

                this.txtTesouraria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                this.txtTesouraria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // After the password is typed, focus jumps straight to Confirm.
                this.txtSenha.NextComponentFocus = this.btnConfirmar;

                this.btnConfirmar.DirectClick += new ComponentDirectEvent.DirectEventHandler(btnConfirmar_Click);

                // Back is handled purely on the client: it destroys the parent container with no
                // server round trip.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                // Each of the eight counted fields recalculates every difference on blur, so the
                // differences track whatever the user types.
                this.txtDinheiro.AddBlur(this.CalculoDiferenca_Blur);
                this.txtCartao.AddBlur(this.CalculoDiferenca_Blur);
                this.txtDuplicata.AddBlur(this.CalculoDiferenca_Blur);
                this.txtCheque.AddBlur(this.CalculoDiferenca_Blur);
                this.txtBoleto.AddBlur(this.CalculoDiferenca_Blur);
                this.txtCredito.AddBlur(this.CalculoDiferenca_Blur);
                this.txtVale.AddBlur(this.CalculoDiferenca_Blur);
                this.txtPix.AddBlur(this.CalculoDiferenca_Blur);

                // Defaults are filled only on the first load, so postbacks keep whatever session
                // and treasury the user has chosen.
                if (!this.IsPostBack)
                {
                    UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);

                    // The treasury comes from the logged user's preferences for the logged
                    // company.
                    tesouraria = PreferenciaUsuarioFinanceiroBusiness.GetTesourariaPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);
                    this.txtTesouraria.SearchEntity(tesouraria);

                    // When the company and user have no default register, the session field is
                    // simply left empty.
                    FinanceiroRegistradoraVO registradoraPadrao = RegistradoraBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    if (registradoraPadrao != null)
                    {
                        RegistradoraAberturaVO aberturaPadrao = new RegistradoraAberturaVO();

                        // The instance created just above is replaced by the business lookup; the
                        // lambdas use the template `abertura` only to list the columns to load.
                        aberturaPadrao = RegistradoraBusiness.GetRegistradoraAbertura(registradoraPadrao, ExpressionList.New(
                            () => abertura.Id,
                            () => abertura.Registradora.Id,
                            () => abertura.Registradora.Descricao,
                            () => abertura.DataAbertura));

                        this.txtAberturaEncerramento.SearchEntity(aberturaPadrao);
                    }
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        /// <summary>
        /// Fills the calculated amounts for a newly chosen session. An open session loads values
        /// from RegistradoraBusiness only when the user has an access row for menu id 179. A closed
        /// session zeroes every calculated and difference field, warns the user and clears the
        /// field. Errors become notifications and do not close the form.
        /// </summary>
        private void txtAberturaEncerramento_SearchComplete(IEntity obj)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // A null entity passes the cast unchanged, which is why the null test comes after
                // it.
                RegistradoraAberturaVO aberturaSelecionada = (RegistradoraAberturaVO)obj;

                if (aberturaSelecionada == null)
                {
                    return;
                }

                UsuarioAcessoMenuVO menuAcessoRegistradoraMovimentacao = new UsuarioAcessoMenuVO();

                // Returns the user's access row for menu id 179, or null when there is none; only
                // the Menu.Id column is loaded.
                menuAcessoRegistradoraMovimentacao = EntityUtils.GetEntityByCriteria<UsuarioAcessoMenuVO>(
                    menuAcessoRegistradoraMovimentacao,
                    ExpressionList.New(
                        () => menuAcessoRegistradoraMovimentacao.Menu.Id),
                    DetachedCriteria.New(
                        () => menuAcessoRegistradoraMovimentacao.Menu.Id == 179,
                        () => menuAcessoRegistradoraMovimentacao.Usuario.Id == usuario.Id));

                // If the session is open but the user has no access row, nothing is filled and the
                // calculated fields keep their previous values.
                if (!aberturaSelecionada.DataEncerramento.HasValue)
                {
                    if (menuAcessoRegistradoraMovimentacao != null)
                    {
                        decimal saldoDinheiro = RegistradoraBusiness.GetSaldoAberturaDinheiro(aberturaSelecionada);
                        decimal valorCartao = RegistradoraBusiness.GetValorCartao(aberturaSelecionada);
                        decimal valorDuplicata = RegistradoraBusiness.GetValorDuplicata(aberturaSelecionada);
                        decimal valorCheque = RegistradoraBusiness.GetValorCheque(aberturaSelecionada);
                        decimal valorBoleto = RegistradoraBusiness.GetValorBoleto(aberturaSelecionada);
                        decimal valorCredito = RegistradoraBusiness.GetValorCredito(aberturaSelecionada);
                        decimal valorVale = RegistradoraBusiness.GetValorVale(aberturaSelecionada);
                        decimal valorPix = RegistradoraBusiness.GetValorPix(aberturaSelecionada);

                        this.txtDinheiroCalculado.SetTextValue(saldoDinheiro);
                        this.txtCartaoCalculado.SetTextValue(valorCartao);
                        this.txtDuplicataCalculado.SetTextValue(valorDuplicata);
                        this.txtChequeCalculado.SetTextValue(valorCheque);
                        this.txtBoletoCalculado.SetTextValue(valorBoleto);
                        this.txtCreditoCalculado.SetTextValue(valorCredito);
                        this.txtValeCalculado.SetTextValue(valorVale);
                        this.txtPixCalculado.SetTextValue(valorPix);

                        // Differences are refreshed right away, so counted values typed before
                        // choosing the session are compared with the new figures.
                        CalculoDiferenca();
                    }
                }
                else
                {
                    this.txtDinheiroCalculado.SetTextValue(0);
                    this.txtCartaoCalculado.SetTextValue(0);
                    this.txtDuplicataCalculado.SetTextValue(0);
                    this.txtChequeCalculado.SetTextValue(0);
                    this.txtBoletoCalculado.SetTextValue(0);
                    this.txtCreditoCalculado.SetTextValue(0);
                    this.txtValeCalculado.SetTextValue(0);
                    this.txtPixCalculado.SetTextValue(0);

                    this.txtDinheiroDiferenca.SetTextValue(0);
                    this.txtCartaoDiferenca.SetTextValue(0);
                    this.txtDuplicataDiferenca.SetTextValue(0);
                    this.txtChequeDiferenca.SetTextValue(0);
                    this.txtBoletoDiferenca.SetTextValue(0);
                    this.txtCreditoDiferenca.SetTextValue(0);
                    this.txtValeDiferenca.SetTextValue(0);
                    this.txtPixDiferenca.SetTextValue(0);

                    ControlUtils.ShowNotificationError("Esta abertura já está encerrada.");
                    this.txtAberturaEncerramento.ClearTexts();
                    this.txtAberturaEncerramento.Focus();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Blur wrapper that turns calculation errors into a notification instead of an unhandled
        /// direct-event failure.
        /// </summary>
        private void CalculoDiferenca_Blur(object sender, DirectEventArgs e)
        {
            try
            {
                CalculoDiferenca();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        /// <summary>
        /// Each difference is counted minus calculated. For example, if Dinheiro is typed as 150.00
        /// and calculated as 160.00, the difference is -10.00; if Pix is typed as 30.00 and
        /// calculated as 25.00, it is 5.00.
        /// </summary>
        private void CalculoDiferenca()
        {
            decimal valorCalculadoDinheiro = this.txtDinheiroCalculado.GetDecimalValue();
            decimal valorCalculadoCartao = this.txtCartaoCalculado.GetDecimalValue();
            decimal valorCalculadoDuplicata = this.txtDuplicataCalculado.GetDecimalValue();
            decimal valorCalculadoCheque = this.txtChequeCalculado.GetDecimalValue();
            decimal valorCalculadoBoleto = this.txtBoletoCalculado.GetDecimalValue();
            decimal valorCalculadoCredito = this.txtCreditoCalculado.GetDecimalValue();
            decimal valorCalculadoVale = this.txtValeCalculado.GetDecimalValue();
            decimal valorCalculadoPix = this.txtPixCalculado.GetDecimalValue();

            decimal valorInformadoDinheiro = this.txtDinheiro.GetDecimalValue();
            decimal valorInformadoCartao = this.txtCartao.GetDecimalValue();
            decimal valorInformadoDuplicata = this.txtDuplicata.GetDecimalValue();
            decimal valorInformadoCheque = this.txtCheque.GetDecimalValue();
            decimal valorInformadoBoleto = this.txtBoleto.GetDecimalValue();
            decimal valorInformadoCredito = this.txtCredito.GetDecimalValue();
            decimal valorInformadoVale = this.txtVale.GetDecimalValue();
            decimal valorInformadoPix = this.txtPix.GetDecimalValue();

            this.txtDinheiroDiferenca.SetTextValue(valorInformadoDinheiro - valorCalculadoDinheiro);
            this.txtCartaoDiferenca.SetTextValue(valorInformadoCartao - valorCalculadoCartao);
            this.txtDuplicataDiferenca.SetTextValue(valorInformadoDuplicata - valorCalculadoDuplicata);
            this.txtChequeDiferenca.SetTextValue(valorInformadoCheque - valorCalculadoCheque);
            this.txtBoletoDiferenca.SetTextValue(valorInformadoBoleto - valorCalculadoBoleto);
            this.txtCreditoDiferenca.SetTextValue(valorInformadoCredito - valorCalculadoCredito);
            this.txtValeDiferenca.SetTextValue(valorInformadoVale - valorCalculadoVale);
            this.txtPixDiferenca.SetTextValue(valorInformadoPix - valorCalculadoPix);
        }

        /// <summary>
        /// Reads the counted fields the user typed, not the calculated ones. If any of the eight is
        /// zero (for example Pix left at 0 while the others are filled), it asks for confirmation
        /// and passes the answer to ChecarEncerrarRegistradoraPDV. When every value is non-zero, it
        /// proceeds directly with true.
        /// </summary>
        public void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                decimal valorCalculadoDinheiro = this.txtDinheiro.GetDecimalValue();
                decimal valorCalculadoCartao = this.txtCartao.GetDecimalValue();
                decimal valorCalculadoDuplicata = this.txtDuplicata.GetDecimalValue();
                decimal valorCalculadoCheque = this.txtCheque.GetDecimalValue();
                decimal valorCalculadoBoleto = this.txtBoleto.GetDecimalValue();
                decimal valorCalculadoCredito = this.txtCredito.GetDecimalValue();
                decimal valorCalculadoVale = this.txtVale.GetDecimalValue();
                decimal valorCalculadoPix = this.txtPix.GetDecimalValue();

                if ((valorCalculadoDinheiro == decimal.Zero) ||
                    (valorCalculadoCartao == decimal.Zero) ||
                    (valorCalculadoDuplicata == decimal.Zero) ||
                    (valorCalculadoCheque == decimal.Zero) ||
                    (valorCalculadoBoleto == decimal.Zero) ||
                    (valorCalculadoCredito == decimal.Zero) ||
                    (valorCalculadoVale == decimal.Zero) ||
                    (valorCalculadoPix == decimal.Zero))
                {
                    MessageUtils.ConfirmYesNo("Confirmação",
                        "Alguns valores estão conferidos como zero, deseja realmente confirmar a operação?",
                        new Action<bool>(this.ChecarEncerrarRegistradoraPDV));
                }
                else
                {
                    ChecarEncerrarRegistradoraPDV(true);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The DirectMethod attribute exposes this method to client script under the given
        /// namespace, which lets the yes/no dialog call back into the server with the answer.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.Registradora")]
        public void ChecarEncerrarRegistradoraPDV(bool resposta)
        {
            try
            {
                // Answering "no" ends the flow with nothing validated or stored.
                if (!resposta)
                {
                    return;
                }

                RegistradoraAberturaVO aberturaSelecionada;
                FinanceiroTesourariaVO tesoura;
                FinanceiroCentroCustoVO centroCusto;

                // Validation runs before the branch, so a missing session, wrong password, missing
                // treasury or missing cost centre stops both paths with its message.
                ValidarInformacoes(out aberturaSelecionada, out tesoura, out centroCusto);

                // PDV sessions need a supervisor release. The check is registered, earlier
                // releases are cleared and verification starts; acceptance later reaches
                // ConfirmarEncerramento through the LiberacaoAceita wiring in OnInit.
                if (aberturaSelecionada.IsPdv)
                {
                    this.OperacaoLiberacaoControl.VerificarLiberacoes += () => VerificarLiberacoesEncerramento(aberturaSelecionada);
                    this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
                    this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
                }
                else
                {
                    ConfirmarEncerramento();
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Adds the release requirement that SupervisorOperacaoLiberacaoBusiness builds for closing
        /// a PDV session by a manager.
        /// </summary>
        private void VerificarLiberacoesEncerramento(RegistradoraAberturaVO abertura)
        {
            this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.EncerrarRegistradoraPDVGestor(abertura));
        }

        /// <summary>
        /// Checks run in a fixed order: a session is selected, it is still open, the password
        /// matches, a treasury is chosen and the company has a transfer cost centre. The first
        /// failure throws with a user message and, for the first three checks, moves focus to the
        /// field at fault. The column list loads IsPdv and Registradora.Senha, which the PDV branch
        /// and the password check rely on.
        /// </summary>
        private void ValidarInformacoes(out RegistradoraAberturaVO aberturaSelecionada, out FinanceiroTesourariaVO tesouraria, out FinanceiroCentroCustoVO centroCusto)
        {
            EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
            RegistradoraAberturaVO abertura = new RegistradoraAberturaVO();

            aberturaSelecionada = this.txtAberturaEncerramento.GetEntity<RegistradoraAberturaVO>(ExpressionList.New(
                () => abertura.Id,
                () => abertura.IsPdv,
                () => abertura.Registradora.Id,
                () => abertura.Registradora.Descricao,
                () => abertura.Registradora.IsPDV,
                () => abertura.Registradora.Senha,
                () => abertura.Registradora.Empresa.Id,
                () => abertura.DataAbertura,
                () => abertura.HoraAbertura,
                () => abertura.DataEncerramento,
                () => abertura.HoraEncerramento,
                () => abertura.IpAbertura,
                () => abertura.NomePcAbertura));

            if (aberturaSelecionada == null)
            {
                this.txtAberturaEncerramento.Focus();
                throw new Exception("É necessário selecionar uma abertura.");
            }
            else if (aberturaSelecionada.DataEncerramento != null)
            {
                this.txtAberturaEncerramento.Focus();
                throw new Exception("Esta abertura ja está encerrada.");
            }
            else if (EncryptUtils.Decrypt(aberturaSelecionada.Registradora.Senha) != this.txtSenha.Text)
            {
                this.txtSenha.Focus();
                throw new Exception("Senha da registradora inválida.");
            }

            FinanceiroTesourariaVO t = new FinanceiroTesourariaVO();

            tesouraria = this.txtTesouraria.GetEntity<FinanceiroTesourariaVO>(ExpressionList.New(
                () => t.Id,
                () => t.Descricao));

            if (tesouraria == null)
            {
                // The message points to user preferences because that is where the default
                // treasury comes from, even though the field itself can be changed on screen.
                throw new Exception("Configure uma tesouraria padrão nas preferências deste usuário.");
            }

            // This cost centre is read from company preferences and stamped on every movement
            // written during the closing.
            centroCusto = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoTransferenciaRegistradoraTesouraria(empresa);

            if (centroCusto == null)
            {
                throw new Exception("Configure um centro de custo de transferência de registradora para tesouraria nas preferências de empresa.");
            }
        }

        /// <summary>
        /// Validation runs again here because this method can be reached later through the release
        /// control, after the first check in ChecarEncerrarRegistradoraPDV. The session, treasury
        /// and cost centre it uses come from that fresh validation.
        /// </summary>
        public void ConfirmarEncerramento()
        {
            try
            {
                RegistradoraAberturaVO aberturaSelecionada;
                EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                FinanceiroTesourariaVO tesouraria;
                FinanceiroCentroCustoVO centroCusto;

                ValidarInformacoes(out aberturaSelecionada, out tesouraria, out centroCusto);

                // Every record below (operation, closing, withdrawals, treasury entry, closing
                // flags, RALBETO) is written inside one transaction; any exception rolls the whole set
                // back and is rethrown to the outer handler, so either the closing happens
                // completely or nothing is stored.
                using (IEntityManager manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDex.Domain.Contracts.PelnoDexEntity)))
                {
                    try
                    {
                        manager.BeginTransaction();

                        // The operation is saved first; every record below references it, and its
                        // Id becomes registroNaOrigem.
                        OperacaoVO operacao = OperacaoBusiness.GerarOperacao(empresa, usuario, true);
                        // For example, session Id 42 produces "Encerramento de Registradora -
                        // Abertura [42]".
                        operacao.Descricao = string.Format("Encerramento de Registradora - Abertura [{0}]", aberturaSelecionada.Id.ToInteger());
                        manager.Save(operacao);

                        RegistradoraEncerramentoVO registradoraEncerramento = new RegistradoraEncerramentoVO();

                        registradoraEncerramento.Abertura = aberturaSelecionada;
                        registradoraEncerramento.Operacao = operacao;

                        decimal valorDinheiro = this.txtDinheiro.GetDecimalValue();
                        decimal valorCartao = this.txtCartao.GetDecimalValue();
                        decimal valorDuplicata = this.txtDuplicata.GetDecimalValue();
                        decimal valorCheque = this.txtCheque.GetDecimalValue();
                        decimal valorBoleto = this.txtBoleto.GetDecimalValue();
                        decimal valorCredito = this.txtCredito.GetDecimalValue();
                        decimal valorVale = this.txtVale.GetDecimalValue();
                        decimal valorPix = this.txtPix.GetDecimalValue();

                        // Each description starts empty and is set by exactly one of the two
                        // branches below.
                        string descricaoEspecieDinheiro = string.Empty;
                        string descricaoCartao = string.Empty;
                        string descricaoDupliacata = string.Empty;
                        string descricaoCheque = string.Empty;
                        string descricaoBoleto = string.Empty;
                        string descricaoCredito = string.Empty;
                        string descricaoVale = string.Empty;
                        string descricaoPix = string.Empty;

                        // Default text for the treasury cash entry; the PDV branch replaces it
                        // with its own wording.
                        string descricaoEspecieDinheiroPDV = FormaterUtils.FormatString("Encerramento Registradora[{0} - {1}] para Tesouraria[{2} - {3}] - Valor: {4}",
                            aberturaSelecionada.Registradora.Id, aberturaSelecionada.Registradora.Descricao, tesouraria.Id, tesouraria.Descricao, FormaterUtils.FormatDecimal(valorDinheiro));

                        string descricaoEspecieDinheiroNormal = string.Format("Encerramento geral [{0}]", aberturaSelecionada.Id.ToInteger());

                        if (aberturaSelecionada.IsPdv)
                        {
                            descricaoEspecieDinheiroPDV = FormaterUtils.FormatString("Encerramento de PDV pelo gestor Registradora[{0} - {1}] para Tesouraria[{2} - {3}] - Valor: {4}",
                                aberturaSelecionada.Registradora.Id, aberturaSelecionada.Registradora.Descricao, tesouraria.Id, tesouraria.Descricao, FormaterUtils.FormatDecimal(valorDinheiro));

                            descricaoEspecieDinheiroNormal = string.Format("Encerramento geral de PDV pelo gestor [{0}]", aberturaSelecionada.Id.ToInteger());
                            // The {1:0.00} format always shows two decimals, so 1234.5 becomes
                            // "1234.50", with the decimal separator taken from the current
                            // culture.
                            descricaoEspecieDinheiro = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Dinheiro R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorDinheiro);
                            descricaoCartao = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Cartão R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCartao);
                            descricaoDupliacata = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Duplicata R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorDuplicata);
                            descricaoCheque = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Cheque R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCheque);
                            descricaoBoleto = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Boleto R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorBoleto);
                            descricaoCredito = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Crédito R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCredito);
                            descricaoVale = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Vale R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorVale);
                            descricaoPix = string.Format("Sangria Encerramento de PDV pelo gestor [{0}] Pix R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorPix);
                        }
                        else
                        {
                            descricaoEspecieDinheiro = string.Format("Sangria Encerramento [{0}] Dinheiro R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorDinheiro);
                            descricaoCartao = string.Format("Sangria Encerramento [{0}] Cartão R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCartao);
                            descricaoDupliacata = string.Format("Sangria Encerramento [{0}] Duplicata R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorDuplicata);
                            descricaoCheque = string.Format("Sangria Encerramento [{0}] Cheque R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCheque);
                            descricaoBoleto = string.Format("Sangria Encerramento [{0}] Boleto R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorBoleto);
                            descricaoCredito = string.Format("Sangria Encerramento [{0}] Crédito R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorCredito);
                            descricaoVale = string.Format("Sangria Encerramento [{0}] Vale R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorVale);
                            descricaoPix = string.Format("Sangria Encerramento [{0}] Pix R${1:0.00}", aberturaSelecionada.Id.ToInteger(), valorPix);
                        }

                        // The closing record keeps the counted (typed) values, not the calculated
                        // ones.
                        registradoraEncerramento.ValorConferenciaDinheiro = valorDinheiro;
                        registradoraEncerramento.ValorConferenciaCartao = valorCartao;
                        registradoraEncerramento.ValorConferenciaDuplicata = valorDuplicata;
                        registradoraEncerramento.ValorConferenciaCheque = valorCheque;
                        registradoraEncerramento.ValorConferenciaBoleto = valorBoleto;
                        registradoraEncerramento.ValorConferenciaCredito = valorCredito;
                        registradoraEncerramento.ValorConferenciaVale = valorVale;
                        registradoraEncerramento.ValorConferenciaPix = valorPix;
                        manager.Save(registradoraEncerramento);

                        // Every movement below carries this formatted operation Id as its origin
                        // reference.
                        string registroNaOrigem = FormaterUtils.FormatInteger(operacao.Id);

                        // gerar movimentação em espécie - inserindo SANGRIA em Dinheiro
                        RegistradoraMovimentacaoEspecieVO reg = RegistradoraBusiness.InserirMovimentacaoEspecie(manager, empresa, usuario, operacao, null,
                            aberturaSelecionada, -valorDinheiro, decimal.Zero, centroCusto, descricaoEspecieDinheiro, registroNaOrigem, true);

                        // Tesouraria - gerar movimentação em espécie - inserindo o Dinheiro em Tesouraria Selecionada
                        TesourariaMovimentacaoEspecieVO mov = TesourariaBusiness.InserirMovimentacaoEspecie(manager, empresa, usuario, operacao, null,
                            tesouraria, valorDinheiro, centroCusto, descricaoEspecieDinheiroPDV, registroNaOrigem, true);

                        // Each side of the cash transfer is linked to the other and then saved
                        // again, so the links are stored too.
                        reg.Tesouraria = tesouraria;
                        mov.RegistradoraAbertura = aberturaSelecionada;
                        manager.Save(reg);
                        manager.Save(mov);

                        // gerar movimentação em documento - inserindo SANGRIA em Cartão
                        RegistradoraMovimentacaoDocumentoVO regMovDocCartao = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorCartao, FaturamentoTipoEnum.Cartao, registroNaOrigem, descricaoCartao, null, 1);

                        // The document movement is only built by
                        // GerarRegistradoraMovimentacaoDocumento; the cost centre is set here, and
                        // the Save below is what persists it.
                        regMovDocCartao.CentroCusto = centroCusto;

                        manager.Save(regMovDocCartao);

                        // gerar movimentação em documento - inserindo SANGRIA em Duplicata
                        RegistradoraMovimentacaoDocumentoVO regMovDocDuplicata = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorDuplicata, FaturamentoTipoEnum.Duplicata, registroNaOrigem, descricaoDupliacata, null, 1);

                        regMovDocDuplicata.CentroCusto = centroCusto;

                        manager.Save(regMovDocDuplicata);

                        // gerar movimentação em documento - inserindo SANGRIA em Cheque
                        RegistradoraMovimentacaoDocumentoVO regMovDocCheque = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorCheque, FaturamentoTipoEnum.Cheque, registroNaOrigem, descricaoCheque, null, 1);

                        regMovDocCheque.CentroCusto = centroCusto;

                        manager.Save(regMovDocCheque);

                        // gerar movimentação em documento - inserindo SANGRIA em boleto
                        RegistradoraMovimentacaoDocumentoVO regMovDocBoleto = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorBoleto, FaturamentoTipoEnum.Boleto, registroNaOrigem, descricaoBoleto, null, 1);

                        regMovDocBoleto.CentroCusto = centroCusto;

                        manager.Save(regMovDocBoleto);

                        // gerar movimentação em documento - inserindo SANGRIA em crédito
                        RegistradoraMovimentacaoDocumentoVO regMovDocCredito = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorCredito, FaturamentoTipoEnum.Transferencia, registroNaOrigem, descricaoCredito, null, 1);

                        regMovDocCredito.CentroCusto = centroCusto;

                        manager.Save(regMovDocCredito);

                        // gerar movimentação em documento - inserindo SANGRIA em Vale
                        RegistradoraMovimentacaoDocumentoVO regMovDocVale = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorVale, FaturamentoTipoEnum.Vale, registroNaOrigem, descricaoVale, null, 1);

                        regMovDocVale.CentroCusto = centroCusto;

                        manager.Save(regMovDocVale);

                        // gerar movimentação em documento - inserindo SANGRIA em Pix
                        RegistradoraMovimentacaoDocumentoVO regMovDocPix = RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(aberturaSelecionada, null,
                            operacao, usuario, -valorPix, FaturamentoTipoEnum.Pix, registroNaOrigem, descricaoPix, null, 1);

                        regMovDocPix.CentroCusto = centroCusto;

                        manager.Save(regMovDocPix);

                        // gerar movimentação em espécie - inserindo SANGRIA EM ABERTO PARA VALORES RECEBIDOS 'INFORMADOS NO TERMINAL'
                        RegistradoraBusiness.InserirMovimentacaoEspecie(manager, empresa, usuario, operacao, null,
                            aberturaSelecionada, decimal.Zero, decimal.Zero, centroCusto, descricaoEspecieDinheiroNormal, registroNaOrigem, true, null, true);

                        // Date and time are stored in separate fields taken from the server clock.
                        aberturaSelecionada.DataEncerramento = DateTime.Now.Date;
                        aberturaSelecionada.HoraEncerramento = DateTime.Now.TimeOfDay;
                        aberturaSelecionada.IsEncerrada = true;
                        aberturaSelecionada.UsuarioEncerramento = usuario;

                        // Only the four listed columns are written, so the other session fields
                        // loaded in ValidarInformacoes are left as stored.
                        manager.Save(aberturaSelecionada, () => aberturaSelecionada.DataEncerramento,
                            () => aberturaSelecionada.HoraEncerramento,
                            () => aberturaSelecionada.IsEncerrada,
                            () => aberturaSelecionada.UsuarioEncerramento);

                        // RALBETO AUTO ENCERRAMENTO DE REGISTRADORA -------------
                        bool isRalbetoEncerramentoRegistradora = PreferenciaEmpresaFinanceiroBusiness.IsEnviarRalbetoEncerramentoRegistradora(manager, empresa, false);

                        if (isRalbetoEncerramentoRegistradora)
                        {
                            RalbetoBusiness.InserirRalbetoAutomaticoEncerramentoRegistradora(manager, empresa, usuario, aberturaSelecionada);
                        }

                        // Commit happens before any feedback or printing, so the messages and the
                        // printout only follow a stored closing.
                        manager.CommitTransaction();

                        ControlUtils.ShowMessageBox("Registradora encerrada com sucesso.");

                        // "parent." plus TabId names the client-side target for the printout,
                        // which is why TabId must be a plain member path.
                        FinanceiroReportUtils.PrintEncerramentoTab(this.Page, "parent." + this.TabId, aberturaSelecionada);

                        // Closes the form once the closing is stored and printed.
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }
                    catch
                    {
                        manager.RollbackTransaction();
                        throw;
                    }
                }
            }
            catch (Exception e)
            {
                ControlUtils.ShowApplicationError(e.Message);
            }
        }

        #endregion

        #region Master

        /// <summary>
        /// Typed access to the master page; the cast throws if the page's master is not a
        /// WMGenericBase.
        /// </summary>
        public WMGenericBase Master
        {
            get { return (WMGenericBase)this.Page.Master; }
        }

        #endregion
    }

    #endregion
}

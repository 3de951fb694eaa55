/*
 * Lets a user pay the remaining balance of a credit voucher in cash through an open cash register,
 * inside a popup window. OpenWindow builds the window's query string from the voucher key and a
 * parent callback name. Page_Load runs on every request, including postbacks. Each time, it reads
 * those values back into ValePrimaryKey and ParentCallback, sets up the register and cost-center
 * lookups, and rejects vouchers with no balance. On the first request it also fills in the default
 * values. btnConfirmar_Click depends on Page_Load having set ValePrimaryKey earlier in the same
 * request. It checks the amount and the register again, runs the payment in a transaction,
 * notifies the parent window and closes the popup.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extension;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using System;
using System.Collections.Specialized;

namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
    public partial class FrmValeCreditoPagamentoDinheiro : Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// An auto-property that lasts only for one request, so Page_Load has to set it from the
        /// query string on postbacks too, before the click handler reads it.
        /// </summary>
        private string ValePrimaryKey { get; set; }
        /// <summary>
        /// The name of a function on the calling window, joined into client script strings; when
        /// empty, no parent function is called.
        /// </summary>
        public string ParentCallback { get; private set; }

        //-------------------------------------------------------------
        public static void OpenWindow (System.Web.UI.Page page, ValeCreditoVO valeCredito, string parentCallback)
        {
            // The same path is used as the key into Core.Repository.Paginas and as the window URL,
            // so the two must match.
            string virtualPath = "~/Operacoes/Financeiro/Vale/FrmValeCreditoPagamentoDinheiro.aspx";
            PageVO pagina = Core.Repository.Paginas[virtualPath];

            // Page_Load reads back these same keys and runs Decrypt on the Vale and ParentCallback
            // values.
            QueryStringArray param = QueryStringArray.New (
                QueryString.New(QUERY_STRING_PAGE_ID, pagina.Id.FormatInteger()),
                QueryString.New("Vale", valeCredito.PrimaryKey.Encrypt()),
                QueryString.New("ParentCallback", parentCallback.Encrypt ()));

            // Opens a 560 by 305 window; its id is the one the destroy-parent script closes.
            ControlUtils.ShowWindow (page, "window_pagar_vale", "Pagamento de Vale em Dinheiro", param.Url(virtualPath), 560, 305);
        }

        //-------------------------------------------------------------
        protected override void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // The base load runs first, before this page reads the query string or touches its
                // controls.
                base.Page_Load(sender, e);

                NameValueCollection queryStringParams = Page.Request.QueryString;

                // This instance and centroCusto below only give the lambda expressions a target
                // for naming columns and filters.
                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();
                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // The register lookup only offers active registers.
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtRegistradora.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();
                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
                txtCentroCusto.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

                // Textboxes
                txtObservacao.MaxLength = 150;


                //Configurando a página
                if (queryStringParams.HasKey(QUERY_STRING_PAGE_ID))
                {
                    // A non-numeric page id makes Convert.ToInt32 throw, which goes to the catch
                    // below and closes the window.
                    PageId = Convert.ToInt32(queryStringParams[QUERY_STRING_PAGE_ID]);
                }

                if (queryStringParams.HasKey("ParentCallback"))
                {
                    ParentCallback = queryStringParams["ParentCallback"].Decrypt();
                }

                // Without a voucher key nothing can load, so the request is aborted and the window
                // is closed by the catch block.
                if (!queryStringParams.HasKey("Vale"))
                {
                    throw new Exception("O vale não foi carregado corretamente.");
                }

                ValePrimaryKey = queryStringParams["Vale"].Decrypt();

                //Recuperando o vale selecionado
                ValeCreditoVO valeCredito = new ValeCreditoVO();

                // Looks up the voucher by its decoded key, listing only Empresa.Id and IdControle,
                // which the balance query below needs.
                valeCredito = valeCredito.GetEntityByCriteria<ValeCreditoVO>(ExpressionList.New(
                    () => valeCredito.Empresa.Id,
                    () => valeCredito.IdControle),
                    DetachedCriteria.NewFromKeys<ValeCreditoVO>(valeCredito, ValePrimaryKey));

                EmpresaVO empresaVale = valeCredito.Empresa;
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                // The balance is computed from the voucher's company and control id, not read from
                // the voucher itself.
                decimal valorAPagar = CreditoBusiness.GetValeCreditoSaldo(valeCredito.Empresa, valeCredito.IdControle);

                // A fully paid voucher gives 0 here, so the window shows the message and closes.
                if (valorAPagar <= 0)
                {
                    throw new Exception("Este vale não possui mais saldo à ser pago.");
                }

                FinanceiroRegistradoraVO registradoraUsuario = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                // Users not allowed to use every register are limited to their default register,
                // or get a disabled lookup if they have none. This filter is added again on every
                // request.
                if (!PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario))
                {
                    if (registradoraUsuario != null)
                    {
                        txtRegistradora.AddPreFilter(() => registradora.Id, registradoraUsuario.Id, false);
                    }
                    else
                    {
                        txtRegistradora.Disabled = true;
                    }
                }

                //Carregando os dados no formulário
                if (!IsPostBack)
                {
                    // The callback is added before the destroy script, so the parent reloads
                    // before the window closes.
                    if (!StringUtils.IsEmpty(ParentCallback))
                    {
                        btnVoltar.Listeners.Click.Handler += "parentAutoLoadControl.callingWindow." + ParentCallback + "();";
                    }

                    btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                    // Shows the user's default register, which may be null.
                    txtRegistradora.SearchEntity<FinanceiroRegistradoraVO>(registradoraUsuario);
                    txtRegistradora.Focus();

                    lblSaldo.SetTextValue(valorAPagar);
                    // The amount starts at the full balance. The user may lower it, and the
                    // confirm step checks it against the balance again.
                    txtValor.SetTextValue(valorAPagar, false);

                    // The default cost center comes from the voucher company's preferences, not
                    // from the logged-in company.
                    FinanceiroCentroCustoVO centroCustoPadrao = PreferenciaEmpresaAtendimentoBusiness.GetCentroCustoVendaVale(empresaVale);
                    txtCentroCusto.SearchEntity<FinanceiroCentroCustoVO>(centroCustoPadrao);

                    // Definindo focos
                    txtObservacao.NextComponentFocus = btnConfirmar;
                }
            }
            catch (Exception ex)
            {
                // Any failure during loading shows the error and closes the window.
                ControlUtils.ShowApplicationError (ex.Message);
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
        }

        protected void btnConfirmar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
                ValeCreditoVO valeCredito = new ValeCreditoVO();

                // Reloads the voucher and its balance at click time, so the payment is checked
                // against the current balance rather than the one shown when the page loaded.
                valeCredito = valeCredito.GetEntityByCriteria<ValeCreditoVO>(
                    ExpressionList.New(
                        () => valeCredito.Empresa.Id,
                        () => valeCredito.IdControle,
                        () => valeCredito.PessoaDestino.Id),
                    DetachedCriteria.NewFromKeys<ValeCreditoVO>(valeCredito, ValePrimaryKey));

                decimal valor = txtValor.GetDecimalValue();
                decimal valorAPagar = CreditoBusiness.GetValeCreditoSaldo(valeCredito.Empresa, valeCredito.IdControle);

                // With a balance of 50.00, an amount of 60.00 is rejected and 50.00 is accepted;
                // the message shows the entered amount.
                if (valor > valorAPagar)
                {
                    throw new Exception(string.Format("Este vale não possui R${0:0.00} de saldo à ser pago.", valor));
                }

                EmpresaVO empresaVale = valeCredito.Empresa;
                string observacao = txtObservacao.Text;
                FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();

                // The lambdas name Id, Empresa.Id and IsPDV for the register chosen in the lookup;
                // the checks below use them.
                registradora = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>(
                    ExpressionList.New(
                        () => registradora.Id,
                        () => registradora.Empresa.Id,
                        () => registradora.IsPDV));

                // The company and PDV checks apply only when the lookup returned a register.
                if (registradora != null)
                {
                    if (registradora.Empresa.Id != empresaVale.Id)
                    {
                        throw new Exception("Esta registradora não pertence à empresa deste vale.");
                    }

                    if (registradora.IsPDV)
                    {
                        throw new Exception("Registradoras de PDV não podem ser utilizadas para pagamentos.");
                    }
                }

                // The payment must go into an open session of the register; null means the
                // register is closed.
                RegistradoraAberturaVO registradoraAbertura = RegistradoraBusiness.GetRegistradoraAbertura(registradora);

                if (registradoraAbertura == null)
                {
                    throw new Exception("Esta registradora não está aberta.");
                }

                // The amount check comes after the register checks. With 0, the register errors
                // take priority, and only after them is "Valor inválido." shown.
                if (valor <= 0)
                {
                    throw new Exception("Valor inválido.");
                }

                // Runs the payment inside a transaction. The required arguments go to the
                // constructor, and the observation and cost center, which may be empty, are set as
                // properties.
                typeof(Domain.Contracts.PelnoDexEntity).DoTransaction(em => CreditoBusiness.PagarValeEmDinheiroNaRegistradora(em, new PagarValeDinheiroRegistradoraArgs(empresaVale, usuario, valeCredito, registradoraAbertura, valor)
                {
                    Observacao = observacao,
                    CentroCusto = centroCusto,
                }));

                // The parent is told to reload only after the transaction has returned without
                // throwing.
                if (!StringUtils.IsEmpty(ParentCallback))
                {
                    ControlUtils.Call("parentAutoLoadControl.callingWindow." + ParentCallback + "();");
                }

                ControlUtils.ShowMessageBox("Pagamento de vale finalizado com sucesso.");
                ControlUtils.Call(ControlUtils.GetDestroyParentControl());
            }
            catch (Exception ex)
            {
                // Errors here only show a message and leave the window open so the user can
                // correct the input.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Hides the base Master with a cast to WMGenericBase; a master page of any other type
        /// throws InvalidCastException.
        /// </summary>
        public new Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}

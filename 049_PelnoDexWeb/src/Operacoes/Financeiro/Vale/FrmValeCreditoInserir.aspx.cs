/*
 * Records a manual credit voucher for a client and debits its value from an open cash register in
 * one transaction. Page_Load sets up the client, register and cost-center lookups and the value
 * fields on every request. On first load it also fills the origin combo and presets the register
 * and cost center from user and company preferences. The confirm handler checks the inputs, then
 * saves an operation, the voucher, a negative register movement and a linked credit movement
 * before committing. After the commit it prints the voucher and closes the window; any exception
 * thrown inside the transaction block rolls it back and is shown as a notification.
 */
using System;
using System.Collections.Generic;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Business.Operacoes.Financeiro.Registradora;
using PelnoDex.Web.Util;
using PelnoDex.Business.Operacoes.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Business.Operacoes.Generic;
using Veltatec.Data;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Business.Reports;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro; 
using PelnoDex.Business.Preferencias.Empresa.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;

namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
    public class FrmValeCreditoInserir : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected Viewport Viewport1;
        protected PPanel panelPrincipal;
        protected Toolbar WindowToolbar;
        protected PButton btnConfirmar;
        protected PButton btnCancelar;
        protected BorderLayout BorderLayout1;
        protected PPanel PanelTitulo;
        protected PTextBox txtVenda;
        protected PTextBox txtValorVale;
        protected PTextBox txtValorOrigem;
        protected PComboBox cmbOperacaoOrigem;
        protected CompositeField cpfCliente;
        protected PEntitySearchField txtCliente;
        protected PTextBox txtClienteDescricao;
        protected CompositeField cpfRegistradora;
        protected PEntitySearchField txtRegistradora;
        protected PTextBox txtRegistradoraDescricao;
        protected CompositeField cpfCentroCusto;
        protected PEntitySearchField txtCentroCusto;
        protected PTextBox txtCentroCustoDescricao;

        /// <summary>
        /// Read from the "TabId" query value on every request, postbacks included, so that
        /// ImprimirVale can use it to name the parent tab the report opens in.
        /// </summary>
        protected string TabPanelId { get; set; }

        /// <summary>
        /// The control setup runs on every request, not only the first, so the lookups, column
        /// bindings and confirm handler are in place when a direct event such as btnConfirmar's
        /// click posts back; only the block under !IsPostBack is limited to the first load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                System.Collections.Specialized.NameValueCollection queryString = Request.QueryString;
                TabPanelId = queryString["TabId"];

                ValeCreditoVW entity = new ValeCreditoVW();
                ClienteVO clienteVO = new ClienteVO();

                txtCliente.SetDataColumn(() => clienteVO);
                txtCliente.DefaultTextControl = txtClienteDescricao;
                txtCliente.ConsultaUrl = "~/Cadastros/Cliente/Consultas/FrmCad_ClienteConsulta.aspx";
                // The client search only offers rows whose Inativo flag is false.
                txtCliente.AddPreFilter(() => clienteVO.Inativo, false);
                txtCliente.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCliente.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroRegistradoraVO registradora = new FinanceiroRegistradoraVO();

                txtRegistradora.SetDataColumn(() => registradora);
                txtRegistradora.DefaultTextControl = txtRegistradoraDescricao;
                txtRegistradora.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroRegistradora.aspx";
                // The register search only offers rows whose Ativo flag is true; the cost-center
                // lookup below has no such pre-filter.
                txtRegistradora.AddPreFilter(() => registradora.Ativo, true);
                txtRegistradora.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtRegistradora.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                FinanceiroCentroCustoVO centroCusto = new FinanceiroCentroCustoVO();

                txtCentroCusto.SetDataColumn(() => centroCusto);
                txtCentroCusto.DefaultTextControl = txtCentroCustoDescricao;
                txtCentroCusto.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCusto.aspx";
                txtCentroCusto.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCentroCusto.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                // The fresh ValeCreditoVW instance is only the target of these column expressions;
                // none of its values are read in this file.
                txtVenda.SetDataColumn(() => entity.VendaGeradora);
                txtValorVale.SetDataColumn(() => entity.ValorVale);
                txtValorOrigem.SetDataColumn(() => entity.ValorOrigem);

                btnConfirmar.DirectClick += btnConfirmarIncluir_Click;
                // Once a cost center is chosen, focus moves to the confirm button.
                txtCentroCusto.SetNextFocusComponent(btnConfirmar);

                if (!IsPostBack)
                {
                    cmbOperacaoOrigem.FillFromEnum<TipoOperacaoFinanceiraEnum>();
                    // Preselects ValeManual, the same operation type the confirm handler passes to
                    // CreditoBusiness.
                    cmbOperacaoOrigem.SetValueAndFireSelect((int)TipoOperacaoFinanceiraEnum.ValeManual);

                    // Cancel closes the enclosing window on the client, with no server round trip.
                    btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

                    // Runs only on first load, so the register and cost-center presets are applied
                    // once and are not reset by later postbacks.
                    VerificaPermissaoFinanceira();

                }


            }
            catch
            {
                throw;
            }
        }

        private void btnConfirmarIncluir_Click(object sender, DirectEventArgs e)
        {
            // The entity manager is disposed when the using block ends, after either the commit or
            // the rollback in the catch.
            using (var manager = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    manager.BeginTransaction();

                    ClienteVO clienteVO = new ClienteVO();
                    // Loads the selected client with only Pessoa.Id, the field the voucher needs.
                    // The result is null when the field is empty or has no match.
                    ClienteVO cliente = txtCliente.GetEntity<ClienteVO>(ExpressionList.New(() => clienteVO.Pessoa.Id));

                    if (cliente == null)
                    {
                        txtCliente.Focus();
                        throw new Exception("Cliente Inválido.");
                    }

                    // The blocked check uses the same manager and transaction as the later saves.
                    if (ClienteOperacaoBusiness.IsBloqueado(manager, cliente))
                    {
                        throw new Exception("Cliente Bloqueado.");
                    }

                    VendaVO venda = null;
                    string cVenda = txtVenda.Text; 

                    // The sale is optional. With an empty field, venda stays null and the voucher
                    // is saved with no generating sale.
                    if (!StringUtils.IsEmpty(cVenda))
                    {
                        VendaVO venda1 = new VendaVO();
                        // The text is converted to a number and matched against the sale Id, so
                        // "123" finds sale 123. Only Id and Estado are loaded, because only the
                        // cancelled-state check needs more than the reference.
                        venda1 = manager.GetEntityByCriteria<VendaVO>(venda1, ExpressionList.New(() => venda1.Id, () => venda1.Estado), DetachedCriteria.New(() => venda1.Id == ConvertibleUtils.ToDouble(cVenda)));

                        if (venda1 == null)
                        {
                            txtVenda.Focus();
                            throw new Exception("Código de Venda inválido.");
                        }

                        if (venda1.Estado == VendaEstadoEnum.Cancelada)
                        {
                            txtVenda.Focus();
                            throw new Exception("Venda Cancelada.");
                        }

                        venda = venda1;

                    }


                    // Only the voucher value is checked. It must be above zero, so 0 or -5 is
                    // rejected, while the origin value is passed on as entered.
                    decimal valorOrigem = txtValorOrigem.GetDecimalValue();
                    decimal valorVale = txtValorVale.GetDecimalValue();

                    if (valorVale <= 0)
                    {
                        txtValorVale.Focus();
                        throw new Exception("Valor do Vale inválido.");
                    }

                    FinanceiroCentroCustoVO centroCusto = txtCentroCusto.GetEntity<FinanceiroCentroCustoVO>();

                    if (centroCusto == null)
                    {
                        txtCentroCusto.Focus();
                        throw new Exception("Centro de Custo inválido.");
                    }

                    FinanceiroRegistradoraVO registradoraVO = txtRegistradora.GetEntity<FinanceiroRegistradoraVO>();

                    if (registradoraVO == null)
                    {
                        txtRegistradora.Focus();
                        throw new Exception("Registradora inválida.");
                    }

                    PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraAberturaVO registradoraAberturaVO =
                            RegistradoraBusiness.GetRegistradoraAbertura(manager, registradoraVO);

                    // A register with no open session has no abertura to post the movement
                    // against, so the operation stops here.
                    if (registradoraAberturaVO == null)
                    {
                        throw new Exception("Não há registradora aberta para realizar essa operação.");
                    }

                    //cria a operacao

                    string observacao = "";

                    // The operation is saved first so that its Id exists for the control code and
                    // for the register document below.
                    PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO operacao =
                        OperacaoBusiness.GerarOperacao(
                             this.GetEmpresaLogada(),
                             this.GetUsuarioLogado(),
                             true);

                    operacao.Descricao =
                        string.Format("Lançamento Manual de Vale");

                    manager.Save(operacao);


                    //gera valeCredito

                    string controle = string.Format("{0}{1:00}{2:0000000000}",
                            ((int)TipoValeOrigemEnum.Manual).ToInteger(),
                            operacao.Empresa.Id,
                            operacao.Id);

                    ValeCreditoVO valeCredito = CreditoBusiness.GerarValeCredito(manager,
                            operacao.Empresa,
                            operacao.Usuario,
                            operacao,
                            null,
                            cliente.Pessoa,
                            valorVale,
                            controle,
                            TipoOperacaoFinanceiraEnum.ValeManual, valorOrigem, false, true, null, true);

                    // The sale is attached after the voucher is generated. The Save overload is
                    // given only VendaGeradora, the single field changed since creation.
                    valeCredito.VendaGeradora = venda;
                    manager.Save(valeCredito, () => valeCredito.VendaGeradora);

                    //débito de registradora

                    string descricao = string.Format("Lançamento Manual de Vale [{0}] no valor de R${1:0.00}",
                         valeCredito.IdControle, valeCredito.ValorVale);

                    // The register document is keyed by the operation Id, not by the voucher's
                    // control code.
                    string valeIdControle = FormaterUtils.FormatInteger(operacao.Id);

                    // The amount is negated, so a 50.00 voucher posts -50.00 to the open register
                    // session under the Vale billing type.
                    PelnoDex.Domain.Entities.Operacao.Financeiro.Registradora.RegistradoraMovimentacaoDocumentoVO
                            registradoraMovimentacaoDocumentoVO =
                                    RegistradoraBusiness.GerarRegistradoraMovimentacaoDocumento(registradoraAberturaVO,
                                            null, operacao, valeCredito.Usuario, -valeCredito.ValorVale,
                                            FaturamentoTipoEnum.Vale, valeIdControle, descricao, null, 1);

                    // The cost center is set on the generated document before it is first saved.
                    registradoraMovimentacaoDocumentoVO.CentroCusto = centroCusto;
                    manager.Save(registradoraMovimentacaoDocumentoVO);

                    //final do débito de registradora

                    // gera movimentacao e credito
                    PelnoDex.Domain.Entities.Operacao.Financeiro.Credito.CreditoMovimentacaoVO movimentacao = CreditoBusiness.InserirCredito(manager,
                        valeCredito.Empresa,
                        valeCredito.Usuario,
                        valeCredito.OperacaoOrigem,
                        valeCredito.PessoaDestino,
                        valeCredito.ValorVale,
                        centroCusto,
                        observacao, null, true, null, valeCredito);

                    // Linking the credit movement to the register document ties the client's
                    // credit to the cash debit that funded it.
                    movimentacao.RegistradoraMovimentacaoDocumento = registradoraMovimentacaoDocumentoVO;
                    manager.Save(movimentacao, () => movimentacao.RegistradoraMovimentacaoDocumento);
                    // The commit comes only after all four saves. An exception at any earlier step
                    // reaches the catch, and none of the records persist.
                    manager.CommitTransaction();

                    ControlUtils.ShowMessageBox("Vale lançado com sucesso.");
                    // Printing runs after the commit, so the voucher already exists when the
                    // report and the print log read it.
                    ImprimirVale(valeCredito);

                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                }
                catch (Exception ex)
                {
                    // The validation exceptions above, such as "Cliente Inválido.", reach the user
                    // this way, and the window stays open for a correction.
                    manager.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex);
                }
            }

        }

        /// <summary>
        /// Fetches the voucher report definition and passes the company Id and the voucher control
        /// code as string parameters. It records the print through GravarValeLog, then opens the
        /// report in a tab titled "Vale - " followed by the voucher Id.
        /// </summary>
        public void ImprimirVale(ValeCreditoVO valeCredito)
        {
            RelatorioVO relatorioVO = CreditoBusiness.GetRelatorioVale();

            Dictionary<string, ParameterItem> parameters = new Dictionary<string, ParameterItem>();

            parameters.Add("cEmpresa", new ParameterItem
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(valeCredito.Empresa.Id)
            });

            parameters.Add("IdControle", new ParameterItem
            {
                Type = typeof(string).ToString(),
                Value = FormaterUtils.FormatInteger(valeCredito.IdControle)
            });

            CreditoBusiness.GravarValeLog(this.GetEmpresaLogada(), this.GetUsuarioLogado(), valeCredito, TipoOperacaoFinanceiraEnum.ValeManual);

            // JavaScriptStringEncode with true wraps the tab id in quotes and escapes it, so a
            // TabId of tab1 yields the expression parent["tab1"].
            ReportUtils.PrintReportTab(Page, $"parent[{System.Web.HttpUtility.JavaScriptStringEncode(TabPanelId, true)}]", "Vale - " + FormaterUtils.FormatInteger(valeCredito.Id), relatorioVO, parameters);
        }


        /// <summary>
        /// A user who may use all registers can pick any register. Otherwise the user must have a
        /// default register: without one, a message is shown and the window is closed, and with
        /// one, the register field is filled and locked. The cost center is preset from the
        /// company's voucher-receipt preference when it has one. Errors are shown as a notification
        /// instead of being thrown out of Page_Load.
        /// </summary>
        public void VerificaPermissaoFinanceira()
        {
            try
            {
                EmpresaVO empresa = this.GetEmpresaLogada();
                UsuarioVO usuario = this.GetUsuarioLogado();
                bool isTodasRegistradoras = PreferenciaUsuarioFinanceiroBusiness.IsTodasRegistradoras(PageUtils.GetEmpresaLogada(Page), usuario);
                FinanceiroRegistradoraVO registradoraPadrao = PreferenciaUsuarioFinanceiroBusiness.GetRegistradoraPadrao(PageUtils.GetEmpresaLogada(Page), usuario);

                if (!isTodasRegistradoras && registradoraPadrao == null)
                {
                    ControlUtils.ShowMessageBox("O Usuário não possui registradora padrão cadastrada.");
                    ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                }

                if (!isTodasRegistradoras)
                {
                    // Disabling the field keeps a restricted user on the default register filled
                    // in below.
                    txtRegistradora.Disabled = true;
                }

                if (registradoraPadrao != null)
                {
                    txtRegistradora.SearchEntity(registradoraPadrao);
                }

                FinanceiroCentroCustoVO cc = PreferenciaEmpresaFinanceiroBusiness.GetCentroCustoRecebimentoVale(empresa);
                if(cc != null)
                {
                    txtCentroCusto.SearchEntity(cc);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }

        /// <summary>
        /// Hides the base Master with a typed cast, which throws InvalidCastException if the page's
        /// master is not a WMGenericBase.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
            }
        }
    }
}

namespace PelnoDex.PDV.Panels.Menus
{
    using System;
    using DocumentoTipoEnum = PelnoDex.Domain.Enums.Financeiro.DocumentoTipoEnum;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.NFe.Client;
    using Veltatec.NFe.Impressao;
    using Veltatec.NFe.Model.InfNFe.Identificacao;
    using Veltatec.Util;
    using Veltatec.Win.UI.Extensions;
    using Veltatec.Win.UI.Gui.CustomMessageBox;

    using PelnoDex.PDV.Business.Cadastros.Pessoa;
    using PelnoDex.PDV.Business.Cadastros.Sistema;
    using PelnoDex.PDV.Business.Operacoes.Epharma;
    using PelnoDex.PDV.Business.Operacoes.Financeiro;
    using PelnoDex.PDV.Business.Operacoes.Venda;
    using PelnoDex.PDV.Config;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
    using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
    using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
    using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
    using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
    using PelnoDex.PDV.Domain.Enums;
    using PelnoDex.PDV.Enums;
    using PelnoDex.PDV.Forms.Consultas.Venda;
    using PelnoDex.PDV.Forms.Seguranca;
    using PelnoDex.PDV.Gui.Panels;
    using PelnoDex.PDV.Helpers;
    using PelnoDex.PDV.Properties;

    using MessageBox = Veltatec.Win.UI.Gui.CustomMessageBox.PMessageBox;

    /// <summary>
    /// Painel de menu com as funcionalidades administrativas.
    /// </summary>
    public partial class PanelMenuAdm : PanelGenericoVenda
    {
#if false // another version of the sale cancellation: reads tbVendaId, a field this menu does not have; nothing calls it (PanelMenuAdm.CancelamentoVenda has the one in use)
        #region Business: Cancelar Venda
        /// <summary>
        /// Cancels the sale whose id is typed in tbVendaId, building the confirmation text shown to
        /// the operator before the cancellation proceeds. tbVendaId must hold a value, since its
        /// Value is dereferenced without a check.
        /// </summary>
        private async Task CancelarVenda()
        {
            var cancelarVendaArgs = new CancelarVendaArgs();

            // The result of this lookup is always replaced by the lookup by id below, so the sale
            // that gets cancelled is the one typed by the operator, not the last sale of this
            // serial number.
            var venda = await this.ExecWaitCursorAsync(() => VendaBusiness.GetUltimaVendaPorNumeroSerie(AppConfig.Ambiente.NumeroSerie));

            var vendaId = this.tbVendaId.Value;
            venda = await this.ExecWaitCursorAsync(() =>
                VendaBusiness.GetVendaPorId(vendaId.Value, null)
            );

            // Loads only the closing date, closed flag and register id and description of the
            // register opening the sale belongs to. The sale must carry a RegistradoraAbertura
            // with an id, or the lookup fails before any text is built.
            var registradoraAbertura = await this.ExecWaitCursorAsync(() =>
            {
                var aberturaVO = new FinanceiroRegistradoraAberturaVO();
                return FinanceiroRegistradoraMovimentoBusiness.GetAberturaPorId(venda.RegistradoraAbertura.Id.Value,
                    ExpressionList.New(
                        () => aberturaVO.DataHoraEncerramento,
                        () => aberturaVO.Encerrada,
                        () => aberturaVO.Registradora.Id,
                        () => aberturaVO.Registradora.Descricao)
                 );
            });

            var txtCancelamento = await this.ExecWaitCursorAsync(() =>
            {
                var cliente = venda.Cliente;
                // The sale may carry only the customer id without the name. In that case the name
                // is fetched so the message shows a readable customer. The lookup is limited to
                // the NomeRazao field.
                if (cliente?.Id.HasValue == true && string.IsNullOrEmpty(cliente.NomeRazao))
                {
                    var clienteId = cliente.Id.Value;
                    cliente = new ClienteVO();
                    cliente = ClienteBusiness.GetClienteVOById(clienteId, ExpressionList.New(() => cliente.NomeRazao));
                }

                var valorTotalVenda = VendaBusiness.GetPrecoTotalLiquidoItensComDescontoDinamico(venda);
                var txtCancelamento = $"Cancelamento de Venda ({venda.Id}){NewLine(2)}Data: {venda.DataHora.FormatDate()}{NewLine()}Valor Total: {valorTotalVenda.FormatCurrency()}";
                // The customer line is added only when the sale has a customer. The test is on
                // venda.Cliente, so a customer with no id still prints, using the object as
                // loaded.
                if (venda.Cliente != null)
                {
                    txtCancelamento += $"{NewLine()}Cliente: {cliente.Id} - {cliente.DefaultText}";
                }

                return txtCancelamento;
            });

            cancelarVendaArgs.Venda = venda;
            cancelarVendaArgs.Modelo = NFeHelper.GetModeloDocumento(venda);
            cancelarVendaArgs.Estado = venda.Estado;
            cancelarVendaArgs.Supervisor = AppConfig.Ambiente.Operador.DefaultText;
            cancelarVendaArgs.CancelarVendaMessage = txtCancelamento;

            await this.CancelarVenda(cancelarVendaArgs);
        }

        /// <summary>
        /// Runs the cancellation for the document model in the arguments. NFCe is cancelled locally
        /// and then followed up. NFe is first cancelled through the Sefaz request with
        /// operator-driven retries. Any other model throws before anything is cancelled. OnConfirm
        /// runs only when one of the two branches completes without returning early.
        /// </summary>
        private async Task CancelarVenda(CancelarVendaArgs cancelarVendaArgs)
        {
            var venda = cancelarVendaArgs.Venda;

            var isSubtotalizada = cancelarVendaArgs.IsSubtotalizada;
            var estado = cancelarVendaArgs.Estado;
            var modelo = cancelarVendaArgs.Modelo;
            var nfe = cancelarVendaArgs.NFe;
            var onConfirm = cancelarVendaArgs.OnConfirm;

            // Asks on the UI thread whether to retry the NF-e cancellation. Any answer other than
            // Yes makes the caller give up.
            bool TentarNovamente()
            {
                var dialogResult = this.FrmMain.InvokeIfRequired(form => MessageBox.Show(form, "Falha ao cancelar NF-e." + NewLine() + "Deseja tentar novamente?", "Antenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question));
                return dialogResult == DialogResult.Yes;
            }

            // Follow-up of a local cancellation, in this order: cancel the sale, undo e-Pharma
            // transactions, log, print, then sync with the back office. Only the cancel call
            // itself can abort the sequence. Every later step reports its failure as a warning and
            // carries on, because by then the sale is already cancelled.
            void ConcluirCancelamento()
            {
                var supervisor = cancelarVendaArgs.Supervisor;
                var motivo = cancelarVendaArgs.Motivo;
                VendaBusiness.CancelarVenda(venda, supervisor, motivo);

                // An e-Pharma failure is reported but does not undo the cancellation. The operator
                // is told to cancel the sale and the authorization by hand in the e-Pharma menu.
                if (AppConfig.Epharma.IsHabilita)
                {
                    try
                    {
                        // Clears the status line before the e-Pharma step writes its own progress
                        // messages through ShowMessage.
                        this.ShowMessage(string.Empty);
                        if (CancelarVendaEpharma(venda, this.ShowMessage, out var mensagemError) == false)
                        {
                            throw new InvalidOperationException(mensagemError);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ShowWarning(
                            MethodBase.GetCurrentMethod(),
                            "Venda cancelada, porém houve falha ao cancelar transações e-Pharma:" +
                            NewLine(2) +
                            ex.Message +
                            NewLine(2) +
                            "Favor cancelar Venda e Autorização no Menu e-Pharma.");
                    }
                }

                GravarLogOperadorTask($"Cancelou a venda {venda.Id}");

                try
                {
                    this.ShowMessage("Imprimindo o cupom de cancelamento");
                    // A subtotalized sale gets a dedicated cancellation receipt. Otherwise the
                    // normal sale receipt is reprinted for the now-cancelled sale.
                    if (isSubtotalizada)
                    {
                        PrintEngineHelper.ImprimirCupomVendaCancelamento(venda);
                    }
                    else
                    {
                        PrintEngineHelper.ImprimirCupomVenda(venda, null);
                    }
                }
                catch (Exception ex)
                {
                    this.ShowWarning(
                        MethodBase.GetCurrentMethod(),
                        "Venda cancelada, porém houve falha ao imprimir o cupom de cancelamento:" +
                        NewLine() +
                        ex.Message);
                }

                // Finished sales, and standard sales that came from a pre-sale, are cancelled in
                // the back office, and only when online. Offline, nothing is sent and no warning
                // is shown. Note the precedence here: && binds tighter than ||.
                if (estado == VendaEstadoEnum.Finalizada || venda.PreVendaId.HasValue && VendaBusiness.IsVendaPadrao(venda))
                {
                    if (AppConfig.Ambiente.IsOnline)
                    {
                        this.ShowMessage("Cancelando a venda no Sistema Gestor");
                        var (successo, excecao) = VendaHelper.CancelarVendaNoSistemaGestor(venda, nfe);
                        if (!successo)
                        {
                            this.ShowWarning(
                                MethodBase.GetCurrentMethod(),
                                "Venda cancelada, porém houve falha ao cancelá-la no Sistema Gestor:" +
                                NewLine() +
                                excecao.Message);
                        }
                    }
                }
                else if (modelo == ModeloDocumento.NFe && !string.IsNullOrEmpty(venda.Serie) && venda.NumeroNf.HasValue)
                {
                    if (AppConfig.Ambiente.IsOnline)
                    {
                        this.ShowMessage($"Abandonando a {modelo.Description()} no Sistema Gestor");
                        NFeHelper.AbandonarNFeNoSistemaGestor(venda);
                    }
                    else
                    {
                        this.ShowWarning(
                            MethodBase.GetCurrentMethod(),
                            $"Venda cancelada, porém será necessário abandonar manualmente a {modelo.Description()} série {venda.Serie} número {venda.NumeroNf} no Sistema Gestor.");
                    }
                }
            }

            var supervisorNFe = cancelarVendaArgs.Supervisor;
            var motivoNFe = cancelarVendaArgs.Motivo;

            // The model decides the flow. NFCe reaches the local follow-up directly. NFe must
            // first get the Sefaz cancellation, without the e-Pharma step.
            switch (modelo)
            {
                case ModeloDocumento.NFCe:
                    ConcluirCancelamento();

                    // Returns the menu to its default view and disables going back a step, so the
                    // finished cancellation cannot be re-entered from the wizard.
                    this.MostrarMenuAdmPadrao();
                    this.WizardPreviousDesabilitar();
                    this.MostrarMensagemProcessoFinalizado($"Cancelar Venda {venda.Id} no ECF");
                    break;

                case ModeloDocumento.NFe:
                    // Retries until the cancellation succeeds or the operator declines. Declining
                    // returns without logging, printing, syncing or running OnConfirm. The
                    // exception details are not shown to the operator.
                    while (true)
                    {
                        try
                        {
                            this.ShowMessage("Solicitando cancelamento da NF-e junto à Sefaz...");

                            VendaBusiness.CancelarVenda(venda, supervisorNFe, motivoNFe);
                            break;
                        }
                        catch (Exception)
                        {
                            if (TentarNovamente() == false)
                            {
                                return;
                            }
                        }
                    }

                    GravarLogOperadorTask($"Cancelou a venda {venda.Id}");

                    try
                    {
                        this.ShowMessage("Imprimindo o cupom de cancelamento");
                        if (isSubtotalizada)
                        {
                            PrintEngineHelper.ImprimirCupomVendaCancelamento(venda);
                        }
                        else
                        {
                            PrintEngineHelper.ImprimirCupomVenda(venda, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.ShowWarning(
                            MethodBase.GetCurrentMethod(),
                            "Venda cancelada, porém houve falha ao imprimir o cupom de cancelamento:" +
                            NewLine() +
                            ex.Message);
                    }

                    // Same back-office rules as in ConcluirCancelamento. Here modelo is always
                    // NFe, so the else branch only depends on the series and number being present.
                    if (estado == VendaEstadoEnum.Finalizada || venda.PreVendaId.HasValue && VendaBusiness.IsVendaPadrao(venda))
                    {
                        if (AppConfig.Ambiente.IsOnline)
                        {
                            this.ShowMessage("Cancelando a venda no Sistema Gestor");
                            var (successo, excecao) = VendaHelper.CancelarVendaNoSistemaGestor(venda, nfe);
                            if (!successo)
                            {
                                this.ShowWarning(
                                    MethodBase.GetCurrentMethod(),
                                    "Venda cancelada, porém houve falha ao cancelá-la no Sistema Gestor:" +
                                    NewLine() +
                                    excecao.Message);
                            }
                        }
                    }
                    else if (modelo == ModeloDocumento.NFe)
                    {
                        if (!string.IsNullOrEmpty(venda.Serie) && venda.NumeroNf.HasValue)
                        {
                            if (AppConfig.Ambiente.IsOnline)
                            {
                                this.ShowMessage($"Abandonando a {modelo.Description()} no Sistema Gestor");
                                NFeHelper.AbandonarNFeNoSistemaGestor(venda);
                            }
                            else
                            {
                                this.ShowWarning(
                                    MethodBase.GetCurrentMethod(),
                                    $"Venda cancelada, porém será necessário abandonar manualmente a {modelo.Description()} série {venda.Serie} número {venda.NumeroNf} no Sistema Gestor.");
                            }
                        }
                    }

                    break;

                default:
                    // Models other than NFCe and NFe are rejected, and nothing has been cancelled
                    // at this point.
                    throw new ArgumentOutOfRangeException(nameof(modelo), $"Modelo de NF-e não compatível/habilitado para cancelamento.{NewLine()}Modelo: {modelo}");
            }
            if (onConfirm != null)
            {
                onConfirm();
            }
        }
        #endregion
#endif

        /// <summary>
        /// Input for a cancellation. Estado, IsSubtotalizada and NFe steer printing and the
        /// back-office sync. Supervisor and Motivo are passed to the cancel call. OnConfirm, when
        /// set, runs only after a completed cancellation.
        /// </summary>
        private class CancelarVendaArgs
        {
            public DocumentoTipoEnum DocumentoTipo { get; set; }
            public ModeloDocumento Modelo { get; set; }
            public VendaVO Venda { get; set; }
            public bool IsSubtotalizada { get; set; }
            public VendaEstadoEnum Estado { get; set; }
            public NfeVO NFe { get; set; }
            public string Supervisor { get; set; }
            public string Motivo { get; set; }
            public string CancelarVendaMessage { get; set; }
            public Action OnConfirm { get; set; }
        }

        #region Business: Personalizado
        /// <summary>
        /// Overload taking nullable options. Both options must have values, otherwise .Value throws
        /// InvalidOperationException before anything is asked of the operator.
        /// </summary>
        private async Task EmitirNFe(
            NFeOpcaoEmissaoData? opcaoEmissaData,
            NFeOpcaoEmissaoSelecao? opcaoEmisaoSelecao,
            DateTime? dataInicial,
            DateTime? dataFinal)
        {
            Func<Task> emitir = async () => await this.EmitirNFe(opcaoEmissaData.Value, opcaoEmisaoSelecao.Value, dataInicial, dataFinal);
            await emitir();
        }

#if false // another version of EmitirNFe (same signature as PanelMenuAdm.Operacoes; built on FrmAutorizar, ViewerPDVPanel, SystemEpharmaBusiness, EpharmaApiClient and AppCache, which exist nowhere): the one in PanelMenuAdm.Operacoes, on NFeHelper.GerarAssinarValidarEnviarNFeList, is built
        /// <summary>
        /// Issues NF-e for the selected sales. The order is fixed: authenticate, load the sales,
        /// reject any future-dated authorized NF-e, confirm, authorize each sale with the e-Pharma
        /// callback, then offer DANFCe printing. Period selection needs both dates.
        /// </summary>
        private async Task EmitirNFe(
            NFeOpcaoEmissaoData opcaoEmissaData,
            NFeOpcaoEmissaoSelecao opcaoEmissaoSelecao,
            DateTime? dataInicial,
            DateTime? dataFinal)
        {
            bool AutenticarSuperUsuario(string extra)
            {
                return this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSuperUsuario(form, "Emissão de NF-e", extra));
            }

            bool AutenticarSupervisor()
            {
                if (!AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda)
                {
                    return true;
                }

                return this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "Emissão de NF-e", "Consulta de Vendas", SupervisorCredencialEnum.ReimpressoesVenda));
            }

            bool ConsultarVendasParaEmissaoNFe(out IList<double> ids)
            {
                // ids starts as an empty array, so a cancelled search hands back an empty list
                // rather than null.
                IList<double> idsOut = ids = new double[0];
                if (!this.FrmMain.InvokeIfRequired(form => FrmVenda.EfetuarConsultaParaEmissaoNFe(form, out idsOut)))
                {
                    return false;
                }

                ids = idsOut;
                return true;
            }

            bool ContinuarAposFalha(Exception ex)
            {
                // A cancellation stops the batch without asking. Any other failure lets the
                // operator choose whether to go on.
                if (ex is OperationCanceledException)
                {
                    return false;
                }

                return this.FrmMain.InvokeIfRequired(form => MessageBox.Confirm(form, ex.Message + NewLine(2) + "Deseja continuar?", "Falha", MessageBoxIcon.Exclamation));
            }

            void ExibirAviso(string pMessage)
            {
                // When a debugger is attached, a blocking warning is shown instead of a toast so
                // the message is not missed.
                if (Debugger.IsAttached)
                {
                    this.ShowWarning(pMessage);
                }
                else
                {
                    this.ShowToastWarning(pMessage);
                }
            }

            // Picking individual sales needs the super user on top of the supervisor check below.
            // Period selection asks for the super user only after the confirmation dialog.
            if (opcaoEmissaoSelecao == NFeOpcaoEmissaoSelecao.SelecaoPorVenda)
            {
                if (!AutenticarSuperUsuario($"{opcaoEmissaoSelecao.Description()}, permite selecionar vendas específicas"))
                {
                    return;
                }
            }

            if (AutenticarSupervisor() == false)
            {
                return;
            }

            var vendaCollection = await this.ExecWaitCursorAsync(() =>
            {
                switch (opcaoEmissaoSelecao)
                {
                    case NFeOpcaoEmissaoSelecao.SelecaoPorVenda:
                        return this.GetVendaCollectionForEmissaoNFe();

                    case NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo:
                        return VendaBusiness.GetCollectionParaEmissaoNFePeriodo(
                            AppConfig.Ambiente.NumeroSerie,
                            dataInicial.Value,
                            dataFinal.Value);

                    default:
                        throw new NotSupportedException($"{nameof(opcaoEmissaoSelecao)} não suportado: {opcaoEmissaoSelecao}");
                }
            });
            // A null collection means nothing was selected or the selection was abandoned, so the
            // flow ends silently. An empty collection still goes on to the confirmation, showing a
            // total of 0.
            if (vendaCollection == null)
            {
                return;
            }

            #region Valida se pode Prosseguir

            // Verifica se existe alguma NF-e autorizada com data superior à data de hoje
            var vendaAux = this.FrmMain.InvokeIfRequired(form =>
                vendaCollection.FirstOrDefault(
                    x => x.NFe != null && x.NFe.StatusSefaz != null && x.NFe.StatusSefaz.IsSefazAutorizado() && x.DataHora.Date > DateTime.Now.Date));

            // Any sale dated after today with an authorized NF-e blocks the whole batch. Only the
            // first such sale found is reported.
            if (vendaAux != null)
            {
                this.FrmMain.InvokeIfRequired(form =>
                    MessageBox.Show(form, $"ERRO: Não é possível prosseguir quando existir uma NF-e autorizada com data superior a data de hoje.{NewLine(2)}Venda: {vendaAux.Id}, NF: {vendaAux.NFe.ToNumeroSerieString()}, Data: {vendaAux.DataHora.FormatDate()}", "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Hand));
                return;
            }

            #endregion

            // Caches the DANFE answer so the question is asked once per run, not once per
            // document.
            bool? isImprimirDanfe = null;

            bool ConfirmarEmissaoNFe()
            {
                var msg = new StringBuilder();
                msg.AppendFormat("Confirma a emissão de NF-e(s) - {0}?{1}", opcaoEmissaoSelecao.Description(), NewLine(2));
                if (opcaoEmissaoSelecao == NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo)
                {
                    msg.AppendFormat("* {0} emite apenas NF-e(s) de venda(s) sem nenhum vínculo com quaisquer outro tipo documento fiscal.{1}", opcaoEmissaoSelecao.Description(), NewLine(2));
                    msg.AppendFormat("Data Inicial: {0}{1}", dataInicial.Value.FormatDate(), NewLine());
                    msg.AppendFormat("Data Final: {0}{1}", dataFinal.Value.FormatDate(), NewLine(2));
                }

                msg.AppendFormat("Data Emissão: {0}{1}", opcaoEmissaData.Description(), NewLine(2));
                msg.AppendFormat("Total de NF-e(s): {0}", vendaCollection.Count);

                var confirmado = this.FrmMain.InvokeIfRequired(form => MessageBox.Confirm(form, msg.ToString(), "Atenção", MessageBoxIcon.Question));
                // For period emission, a confirmation still needs the super user password. A
                // failed login counts as not confirmed.
                if (confirmado && opcaoEmissaoSelecao == NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo && !AutenticarSuperUsuario($"{opcaoEmissaoSelecao.Description()} requer senha do usuário VELTATEC"))
                {
                    return false;
                }

                return confirmado;
            }

            bool IsImprimirDanfe(string modeloDescricao)
            {
                if (isImprimirDanfe.HasValue)
                {
                    return isImprimirDanfe.Value;
                }

                isImprimirDanfe = this.FrmMain.InvokeIfRequired(form => MessageBox.Show(form, $"Deseja imprimir a DANFE da {modeloDescricao}?", "Atenção", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes);
                return isImprimirDanfe.Value;
            }

            if (false == ConfirmarEmissaoNFe())
            {
                return;
            }

            var dialog = new FrmAutorizar();
            // The callback runs for each issued document. Throwing from it reports a failure for
            // that document; the NF-e itself is already issued, as the messages state.
            await dialog.Start(
                vendaCollection,
                document =>
                {
                    var vendaEmitida = document as VendaVO;

                    var systemEpharmaBusiness = new SystemEpharmaBusiness();

                    // - e-Pharma confirmação de autorização
                    if (AppConfig.Epharma.IsHabilita == false)
                    {
                        return;
                    }

                    // e-Pharma confirmation applies only to sales that are not subtotalized, not
                    // cancelled and have an issued NF-e. Every other sale passes through
                    // untouched.
                    if (vendaEmitida.IsSubtotalizada)
                    {
                        return;
                    }

                    if (vendaEmitida.IsCancelada)
                    {
                        return;
                    }

                    if (vendaEmitida.IsEmitidaNfe == false)
                    {
                        return;
                    }

                    // As informações da loja são obtidas pela venda e não pelo sistema,
                    // porque em emissões massivas outras vendas podem estar no cache.

                    // [Request 1] - Montando request para confirmar a autorização no e-Pharma
                    var lojaSistemaEpharma = systemEpharmaBusiness.GetSistemaEpharmaAtivoBySistemaLojaId(vendaEmitida.SistemaLojaId.Value);

                    var epharmaAutenticaRequest = lojaSistemaEpharma.GetAutenticacaoParaEpharmaRequest();

                    // The Sefaz receipt time is sent to e-Pharma as the authorization time.
                    var epharmaDateTimeAutorizacao = vendaEmitida.NFe.StatusSefaz.DataHoraRecibo;

                    EpharmaPedidoConfirmarAutorizacaoModel pharmaPedidoConfirmarAutorizacaoModel = null;
                    var epharmaClient = new EpharmaApiClient();
                    // - reenviar a venda ao Epharma.
                    if (vendaEmitida.IsReenviarEpharma)
                    {
                        // [Request 2] - Recuperando o ID da venda original e caso não exista já envía como nulo para gerar uma nova venda no Epharma.
                        // - recuperando o número único gerado pelo e-Pharma na emissão da venda.
                        var epharmaPedidoId = (string)null;

                        var epharmaProcessaPedidoRequest = new EpharmaProcessaPedidoRequest()
                        {
                            HabilitadaTransacaoComum = true,
                            HabilitadaVendaPBM = true,
                        };

                        var epharmaTransacaoPedidoVendaVO = systemEpharmaBusiness.GetTransacaoPedidoAtivaByVendaId(vendaEmitida.Id.Value);
                        if (epharmaTransacaoPedidoVendaVO != null)
                        {
                            epharmaPedidoId = epharmaTransacaoPedidoVendaVO.EpharmaVendaId;
                        }

                        // With no active order transaction, the order id goes as null, so e-Pharma
                        // creates a new sale. The authorization id then stays empty.
                        var epharmaProcessaPedidoVendaResult = epharmaClient.ProcessarPedidoIntermediador(vendaEmitida, epharmaProcessaPedidoRequest, epharmaPedidoId);
                        if (epharmaProcessaPedidoVendaResult.Status == ResultStatus.Erro)
                        {
                            var message = $"e-Pharma: falha ao solicitar o reenvio da venda ao e-Pharma para emitir o cupom. NF-e já foi emitida.{NewLine(2)}{epharmaProcessaPedidoVendaResult.MessageDialog}";
                            throw new InvalidOperationException(message);
                        }

                        // [Request 3] - Montando request para confirmar a autorização no e-Pharma
                        // - recuperando o número único gerado pelo e-Pharma na autorização da venda.
                        var epharmaAutorizacaoId = string.Empty;

                        var epharmaTransacaoAutorizacaoVendaVO = epharmaTransacaoPedidoVendaVO != null
                            ? systemEpharmaBusiness.GetTransacaoAutorizacaoAtivaByTransacaoVendaIdAndNroTerminal(epharmaTransacaoPedidoVendaVO.Id.Value)
                            : null;
                        if (epharmaTransacaoAutorizacaoVendaVO != null)
                        {
                            epharmaAutorizacaoId = epharmaTransacaoAutorizacaoVendaVO.EpharmaAutorizacaoId;
                        }

                        pharmaPedidoConfirmarAutorizacaoModel = vendaEmitida.GetPedidoConfirmarAutorizacaoRequest(
                            lojaSistemaEpharma,
                            epharmaDateTimeAutorizacao,
                            epharmaProcessaPedidoVendaResult.EpharmaPedidoId,
                            epharmaAutorizacaoId);

                        var epharmaPedidoConfirmarAutorizacaoResult = epharmaClient.ConfirmarAutorizacao(vendaEmitida, pharmaPedidoConfirmarAutorizacaoModel);
                        if (epharmaPedidoConfirmarAutorizacaoResult.Status == ResultStatus.Erro)
                        {
                            // A denied NF-e is queued in AppCache so its e-Pharma authorization
                            // can be reversed later. The error is still thrown for this document.
                            if (vendaEmitida.NFe.StatusSefaz.CodigoStatus == NFeStatusCodigo.USO_DENEGADO)
                            {
                                // -- colocando na lista para estornar a venda essa transação porque está denegada
                                if (pharmaPedidoConfirmarAutorizacaoModel == null)
                                {
                                    throw new InvalidOperationException("Falha ao capturar a model de autorização para estornar a venda no Epharma.");
                                }

                                AppCache.EpharmaIntegracaoVendaList.Add(new EpharmaIntegracaoItemVO()
                                {
                                    Venda = vendaEmitida,
                                    PedidoConfirmarAutorizacaoListModel = new List<EpharmaPedidoConfirmarAutorizacaoModel>() { pharmaPedidoConfirmarAutorizacaoModel },
                                });
                            }

                            var mensagem = $"e-Pharma: transação recusada pela Sefaz";
                            mensagem += ", tente novamente.";
                            mensagem += $"{NewLine(2)}Cód.{NewLine()}{epharmaPedidoConfirmarAutorizacaoResult.MensagemId} - {epharmaPedidoConfirmarAutorizacaoResult.MensagemDescricao}.{NewLine(2)}Motivos.{NewLine()}";
                            // e-Pharma separates the reasons with '|'. Each one is listed on its
                            // own line.
                            foreach (var message in epharmaPedidoConfirmarAutorizacaoResult.MessageDialog.Split('|'))
                            {
                                mensagem += $"Motivo: {message}{NewLine()}";
                            }

                            throw new InvalidOperationException(mensagem);
                        }
                    }
                    else
                    {
                        // Without a resend, an active authorization for this sale must already
                        // exist. Its order and authorization ids are reused as they are.
                        var epharmaAutorizacaoVendaVO = systemEpharmaBusiness.GetTransacaoAutorizacaoAtivaByVendaIdAndNroTerminal(vendaEmitida.Id.Value);
                        pharmaPedidoConfirmarAutorizacaoModel = vendaEmitida.GetPedidoConfirmarAutorizacaoRequest(
                            lojaSistemaEpharma,
                            epharmaDateTimeAutorizacao,
                            epharmaAutorizacaoVendaVO.TransacaoPedidoVenda.EpharmaVendaId,
                            epharmaAutorizacaoVendaVO.EpharmaAutorizacaoId);

                        var epharmaPedidoConfirmarAutorizacaoResult = epharmaClient.ConfirmarAutorizacao(vendaEmitida, pharmaPedidoConfirmarAutorizacaoModel);
                        if (epharmaPedidoConfirmarAutorizacaoResult.Status == ResultStatus.Erro)
                        {
                            if (vendaEmitida.NFe.StatusSefaz.CodigoStatus == NFeStatusCodigo.USO_DENEGADO)
                            {
                                // -- colocando na lista para estornar a venda essa transação porque está denegada
                                AppCache.EpharmaIntegracaoVendaList.Add(new EpharmaIntegracaoItemVO()
                                {
                                    Venda = vendaEmitida,
                                    PedidoConfirmarAutorizacaoListModel = new List<EpharmaPedidoConfirmarAutorizacaoModel>() { pharmaPedidoConfirmarAutorizacaoModel },
                                });
                            }

                            var mensagem = "e-Pharma: transação recusada pela Sefaz, tente novamente.";
                            mensagem += $"{NewLine(2)}Cód.{NewLine()}{epharmaPedidoConfirmarAutorizacaoResult.MensagemId} - {epharmaPedidoConfirmarAutorizacaoResult.MensagemDescricao}.{NewLine(2)}Motivos.{NewLine()}";
                            foreach (var message in epharmaPedidoConfirmarAutorizacaoResult.MessageDialog.Split('|'))
                            {
                                mensagem += $"Motivo: {message}{NewLine()}";
                            }

                            throw new InvalidOperationException(mensagem);
                        }
                    }
                });

            // Only NFCe documents that went through authorization are offered for DANFCe printing.
            // Any open modal is closed during printing and restored afterwards.
            var danfceVendaCollection = dialog.InternalResult.Keys
                .OfType<VendaVO>()
                .Where(x => x.Modelo == ModeloDocumento.NFCe)
                .ToList();
            if (danfceVendaCollection.Count > 0)
            {
                var hasModal = FrmMain.HasModal;

                if (hasModal)
                {
                    FrmMain.FecharModal();
                }

                // Printing selection needs the back office, so offline it is skipped with a
                // warning.
                if (AppConfig.Ambiente.IsOnline == false)
                {
                    this.ShowWarning(MethodBase.GetCurrentMethod(), "Sistema está em modo offline, seleção das vendas para impressão de DANFCe não está disponível.");
                }
                else
                {
                    var viewer = new ViewerPDVPanel(FrmMain);
                    viewer.PrintViaBloco = true;
                    viewer.TopMost = true;
                    var reportOutputReturn = viewer.ProccessAsync(danfceVendaCollection.Select(x => x.Id.GetValueOrDefault()).ToList());
                    Debug.WriteLine($"Nro de paginas: {reportOutputReturn.ReportCollection.Count}");
                }

                if (hasModal)
                {
                    FrmMain.VoltarModal();
                }
            }
        }
#endif
        #endregion

#if false // another version: resend by period/id and the "Minha Vovó" e-Pharma queries read form fields (tbDataInicial, tbVendaId, TextMinhaVovo*) this menu does not have; nothing calls them
        #region Business: Reenviar Venda Sistema Gestor
        /// <summary>
        /// Resends sales in the date range to the back office after super user and supervisor
        /// checks. It clears the sale id so the range takes effect. Empty dates, or dates at
        /// DateTime.MinValue, become now, so an untouched form resends today's sales.
        /// </summary>
        private void ReenviarVendasOfflineParaSistemaGestor()
        {
            bool AutenticarSuperUsuario(string extra)
            {
                return this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSuperUsuario(form, "Reenvio de Venda", extra));
            }

            bool AutenticarSupervisor()
            {
                if (!AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda)
                {
                    return true;
                }

                return this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "Reenvio de Venda", "Consulta de Vendas", SupervisorCredencialEnum.ReimpressoesVenda));
            }

            if (!AutenticarSuperUsuario("Sincronizar Vendas Offline"))
            {
                return;
            }

            if (AutenticarSupervisor() == false)
            {
                return;
            }

            this.tbVendaId.Clear();

            if (this.tbDataFinal.Value == null)
            {
                this.tbDataFinal.Value = DateTime.Now;
            }
            else if (this.tbDataFinal.Value.Value.Date.Equals(DateTime.MinValue.Date))
            {
                this.tbDataFinal.Value = DateTime.Now;
            }

            if (this.tbDataInicial.Value == null)
            {
                this.tbDataInicial.Value = DateTime.Now;
            }
            else if (this.tbDataInicial.Value.Value.Date.Equals(DateTime.MinValue.Date))
            {
                this.tbDataInicial.Value = DateTime.Now;
            }

            var dataInicial = this.tbDataInicial.Value;
            var dataFinal = this.tbDataFinal.Value;

            var result = this.ExecWaitCursor(
                () => this.ReenviarVendaSistemaGestor(
                    dataInicial.Value,
                    dataFinal.Value),
                Cursors.WaitCursor);
            if (result == ReenvioVendaPorPeriodoResult.ProcessadasSucesso)
            {
                this.ShowMessage($"Vendas processadas com sucesso.");
                this.MostrarMenuAdmPadrao();
            }
            else if (result == ReenvioVendaPorPeriodoResult.ProcessadasVariosErros)
            {
                // With partial failures, the menu stays open and the collected errors are shown.
                // Results other than the two checked here produce no message.
                this.ShowWarning(
                    MethodBase.GetCurrentMethod(),
                    $"Fo processado as vendas, porém, houve alguns problemas na comunicação com o Sistema Gestor." + NewLine(2) +
                    $"Erros: " + this.StringBuilderGravarLogErro);
            }
        }

        /// <summary>
        /// Resends one sale, given by id, after authentication. It clears the date range so only
        /// the id applies. A missing id or an id of 0 is refused with a message.
        /// </summary>
        private void ReenviarVendaSistemaGestorPorId()
        {
            if (!this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSuperUsuario(form, "Reenvio de Venda", "Consulta e Reenvio por Venda")))
            {
                return;
            }

            if (AppConfig.Venda.IsRequerSenhaSupervisorReimpressoesVenda)
            {
                if (this.FrmMain.InvokeIfRequired(form => FrmAutenticaPessoa.AutenticarSupervisor(form, "Reenvio de Venda", "Consulta de Vendas", SupervisorCredencialEnum.ReimpressoesVenda)) == false)
                {
                    return;
                }
            }

            this.tbDataInicial.Clear();
            this.tbDataFinal.Clear();

            if (this.tbVendaId.Value == null || this.tbVendaId.Value == 0)
            {
                this.ShowInformation(MethodBase.GetCurrentMethod(), "Informe a venda que deseja reenviar ao Sistema Gestor");
                return;
            }

            var vendaId = this.tbVendaId.Value;
            this.ExecWaitCursor(() => this.ReenviarVendaSistemaGestor(vendaId.Value), Cursors.WaitCursor);
            // Success is reported unconditionally. Any failure from the resend surfaces only as an
            // exception.
            this.ShowMessage($"Venda {this.tbVendaId.Value.Value} foi reenviada com sucesso.");
            this.MostrarMenuAdmPadrao();
        }
        #endregion

        #region Business: Epharma
        /// <summary>
        /// Realiza uma consulta de saldo do cartão da minha vóvo.
        /// </summary>
        private void EpharmaMinhaVovoConsultarSaldo()
        {
            // The card must pass IsMinhaVovoCodeBar. Per the message, that means the barcode
            // number with the [2700] prefix. Otherwise focus returns to the field.
            if (this.TextMinhaVovoCartaoRef.Text.IsMinhaVovoCodeBar() == false)
            {
                this.ShowWarning(MethodBase.GetCurrentMethod(), "Número necessário para consultar no Minha Vóvo (Epharma) é o número do cartão de barras com o prefixo [2700].");
                this.TextMinhaVovoCartaoRef.Focus();
                return;
            }

            string numeroCartaoRef = this.TextMinhaVovoCartaoRef.Text;
            string codigoConvenio = this.TextMinhaVovoCodigoConvenio.Text;

            this.ExecWaitCursor(() => this.EpharmaConsultarSaldo(numeroCartaoRef.Trim(), codigoConvenio));
        }

        /// <summary>
        /// Realiza a consulta da autorização do cartão
        /// </summary>
        private void EpharmaMinhaVovoConsultarAutorizacao()
        {
            if (this.TextMinhaVovoCartaoRef.Text.IsMinhaVovoCodeBar() == false)
            {
                this.ShowWarning(MethodBase.GetCurrentMethod(), "Número necessário para consultar no Minha Vóvo (Epharma) é o número do cartão de barras com o prefixo [2700].");
                this.TextMinhaVovoCartaoRef.Focus();
                return;
            }

            // Blank or whitespace-only fields are sent as empty strings. Filled fields keep their
            // untrimmed text, except the card number, which is trimmed on the call.
            string numeroCartaoRef = string.Empty;
            if (string.IsNullOrEmpty(this.TextMinhaVovoCartaoRef.Text.Trim()) == false)
            {
                numeroCartaoRef = this.TextMinhaVovoCartaoRef.Text;
            }

            string codigoConvenio = string.Empty;
            if (string.IsNullOrEmpty(this.TextMinhaVovoCodigoConvenio.Text.Trim()) == false)
            {
                codigoConvenio = this.TextMinhaVovoCodigoConvenio.Text;
            }

            string nsuHostRef = string.Empty;
            if (string.IsNullOrEmpty(this.TextEpharmaNsuAutorizacao.Text.Trim()) == false)
            {
                nsuHostRef = this.TextEpharmaNsuAutorizacao.Text;
            }

            this.ExecWaitCursor(() => this.EpharmaConsultarAutorizacao(numeroCartaoRef.Trim(), codigoConvenio, nsuHostRef));
        }
        #endregion
#endif
    }
}

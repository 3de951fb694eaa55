/*
 * Administrative menu actions of the point-of-sale panel: emitting NF-e/NFC-e for completed sales,
 * resending sales to the Sistema Gestor, opening the data sync screen, cash withdrawal (sangria)
 * and cash supply (suprimento), register opening and closing checks, and the TEF admin call used
 * for mobile recharge. Most click handlers collect input through dialogs and supervisor
 * authentication, run a worker method through RunTask, and turn its result into a toast or message
 * box. The sending and emitting workers set SendData.PordeEnviar to false on entry and back to
 * true in a finally block, so the flag is restored on every exit, including thrown exceptions. The
 * register integrity checks return a (pessoa, mensagem) pair of the same shape that
 * PodeEfetuarAberturaOuEncerramento takes, where a null or empty message means no extra
 * authentication is needed.
 */
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using log4net;
using OpenAC.Net.TEF;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.BusinessResult;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Constants;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Enums;
using PelnoDex.PDV.Extensions;
using Veltatec.Win.UI.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.TEF;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Utils;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Panels.Menus
{
    public partial class PanelMenuAdm : PanelGenericoVenda
    {
        #region ENVIAR NFC-e / NF-e - SEFAZ

        /// <summary>
        /// Esse método recria as NFC-e / NF-e das Vendas que não contém NFC-e que foram finalizadas Vendidas
        /// </summary>
        private async Task EmitirNFe(NFeOpcaoEmissaoData opcaoEmissaData, NFeOpcaoEmissaoSelecao opcaoEmissaoSelecao, DateTime? dataInicial, DateTime? dataFinal)
        {
            try
            {
                // The flag stays false for the whole emission, including the dialogs below, and
                // the finally block restores it even on the early returns.
                SendData.PordeEnviar = false;

                Domain.Entities.Operacao.Venda.VendaListVO vendaCollection = null;

                // Period mode reads the sales straight from the date range. dataInicial and
                // dataFinal are only dereferenced on this path, so in selection mode they may be
                // null.
                if (opcaoEmissaoSelecao == NFeOpcaoEmissaoSelecao.SelecaoPorPeriodo)
                {
                    vendaCollection = Business.Operacoes.Venda.VendaBusiness.GetVendasConcluidasSemNFePorPeriodo(dataInicial.Value, dataFinal.Value);
                }
                else
                {
                    // Selection mode takes the sales picked in the sales look-up for NF-e emission.
                    // If none is picked, the method returns quietly without showing a message.
                    IList<double> vendaIdList = null;
                    if (!FrmMain.InvokeIfRequired(form => Forms.Consultas.Venda.FrmVenda.EfetuarConsultaParaEmissaoNFe(form, out vendaIdList)) || vendaIdList.Count == 0)
                    { 
                        return; 
                    }

                    // The limit of 50 is checked before any sale is loaded. For example, picking
                    // 51 sales throws here and nothing is emitted.
                    if (vendaIdList.Count > 50)
                    { 
                        throw new InvalidOperationException("Favor selecionar no máximo 50 vendas."); 
                    }

                    vendaCollection = Business.Operacoes.Venda.VendaBusiness.GetVendasPorIds(vendaIdList);
                }

                // This check applies to both selection paths. For the period path, the message
                // uses the enum description of the chosen option, so an empty range reports that
                // option as having no valid sales.
                if (vendaCollection.Count == 0)
                {
                    throw new InvalidOperationException($"{EnumUtils.Description(opcaoEmissaoSelecao)} não contém vendas válidas.");
                }

                // The confirmation comes only after the collection is known to be non-empty, so
                // the user is never asked to continue an empty batch.
                if (!ConfirmMessageBoxYesNo("Deseja continuar ?"))
                { 
                    return; 
                }

                // This is shared across all sales of the batch through the OnAntesImprimirNFe
                // closure. It stays null until the user answers once, then holds that answer for
                // the rest of the batch.
                bool? isImprimirDanfe = null;

                // The error handler for one failed sale logs the exception and asks whether to
                // continue. Yes returns true and No returns false. On Cancel, a second
                // confirmation throws OperationCanceledException, which leaves the batch and still
                // runs the finally block. Declining that second question loops back to the
                // three-way prompt.
                Func<Exception, bool> eHandler = ex =>
                {
                    LogException(typeof(PanelMenuAdm), MethodBase.GetCurrentMethod(), ex, out string message);

                    while (true)
                    {
                        var result = ConfirmMessageBoxYesNoCancel("Ocorreu uma falha ao enviar essa venda \n\n Deseja continuar?");

                        if (result == DialogResult.No)
                        { 
                            return false; 
                        }
                        else if (result == DialogResult.Yes)
                        { 
                            return true; 
                        }
                        else if (result == DialogResult.Cancel)
                        {
                            if (ConfirmMessageBoxYesNo("Você tem certeza que deseja interromper essa operação?"))
                            { 
                                throw new OperationCanceledException("Operação cancelada por o usuário."); 
                            }
                        }
                    }
                };

                // These callbacks connect the helper's progress steps to the panel: contingency
                // and print failures become warning toasts, intermediate steps become status
                // messages, and receiving the protocol becomes a success toast.
                BusinessArgs.GerarAssinarValidarEnviarNFeActtions actions = new BusinessArgs.GerarAssinarValidarEnviarNFeActtions
                {
                    OnGeraNFeEmContingencia = NfeContingenciaMessage => ShowToastWarning(NfeContingenciaMessage),
                    OnAntesImprimirNFe = prt =>
                    {
                        // A single-sale batch always prints without asking. For larger batches,
                        // the question is asked at most once and the cached answer is reused.
                        if (vendaCollection.Count == 1)
                        { 
                            return true; 
                        }

                        if (isImprimirDanfe.HasValue)
                        { 
                            return isImprimirDanfe.Value; 
                        }

                        if (!(ConfirmMessageBoxYesNo("Deseja Imprimir a(s) Nota(s)?\nSe escolher <sim> será aplicado para todas as vendas que serão autorizadas.")))
                        {
                            isImprimirDanfe = false;
                        }
                        else
                        {
                            isImprimirDanfe = true;
                        }

                        return isImprimirDanfe.Value;
                    },
                    OnImprimeNFe = message => ShowMessage(message),
                    OnFalhaImpressaoNFe = message => ShowToastWarning(message),

                    OnIniciaNFeNoGestor = message => ShowMessage(message),
                    OnGravaNFe = message => ShowMessage(message),
                    OnGeraAssinaValidaXml = message => ShowMessage(message),
                    OnEnviaNFe = message => ShowMessage(message),
                    OnRecebeProtocolo = message => ShowToastSucess(message)
                };

                // ConfigureAwait(false) lets the continuation, including the finally block that
                // restores the flag, run on a thread-pool thread instead of the UI thread.
                await NFeHelper.GerarAssinarValidarEnviarNFeList(
                    FrmMain, vendaCollection, opcaoEmissaData,
                    opcaoEmissaoSelecao, actions, eHandler)
                    .ConfigureAwait(false);
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        #endregion

        #region Enviar venda para o Sistema Gestor

        /// <summary>
        /// Esse método reenvia venda(s) para o WS do Sistema Gestor
        /// </summary>
        private void ReenviarVendaSistemaGestorClick()
        {
            // If SendData reports it is busy, the warning is shown through the toast callback and
            // the resend is not started.
            if (SendData.ChecarSeEstaOcupado(ShowToastWarning))
            {
                return;
            }

            if (!Forms.Venda.FrmVendaOpcaoReenvio.SelecionaOpcoesReenvioVenda(out VendaOpcaoReenvioSelecao? opcaoReenvioVendaSelecao,
               out DateTime? dataInicial, out DateTime? dataFinal))
            {
                return;
            }

            // Manual mode resends one sale chosen in the sales look-up. The other option resends
            // every sale returned for the chosen date range.
            if (opcaoReenvioVendaSelecao == VendaOpcaoReenvioSelecao.SelecaoManual)
            {
                if (!ConfirmProcessMessageBoxYesNo("Reenviar Venda", "Deseja reenviar uma venda para o Sistema Gestor ?"))
                {
                    return;
                }

                if (!Forms.Consultas.Venda.FrmVenda.EfetuarConsultaParaReenvioSistemsaGestor(out double? vendaId))
                { 
                    return; 
                }

                // The success message is shown right after RunTask returns, so it relies on a
                // failed resend not returning normally from RunTask.
                RunTask(string.Format("Reenviando venda ({0}) para o Sistema Gestor", vendaId), () => ReenviarVendaSistemaGestor(vendaId.Value), 0.5);
                ConcluirOperacaoDeMenu("Venda reenviada para o Sistema Gestor com sucesso.");
            }
            else
            {
                StringBuilder sbMsg = new StringBuilder();
                sbMsg.AppendFormat("Reenvio de Vendas para o Sistema Gestor {0}", NewLine(2));
                sbMsg.AppendFormat("Período de {0} à {1}", FormaterUtils.FormatDate(dataInicial.Value), FormaterUtils.FormatDate(dataFinal.Value));

                if (!ConfirmProcessMessageBoxYesNo($"{sbMsg}{NewLine(2)}Deseja continuar ?"))
                {
                    return;
                }

                // The period worker catches its own exceptions into the result, so failures are
                // read from the returned counters and the Exception property, not from a throw.
                var reenvioVendaPorPeriodoResult = RunTask("Reenviando Vendas para o Sistema Gestor", () => ReenviarVendaSistemaGestor(dataInicial.Value, dataFinal.Value), 0.5);

                #region Valida o retorno

                // With zero sales, a stored exception (for example, from loading the sales) is
                // rethrown. With zero sales and no exception, nothing is shown and the menu
                // operation is not concluded.
                if (reenvioVendaPorPeriodoResult.TotalVendas == 0)
                {
                    if (reenvioVendaPorPeriodoResult.Exception.IsNotNull())
                    { 
                        throw reenvioVendaPorPeriodoResult.Exception; 
                    }
                }
                else
                {
                    // Worked examples: TotalVendas 10, TotalEnviadas 10 gives an information box.
                    // TotalVendas 10, TotalEnviadas 7, TotalFalhas 3 with no exception is partial
                    // and gives a warning. The same counts with a non-cancellation exception give
                    // an error box that includes the exception message.
                    bool isTodasAsVendasForamEnviadas = reenvioVendaPorPeriodoResult.TotalEnviadas == reenvioVendaPorPeriodoResult.TotalVendas;
                    bool isParcialmenteEnviado = reenvioVendaPorPeriodoResult.TotalEnviadas > 0 && reenvioVendaPorPeriodoResult.TotalFalhas > 0 && reenvioVendaPorPeriodoResult.Exception == null;
                    // A cancellation is excluded here, so a batch interrupted by
                    // OperationCanceledException is never reported as "com falha", even after some
                    // sales were sent.
                    bool isParcialmenteEnviadoComFalha = reenvioVendaPorPeriodoResult.TotalEnviadas > 0 && reenvioVendaPorPeriodoResult.TotalFalhas > 0 &&
                        reenvioVendaPorPeriodoResult.Exception != null && !(reenvioVendaPorPeriodoResult.Exception is OperationCanceledException);

                    StringBuilder sbRetornoMensagem = new StringBuilder();

                    // The branch order matters: the failure-with-exception case is tested before
                    // the plain partial case, and both come before full success.
                    if (isParcialmenteEnviadoComFalha)
                    {
                        sbRetornoMensagem.AppendFormat("Vendas parcialmente reenviadas para o Sistema Gestor com falha.{0}{1}{2}", NewLine(2), reenvioVendaPorPeriodoResult.Exception.Message, NewLine(2));
                    }
                    else if (isParcialmenteEnviado)
                    {
                        sbRetornoMensagem.AppendFormat("Vendas parcialmente reenviadas para o Sistema Gestor.{0}", NewLine(2));
                    }
                    else if (isTodasAsVendasForamEnviadas)
                    {
                        sbRetornoMensagem.AppendFormat("Vendas reenviadas para o Sistema Gestor com sucesso.{0}", NewLine(2));
                    }
                    else
                    {
                        sbRetornoMensagem.AppendFormat("Vendas não reenviadas para o Sistema Gestor.{0}", NewLine(2));
                    }

                    // TotalEnviadas plus TotalFalhas can be less than TotalVendas when the loop
                    // stopped early on a cancellation. The three counters are printed as they are.
                    sbRetornoMensagem.AppendFormat("Total de Vendas Período: {0}{1}", reenvioVendaPorPeriodoResult.TotalVendas, NewLine(1));
                    sbRetornoMensagem.AppendFormat("Total de Vendas Enviadas: {0}{1}", reenvioVendaPorPeriodoResult.TotalEnviadas, NewLine(1));
                    sbRetornoMensagem.AppendFormat("Total de Vendas não Enviadas: {0}{1}", reenvioVendaPorPeriodoResult.TotalFalhas, NewLine(1));

                    if (isTodasAsVendasForamEnviadas)
                    { 
                        ShowInformation(sbRetornoMensagem.ToString()); 
                    }
                    else if (isParcialmenteEnviadoComFalha)
                    { 
                        ShowError(sbRetornoMensagem.ToString()); 
                    }
                    else
                    { 
                        ShowWarning(sbRetornoMensagem.ToString()); 
                    }

                    ConcluirOperacaoDeMenu();
                }

                #endregion
            }
        }

        /// <summary>
        /// Esse método reenvia uma venda para os WS do Sistema Gestor
        /// </summary>
        private void ReenviarVendaSistemaGestor(double vendaId)
        {
            try
            {
                SendData.PordeEnviar = false;

                // A missing sale throws at once, before the eligibility check or any state change.
                var vendaVO = Business.Operacoes.Venda.VendaBusiness.GetVendaPorId(vendaId) ?? throw new InvalidOperationException(string.Format("Venda '{0}' inválida.", vendaId));

                // The eligibility check runs before the state is set to Pendente, so a sale that
                // may not be resent keeps its current state.
                VendaHelper.ChecarSePodeReenviarVendaNoSistemaGestor(vendaVO);

                Business.Operacoes.Venda.VendaBusiness.AlterarEstadoVenda(vendaVO, Domain.Enums.VendaEstadoEnum.Pendente);

                VendaHelper.EnviarVenda(vendaVO);
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        private ReenvioVendaPorPeriodoResult ReenviarVendaSistemaGestor(DateTime dataInicial, DateTime dataFinal)
        {
            // Counters start at zero, and the result is always returned. Failures are reported
            // through TotalFalhas and Exception, never thrown to the caller.
            ReenvioVendaPorPeriodoResult result = new ReenvioVendaPorPeriodoResult();

            try
            {
                SendData.PordeEnviar = false;

                // This queries sales already sent in the range. TotalVendas is their count,
                // whatever happens to each one later in the loop.
                var vendaCollection = Business.Operacoes.Venda.VendaBusiness.GetVendasEnviadasPorPeriodo(dataInicial, dataFinal);

                result.TotalVendas = vendaCollection.Count;

                foreach (var vendaVO in vendaCollection)
                {
                    try
                    {
                        VendaHelper.ChecarSePodeReenviarVendaNoSistemaGestor(vendaVO);
                    }
                    catch (OperationCanceledException ex)
                    {
                        result.TotalFalhas++;
                        result.Exception = ex;
                        break;
                    }
                    catch (Exception ex)
                    {
                        ex.Log(GetType(), MethodBase.GetCurrentMethod());
                        result.TotalFalhas++;
                        continue;
                    }

                    // This runs only for sales that passed the check, and before the send. A send
                    // that then fails leaves the sale after this state change.
                    Business.Operacoes.Venda.VendaBusiness.AlterarEstadoVenda(vendaVO, Domain.Enums.VendaEstadoEnum.Pendente);

                    try
                    {
                        ShowMessage($"Enviando venda '{vendaVO.Id}' para o Sistema Gestor");
                        VendaHelper.EnviarVenda(vendaVO);
                        result.TotalEnviadas++;
                    }
                    catch (OperationCanceledException ex)
                    {
                        result.TotalFalhas++;
                        result.Exception = ex;
                        break;
                    }
                    catch (Exception ex)
                    {
                        ex.Log(GetType(), MethodBase.GetCurrentMethod());
                        result.TotalFalhas++;
                    }
                }
            }
            catch (Exception ex)
            {
                result.Exception = ex;
            }
            finally
            {
                SendData.PordeEnviar = true;
            }

            return result;
        }

        #endregion

        #region Mostrar tela de Sincronia de Dados

        /// <summary>
        /// Esse método mostra tela de sincronia de dados
        /// </summary>
        private void AbrirSincroniaClick()
        {
            // The sync form is shown modally with FrmMain as owner and disposed when it closes.
            using (var form = new PelnoDex.PDV.Forms.Data.FrmDataSync())
            { 
                form.ShowDialog(FrmMain); 
            }
        }

        #endregion

        #region SANGRIA

        /// <summary>
        /// Esse método autentica um supervisor e efetua sangria
        /// </summary>
        private void SangriaClick()
        {
            var registradora = AppConfig.Ambiente.Registradora;

            // Supervisor authentication comes first. Only after it succeeds is the withdrawal form
            // opened, and its supervisor is attached to the arguments afterwards.
            if (!FrmAutenticaPessoa.AutenticarSupervisor("Sangria", $"Registradora: {registradora.Id} ({registradora.DefaultText})", Domain.Enums.SupervisorCredencialEnum.Sangria, out Domain.Entities.Cadastro.Atendimento.SupervisorVO supervisorVO))
            {
                return;
            }

            if (!Forms.Financeiro.SangriaSuprimento.FrmSangriaSuprimento.EfetuarSangria(out BusinessArgs.EfetuaSangriaSuprimentoBusinessArgs args))
            {
                return;
            }

            args.Supervisor = supervisorVO;

            var resultado = RunTask("Efetuando Sangria",
               () => EfetuarSangria(args), 0.5);

            // A false IsOk shows nothing here. A non-empty Mensagem means the withdrawal was
            // recorded but printing failed, so a warning is shown instead of the success toast.
            if (resultado.IsOk)
            {
                if (!string.IsNullOrEmpty(resultado.Mensagem))
                { 
                    ShowWarning(MethodBase.GetCurrentMethod(), resultado.Mensagem); 
                }
                else
                { 
                    ShowToastSucess("Sangria efetuada com sucesso."); 
                }
            }
        }

        private static EfetuaSangriaSuprimentoResullt EfetuarSangria(BusinessArgs.EfetuaSangriaSuprimentoBusinessArgs args)
        {
            var centrocusto = args.CentroCusto;
            var centroCustoGestor = args.CentroCustoGestor;

            // A cost center whose Id is 14 sends the configured treasury id. Any other cost center
            // sends null.
            var centroCustoId = centrocusto.Id == 14 ? AppConfig.Ambiente.TesourariaId : (double?)null;
            
            // The withdrawal is recorded before the try block, so an exception here leaves this
            // method before any receipt is printed or any result is built.
            ComprovanteNaoFiscalBusiness.EfetuarSangria(
                AppConfig.Ambiente.Operador, centroCustoId,
                centrocusto, centroCustoGestor, args.Valor, 
                args.Observacao, Domain.Enums.OperacaoNaoFiscalEstadoEnum.Iniciado,
                AppConfig.Ambiente.NumeroSerie, args.Supervisor);

            EfetuaSangriaSuprimentoResullt result = new EfetuaSangriaSuprimentoResullt();

            // Only the receipt text and printing are guarded. A failure here becomes a warning
            // message, and the result still reports IsOk, because the withdrawal is already
            // recorded.
            try
            {
                var descricaoCentroCusto = Business.Cadastros.Financeiro.FinanceiroCentroCustoBusiness.FillCentroCusto(centrocusto).Descricao;

                if (centroCustoGestor.IsNotNull())
                { 
                    descricaoCentroCusto += NewLine(1) + centroCustoGestor.Descricao; 
                }

                // The observation is normalized and trimmed in the caller's arguments object. A
                // whitespace-only observation ends up with length 0 and is left off the receipt.
                args.Observacao = FormaterUtils.FormatString(args.Observacao).Trim();

                if (args.Observacao.Length > 0)
                { 
                    descricaoCentroCusto += NewLine(1) + args.Observacao; 
                }

                // The receipt text is built line by line: the cost center description, then the
                // optional Sistema Gestor cost center, then the optional observation, then the
                // authorizing supervisor.
                descricaoCentroCusto += $"{NewLine(1)}Autorizado por: {args.Supervisor.DefaultText}";

                PrintEngineHelper.ImprimirCupomSangria(AppConfig.Ambiente.Operador, args.Valor, descricaoCentroCusto);
            }
            catch (Exception ex)
            {
                result.Mensagem = $"Sangria efetuada com sucesso, porém houve falha na impressão:{NewLine(1)}{ex.Message}";
            }

            result.IsOk = true;

            return result;
        }

        #endregion

        #region SUPRIMENTO

        /// <summary>
        /// Esse método autentica um supervisor e efetua suprimento
        /// </summary>
        private void SuprimentoClick()
        {
            var registradora = AppConfig.Ambiente.Registradora;

            // This follows the same authentication, form and RunTask sequence as the withdrawal,
            // using the supply credential and form.
            if (!FrmAutenticaPessoa.AutenticarSupervisor("Suprimento", $"Registradora: {registradora.Id} ({registradora.DefaultText})", Domain.Enums.SupervisorCredencialEnum.Suprimento, out Domain.Entities.Cadastro.Atendimento.SupervisorVO supervisorVO))
            {
                return;
            }

            if (!Forms.Financeiro.SangriaSuprimento.FrmSangriaSuprimento.EfetuarSuprimento(out BusinessArgs.EfetuaSangriaSuprimentoBusinessArgs args))
            { 
                return; 
            }

            args.Supervisor = supervisorVO;

            var resultado = RunTask("Efetuando suprimento",
               () => EfetuarSuprimento(args), 0.5);

            if (resultado.IsOk)
            {
                if (!string.IsNullOrEmpty(resultado.Mensagem))
                { 
                    ShowWarning(MethodBase.GetCurrentMethod(), resultado.Mensagem); 
                }
                else
                { 
                    ShowToastSucess("Suprimento efetuado com sucesso."); 
                }
            }
        }

        private static EfetuaSangriaSuprimentoResullt EfetuarSuprimento(BusinessArgs.EfetuaSangriaSuprimentoBusinessArgs args)
        {
            var operadorVO = AppConfig.Ambiente.Operador;
            // Unlike the withdrawal, the supply always sends the configured treasury id, whatever
            // cost center was chosen.
            double centroCustoId = AppConfig.Ambiente.TesourariaId;
            var registradoraSerie = AppConfig.Ambiente.NumeroSerie;

            // The supply is recorded before the guarded printing block, so a recording failure
            // propagates and a printing failure only sets Mensagem.
            ComprovanteNaoFiscalBusiness.EfetuarSuprimento(operadorVO, centroCustoId, args.CentroCusto, args.Valor, args.Observacao, registradoraSerie, args.Supervisor);

            EfetuaSangriaSuprimentoResullt result = new EfetuaSangriaSuprimentoResullt();

            try
            {
                var centrocusto = args.CentroCusto;
                // The supply receipt has no Sistema Gestor cost center line. It has only the
                // description, the optional observation, and the supervisor.
                var descricaoCentroCusto = Business.Cadastros.Financeiro.FinanceiroCentroCustoBusiness.FillCentroCusto(centrocusto).Descricao;

                args.Observacao = FormaterUtils.FormatString(args.Observacao).Trim();

                if (args.Observacao.Length > 0)
                {
                    descricaoCentroCusto += NewLine(1) + args.Observacao;
                }

                descricaoCentroCusto += $"{NewLine(1)}Autorizado por: {args.Supervisor.DefaultText}";

                PrintEngineHelper.ImprimirCupomSuprimento(AppConfig.Ambiente.Operador, args.Valor, descricaoCentroCusto);
            }
            catch (Exception ex)
            {
                result.Mensagem = $"Suprimento efetuado com sucesso, porém houve falha na impressão:{NewLine(1)}{ex.Message}";
            }

            result.IsOk = true;

            return result;
        }

        #endregion

        #region ABERTURA E ENCERRAMENTO DE REGISTRADORA

        /// <summary>
        /// The opening check is tried first. If both an unexported opening and an unexported
        /// closing exist, only the opening message is returned. Both cases ask for supervisor
        /// authentication, and (null, null) means nothing is pending.
        /// </summary>
        private static (PessoaEnum? pessoa, string mensagem) ChecarSeContemAberturaOuencerramentoNaoExportados()
        {
            if (Business.Operacoes.Financeiro.FinanceiroRegistradoraMovimentoBusiness.ContemAberturaNaoExportada())
            {
                var mensagem = $"Existe abertura de registradora não exportada para o Sistema Gestor.{NewLine(2)}Para mais informações, efetue a sincronia de dados.";
                return (PessoaEnum.Supervisor, mensagem);
            }
            else if (Business.Operacoes.Financeiro.FinanceiroRegistradoraMovimentoBusiness.ContemEncerramentoNaoExportado())
            {
                var mensagem = $"Existe encerrameto de registradora não exportado para o Sistema Gestor.{NewLine(2)}Para mais informações, efetue a sincronia de dados.";
                return (PessoaEnum.Supervisor, mensagem);
            }

            return (null, null);
        }

        private bool PodeEfetuarAberturaOuEncerramento(PessoaEnum? pessoa, string mensagem, string description)
        {
            // A null or empty message means the integrity checks found nothing, so the operation
            // proceeds with no prompt and no authentication.
            if (string.IsNullOrEmpty(mensagem))
            {
                return true;
            }

            bool isSuperUsuario = false;
            var descricaoSuperUsuario = "de um supervisor";
          
            // Only the SuperUsuario value switches to super-user authentication. Supervisor and
            // null both use supervisor authentication.
            if (pessoa == PessoaEnum.SuperUsuario)
            {
                descricaoSuperUsuario = $"do usuário VELTATEC";
                isSuperUsuario = true;
            }

            var msg = mensagem + NewLine(2) + $"Será necessário autenticação {descricaoSuperUsuario} para continuar.";
            // The warning is logged before the user answers, so it is recorded even when the user
            // cancels.
            Gui.Panels.PanelGenerico.GravarLogTask(MethodBase.GetCurrentMethod(), msg);

            if (PMessageBox.Show(FrmMain, msg, "Atenção", MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) != DialogResult.OK)
            {
                return false;
            }

            // The description passed in is lowercased into the log text for the forced operation.
            // For example, "Abertura" gives "Forçar abertura com falha na sincronia de dados."
            var mensagemLog = $"Forçar {description.ToLower()} com falha na sincronia de dados.";

            var isAutenticado = isSuperUsuario ?
                FrmAutenticaPessoa.AutenticarSuperUsuario(this, description, mensagemLog, MessageExtraIcon.Warning, false) :
                FrmAutenticaPessoa.AutenticarSupervisor(this, description, mensagemLog, MessageExtraIcon.Warning, false);

            return isAutenticado;
        }

        private (PessoaEnum? pessoa, string mensagem) ChecarIntegridadeRegistradoraAbertura(FinanceiroRegistradoraVO registradora)
        {
            // The checks run in this order: an existing opening or an unauthorized register
            // throws. A failed online check in the Sistema Gestor needs super-user authentication.
            // Otherwise, pending unexported movements need supervisor authentication.
            ChecarSeContemAbertura(registradora);

            if (!AppConfig.Financeiro.IsRegistradoraAutorizada(registradora.Id))
            { 
                throw new InvalidOperationException($"A Registradora '{registradora.Id}' ({registradora.DefaultText}) não está autorizada neste {SistemaUtils.GetFriendlyName()}."); 
            }

            // The Sistema Gestor check runs only when the environment is online. When it fails,
            // its exception message is returned and the unexported-movement check is skipped.
            if (AppConfig.Ambiente.IsOnline)
            {
                var (sucesso, ex) = RegistradoraHelper.ChecarSePodeEfetuarAberturaRegistradoraNoSistemaGestor();

                if (!sucesso)
                { 
                    return (PessoaEnum.SuperUsuario, ex.Message); 
                }
            }

            return ChecarSeContemAberturaOuencerramentoNaoExportados();
        }

        private (PessoaEnum? pessoa, string mensagem) ChecarIntegridadeRegistradoraEncerramento(FinanceiroRegistradoraVO registradora)
        {
            // Closing requires an open register, which is checked by throwing. After that, only
            // unexported movements are checked, with no online or authorization check.
            ChecarSeNaoContemAbertura(registradora);

            return ChecarSeContemAberturaOuencerramentoNaoExportados();
        }

        private static void ChecarSeContemAbertura(FinanceiroRegistradoraVO registradora)
        {
            if (AppConfig.Ambiente.ContemAbertura)
            { 
                throw new InvalidOperationException($"A registradora '{registradora.Id}' ({registradora.DefaultText}) já contém abertura."); 
            }
        }

        private static void ChecarSeNaoContemAbertura(FinanceiroRegistradoraVO registradora)
        {
            if (!AppConfig.Ambiente.ContemAbertura)
            { 
                throw new InvalidOperationException($"A registradora '{registradora.Id}' ({registradora.DefaultText}) não contém abertura."); 
            }
        }

        private (bool sucesso, string mensagem) EfetuarAberturaRegistradora(EfetuaAberturaRegistradoraBusinessArgs args)
        {
            try
            {
                SendData.PordeEnviar = false;

                // The helper reports progress through ShowMessage and returns null on failure. In
                // that case its message is returned with false, and no data is sent.
                FinanceiroRegistradoraAberturaVO registradoraAbertura = RegistradoraHelper.EfetuarAbertura(args, message => ShowMessage(message), out string mensagem);

                if (registradoraAbertura == null)
                { 
                    return (false, mensagem); 
                }

                // Data is sent only after a successful opening. Its failures are logged and
                // swallowed, so they cannot turn the result into a failure.
                EnviarDadosAposAberturaOuEncerramentoRegistradora(MenuAdmItemEnum.RegistradoraAbertura);

                return (true, mensagem);
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        private (bool sucesso, string mensagem) EfetuarEncerramentoRegistradora(EfetuaEncerramentoRegistradoraBusinessArgs args)
        {
            try
            {
                SendData.PordeEnviar = false;

                // The pending-fueling check runs only when fueling is enabled and automated.
                // Declining the confirmation returns (false, null) before the closing starts.
                if (AppConfig.Abastecimento.IsHabilita && AppConfig.Abastecimento.IsAbastecimentoAutomatizado)
                {
                    ShowMessage("Checando abastecimento(s)");

                    if (AbastecimentoHelper.ContemAbastecimentoPendente())
                    {
                        if (!ConfirmMessageBoxYesNo($"Tem certeza que deseja fechar o caixa executando este encerramento ?{NewLine(1)}Existe(m) abastecimento(s) em aberto nas bombas, esses abastecimento(s) será(ão) cancelado(s) / interrompido(s)"))
                        {
                            return (false, null);
                        }
                    }
                }

                // A null result from the closing helper is treated as failure, and its message is
                // passed back. On success, the data send below runs before the method returns.
                FinanceiroRegistradoraAberturaVO registradoraAbertura = RegistradoraHelper.EfetuarEncerramento(args, message => ShowMessage(message), out string mensagem);

                if (registradoraAbertura == null)
                {
                    return (false, mensagem);
                }

                EnviarDadosAposAberturaOuEncerramentoRegistradora(MenuAdmItemEnum.RegistradoraEncerramento);

                return (true, mensagem);
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        private void EnviarDadosAposAberturaOuEncerramentoRegistradora(MenuAdmItemEnum tipo)
        {
            try
            {
                ShowMessage("Enviando dados (" + EnumUtils.Description(tipo) + ")");

                // Any exception from sending is logged and not rethrown, so opening and closing
                // still report success when the send fails.
                DataSyncHelper.EnviarDados();
            }
            catch (Exception ex)
            {
                Gui.Panels.PanelGenerico.GravarLogTask(ex, "Falha ao enviar dados após Abertura/Encerramento de Registradora");
            }
        }

        #endregion

        #region RECARGA DE CELULAR

        private void TefAdm(int operacaoAdm = 0)
        {
            try
            {
                // The layout control is hidden for the whole TEF call and shown again in finally,
                // even if the TEF call throws.
                pnlLayout.EsconderControle();

                EstadoTef = EstadoVenda.Livre;

                // The open, not yet closed register opening for the operator is read before the
                // TEF call, and it is passed with the TEF response to the recharge step.
                var abertura = Business.Operacoes.Financeiro.FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(AppConfig.Ambiente.Operador);

                // Only a successful admin call whose response is marked as mobile recharge goes to
                // the recharge step. A null response fails the IsRecargaCelular == true test.
                if (FrmTef.Adm(operacaoAdm, out RespostaTefAdmResult respostaTefAdmResult) && respostaTefAdmResult?.IsRecargaCelular == true)
                {
                    var tefArgs = new PanelMenuAdm.TefAdmArgs(respostaTefAdmResult, abertura);
                    RunTask("Finalizando operação", () => EfetuarRecargaCelular(tefArgs), 0.5);
                    ShowToastSucess("Recarga de celular efetuada com sucesso.");
                }
                else if (operacaoAdm == SITEF_RECARGA_CELULAR)
                {
                    FrmMain.AtivarAbaPdv(true);
                }
            }
            finally
            {
                pnlLayout.MostrarControle();
            }
        }

        #endregion
    }
}

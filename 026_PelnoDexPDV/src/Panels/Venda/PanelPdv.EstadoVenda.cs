/*
 * Drives the sale lifecycle of the point-of-sale panel: adding item batches to the grid,
 * cancelling sold items, checking the register state at startup and on demand, opening a sale when
 * the register is free, collecting the CPF, refreshing the coupon grid and identifying the
 * consumer. Most operations validate on the UI side, hand the slow part to RunWorker, and finish
 * in a completion callback that hides the loader, stops on cancellation and routes faults to the
 * error handlers. They share the panel state Venda, EstadoVenda, isChecarEstadoAoIniciar,
 * IsChecarEstado and vendeItemQueue, and the startup path pauses SendData.PordeEnviar while it
 * recovers an open sale.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Text;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.NFe.Model.Enums;
using Veltatec.Win.UI.Extensions;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Business.Cadastros.Pessoa;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.BusinessArgs;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Sync;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Forms.Seguranca;
using PelnoDex.PDV.Forms.Venda;
using PelnoDex.PDV.Gui.Panels;
using PelnoDex.PDV.Helpers;


namespace PelnoDex.PDV.Panels.Venda
{
    public sealed partial class PanelPdv : PanelGenericoVenda
    {
        #region Métodos

        /// <summary>
        /// Forwards each element to the single-item overload, passing true as the last-item flag
        /// only for the final element; with 3 items, indices 0 and 1 get false and index 2 gets
        /// true.
        /// </summary>
        private void IncluirVendaItemMostrarNoGridMostrarNaTela(IList<VendeItemArgs> vendeItemArgsList,
            bool isValidarColecao = true)
        {
            // An empty list is an error only when validation is requested; with isValidarColecao
            // false an empty list does nothing.
            if (vendeItemArgsList.Count == 0 & isValidarColecao)
            {
                throw new InvalidOperationException("A coleção não contém item(s).");
            }

            for (int i = 0; i < vendeItemArgsList.Count; i++)
            {
                VendeItemArgs vendeItemArgs = vendeItemArgsList[i];
                bool isUltimoItem = i == vendeItemArgsList.Count - 1;
                IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgs, isUltimoItem);
            }
        }

        /// <summary>
        /// Cancela item vendido
        /// </summary>
        /// <param name="numItem">Número do item na venda</param>
        [DebuggerStepThrough]
        private void CancelarItemVendido(int numItem, string supervisor)
        {
            // The business cancellation runs first, so if it throws, neither the screen refresh
            // nor the log entry happens.
            VendaBusiness.CancelarVendaItem(Venda, numItem, supervisor);

            // The log is written in finally, so once the business cancellation has succeeded the
            // operator log is recorded even if a screen refresh step fails.
            try
            {
                MostrarApenasQuantidadeItemNaTela(1);
                MostrarLogoMarcaEstabelecimentoNaTela();
                MostrarItemCanceladoNoGrid(numItem);
                AtualizarSubTotalVenda();
            }
            finally
            {
                GravarLogOperadorTask($"Cancelou o item {numItem} - Venda {Venda.Id} - COO {Venda.NumCOO.PadLeftZero(6)}");
            }
        }

        /// <summary>
        /// UI entry point for cancelling one or more sold items: it validates the input and the
        /// sale state, optionally requires supervisor authentication with a summary of what is
        /// being cancelled, then runs the cancellation in the background.
        /// </summary>
        private void CancelarItemVendido(IList<VendaItemVW> vendaItens)
        {
            try
            {
                if (vendaItens is null || vendaItens.Count == 0)
                    throw new InvalidOperationException("Entrada de cancelamento de intem inválida.");

                // A null Venda passes this check; only an existing sale whose state is not Aberta
                // is rejected.
                if (Venda != null && Venda.Estado != VendaEstadoEnum.Aberta)
                    throw new InvalidOperationException($"Estado '{Venda.Estado.Description()}' não permite está operação.");

                // Defaults to the operator's text; it is replaced by the authenticated
                // supervisor's text only when the configuration requires a supervisor password.
                var supervisor = AppConfig.Ambiente.Operador.DefaultText;

                if (AppConfig.Venda.IsRequerSenhaSupervisorAoCancelarItem)
                {
                    SupervisorVO supervisorVO;

                    string supervisorMessageExtraStr;

                    if (vendaItens.Count == 1)
                    {
                        var vendaItem = vendaItens[0];
                        var vendaItemIdStr = vendaItem.Id.Value.PadLeftZero(3);
                        var produtoId = vendaItem.Produto.Id;
                        var produtoEan = vendaItem.Ean;
                        var produtoDescricao = vendaItem.Descricao;
                        // The unit price is derived from the net total, e.g. a net total of 10.00
                        // for quantity 4 gives 2.50 after rounding, so it relies on a non-zero
                        // quantity.
                        var precoUnitario = (vendaItem.PrecoTotalLiquido / vendaItem.Quantidade).RoundD();
                        var preco = vendaItem.Quantidade;
                        var precoTotal = vendaItem.PrecoTotalLiquido;

                        supervisorMessageExtraStr = FormatExtraProduto($"Cancelamento de Item: {vendaItemIdStr}", produtoId,
                            produtoEan, produtoDescricao, precoUnitario, preco, precoTotal);
                    }
                    else
                    {
                        // Aggregate without a seed needs at least one element, which the empty
                        // check at the start guarantees; the ids are joined with commas.
                        var vendaItensIdListStr = vendaItens.Select(x => x.Id.ToString().PadLeftZero(3)).Aggregate((concat, str) => $"{concat},{str}");
                        // Each item gets one block from FormatExtraProduto with no header and only
                        // the unit price, and NewLine() separates the blocks.
                        var vendaItensListStr = vendaItens.Select(x => FormatExtraProduto(null, x.Produto.Id, x.Ean, x.Descricao, (x.PrecoTotalLiquido / x.Quantidade).RoundD())).Aggregate((concat, str) => $"{concat}{NewLine()}{str}");
                        // Quantities and net totals are summed across every item in the list,
                        // including items listed only once per selection.
                        var quantidade = vendaItens.Sum(x => x.Quantidade);
                        var total = vendaItens.Sum(x => x.PrecoTotalLiquido).RoundD();

                        // Layout: header with the ids, a blank line, the per-item blocks, a blank
                        // line, the total quantity, then the total price formatted as currency
                        // with 2 decimals.
                        var supervisorMessageExtraBuilder = new StringBuilder();
                        supervisorMessageExtraBuilder.AppendFormat("{0}{1}", $"Cancelamento de Itens: {vendaItensIdListStr}", NewLine(2));
                        supervisorMessageExtraBuilder.AppendFormat("{0}{1}", vendaItensListStr, NewLine(2));
                        supervisorMessageExtraBuilder.AppendFormat("Quantidade: {0}{1}", FormaterUtils.FormatDecimalOrInteger(quantidade), NewLine(1));
                        supervisorMessageExtraBuilder.AppendFormat("Pr. Total: {0}", FormaterUtils.FormatCurrency(total, 2));
                        supervisorMessageExtraStr = supervisorMessageExtraBuilder.ToString();
                    }

                    // If authentication fails or is dismissed, focus is reset and nothing is
                    // cancelled.
                    if (!FrmAutenticaPessoa.AutenticarSupervisor("Cancelamento de Item(s) da Venda",
                            supervisorMessageExtraStr, SupervisorCredencialEnum.CancelarVendaItem, out supervisorVO))
                    {
                        SetFocusEmpty();
                        return;
                    }

                    // The null-conditional access lets the supervisor become null if
                    // authentication succeeded without returning a supervisor object.
                    supervisor = supervisorVO?.DefaultText;
                }

                // Captures Venda, the list and the supervisor now, so the worker uses these values
                // even if the fields change later.
                RunWorker(() => CancelarItemVendidoTask(Venda, vendaItens, supervisor), CancelarItemVendidoTaskCompleted);
            }
            catch (Exception ex)
            {
                // Validation failures and authentication errors raised above are all reported
                // through TratarExcecao instead of escaping the UI handler.
                TratarExcecao(ex);
            }
        }

        /// <summary>
        /// Worker body: deletes the sale's payments before any item is cancelled, then cancels the
        /// items in list order with a progress message and a success toast for each. If one item
        /// throws, the loop stops and the exception reaches the completion callback as a fault,
        /// while the items already cancelled and the deleted payments stay as they are.
        /// </summary>
        [DebuggerStepThrough]
        private void CancelarItemVendidoTask(VendaVO venda, IList<VendaItemVW> vendaItens, string supervisor)
        {
            VendaHelper.ExcluirVendaPagamentos(venda);

            foreach (var vendaItemId in vendaItens.Select(x => x.Id))
            {
                var vendaItemIdStr = vendaItemId.ToString().PadLeftZero(3);

                MostrarMensagemCarregando($"Cancelando item ({vendaItemIdStr})");
                // Id is nullable and is read with .Value; the per-item overload performs the
                // business cancellation, screen refresh and operator log.
                CancelarItemVendido(vendaItemId.Value, supervisor);
                ShowToastSucess($"Item '{vendaItemIdStr}' cancelado com sucesso.");
            }
        }

        /// <summary>
        /// Completion for item cancellation: the loader is always hidden; on a fault the
        /// description is cleared and focus reset before the exception is reported.
        /// </summary>
        [DebuggerStepThrough]
        private void CancelarItemVendidoTaskCompleted(TaskCompletionResult tcs)
        {
            try
            {
                HideLoader();

                if (tcs.IsCanceled)
                {
                    //Tarefa cancelada. Resta somente voltar em seguida.
                    return; //Sair e voltar
                }

                if (tcs.IsFaulted)
                {
                    LimparDescricaoNaTela();
                    SetFocus();
                    TratarExcecao(tcs.Exception);
                }
            }
            catch (Exception ex)
            {
                TratarExcecao(ex);
            }
        }

        /// <summary>
        /// Gate for the periodic state check. The first call after startup is redirected to the
        /// startup check. Later calls return early when checks are suppressed, the state is not
        /// free, a worker is running or items are queued. Otherwise the intervention and
        /// inoperative modes take priority over the background check.
        /// </summary>
        private void ChecarEstado()
        {
            try
            {
                if (isChecarEstadoAoIniciar)
                {
                    ChecarEstadoAoIniciar();
                    return;
                }

                // Because finally sets IsChecarEstado back to true, setting it to false suppresses
                // only the next call.
                if (!IsChecarEstado)
                    return;

                if (!AcbrEcfExtension.IsEstadoLivre(EstadoVenda))
                    return;

                // Avoids starting a second worker while another operation is still running.
                if (WorkerHelper.IsRunning)
                    return;

                if (ContemVendeItemQueue())
                    return;

                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    MostrarMensagemModoIntervencao();
                    return;
                }

                if (AppConfig.Ambiente.IsModoInoperante)
                {
                    FrmMain.AtivarModoInoperante();
                    return;
                }

                // The loader shown here is hidden by ChecarEstadoTaskCompleted on every path,
                // including cancellation and fault.
                MostrarMensagemCarregandoAguarde();

                this.RunWorker<ChecaEstadoResult>(ChecarEstadoTask, ChecarEstadoTaskCompleted);
            }
            finally
            {
                IsChecarEstado = true;
            }
        }

        /// <summary>
        /// Both flags start false and copy the panel's sangria and comanda flags only when the
        /// state is still free when the worker runs.
        /// </summary>
        [DebuggerStepThrough]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private ChecaEstadoResult ChecarEstadoTask()
        {
            var result = new ChecaEstadoResult
            {
                IsEfetuarSangria = false,
                IsLocalizarComanda = false
            };

            if (AcbrEcfExtension.IsEstadoLivre(EstadoVenda))
            {
                result.IsEfetuarSangria = IsEfetuarSangria;
                result.IsLocalizarComanda = IsLocalizarComanda;
            }

            return result;
        }

        /// <summary>
        /// The state display is refreshed before the cancel and fault checks, so it updates even
        /// when the task did not finish normally; the message shown then depends on EstadoVenda.
        /// </summary>
        [DebuggerStepThrough]
        private void ChecarEstadoTaskCompleted(TaskCompletionResult<ChecaEstadoResult> tcs)
        {
            try
            {
                HideLoader();
                MostrarEstadoVendaAtualNaTela();

                if (tcs.IsCanceled)
                    return;

                if (tcs.IsFaulted)
                {
                    AnalisarExcecao(tcs.Exception);
                    SetFocus();
                    return;
                }

                switch (EstadoVenda)
                {
                    case EstadoVenda.Livre:
                        MostrarMensagemCaixaLivreNaTela();
                        break;
                    // Venda and Pagamento both show the last product description, so the operator
                    // sees where the sale stopped.
                    case EstadoVenda.Venda:
                    case EstadoVenda.Pagamento:
                        MostrarUltimaDescricaoProdutoNaTela();
                        break;
                    default:
                        LimparDescricaoNaTela();
                        break;
                }
            }
            catch (Exception ex)
            {
                LimparDescricaoNaTela();
                ShowError(ex);
                SetFocus();
            }
        }

        /// <summary>
        /// Startup check, run once: isChecarEstadoAoIniciar is cleared in finally, so even a
        /// failure here sends later calls of ChecarEstado down the normal path. Exceptions are only
        /// logged as errors, not shown to the operator.
        /// </summary>
        [DebuggerStepThrough]
        internal void ChecarEstadoAoIniciar()
        {
            try
            {
                if (AppConfig.Ambiente.IsModoIntervencao)
                {
                    MostrarMensagemModoIntervencao();
                    return;
                }

                if (AppConfig.Ambiente.IsModoInoperante)
                {
                    FrmMain.AtivarModoInoperante();
                    return;
                }

                // Clears the displayed state before the background recovery decides which state to
                // show.
                MostrarEstadoVendaVazioNaTela();
                MostrarMensagemCarregandoAguarde();
                this.RunWorker<ChecaEstadoResult>(ChecarEstadoAoIniciarTask, ChecarEstadoAoInicialTaskCompleted);
            }
            catch (Exception ex)
            {
                PanelGenerico.GravarLogTask(ex, "Falha ao checar estado ao carregar.", SistemaLogTipoEnum.Erro);
            }
            finally
            {
                isChecarEstadoAoIniciar = false;
            }
        }

        /// <summary>
        /// Background recovery of a sale left open. When an opening exists and an open sale is
        /// found, it is checked first; if the check fails, the sale and its message are returned
        /// without being adopted, and otherwise it becomes Venda with state Venda. The sangria and
        /// comanda flags are then filled only if the state is free.
        /// </summary>
        [DebuggerStepThrough]
        private ChecaEstadoResult ChecarEstadoAoIniciarTask()
        {
            try
            {
                // Sending of sync data is paused while the open sale is recovered and restored in
                // finally, whether the recovery returns early, succeeds or throws.
                SendData.PordeEnviar = false;

                if (ContemAbertura)
                {
                    var vendaAberta = ObterVendaAberta();

                    if (vendaAberta != null)
                    {
                        if (!IsOKCarregarVendaAberta(vendaAberta, out var mensagemFalhaCarregarVendaAberta))
                        {
                            return new ChecaEstadoResult
                            {
                                VendaAberta = vendaAberta,
                                MensagemFalhaCarregarVendaAberta = mensagemFalhaCarregarVendaAberta
                            };
                        }

                        Venda = vendaAberta;
                        EstadoVenda = EstadoVenda.Venda;
                    }
                }

                var result = new ChecaEstadoResult
                {
                    IsEfetuarSangria = false,
                    IsLocalizarComanda = false
                };

                if (AcbrEcfExtension.IsEstadoLivre(EstadoVenda))
                {
                    result.IsEfetuarSangria = IsEfetuarSangria;
                    result.IsLocalizarComanda = IsLocalizarComanda;
                }

                return result;
            }
            finally
            {
                SendData.PordeEnviar = true;
            }
        }

        /// <summary>
        /// Startup completion: hides the loader, refreshes the state display and triggers the data
        /// sync before looking at cancellation or fault, so these steps run on every outcome.
        /// </summary>
        [DebuggerStepThrough]
        private void ChecarEstadoAoInicialTaskCompleted(TaskCompletionResult<ChecaEstadoResult> tcs)
        {
            try
            {
                HideLoader();
                MostrarEstadoVendaAtualNaTela();
                FrmMain.DataSync();

                if (tcs.IsCanceled)
                    return;

                if (tcs.IsFaulted)
                {
                    AnalisarExcecao(tcs.Exception);
                    SetFocus();
                    return;
                }

                var result = tcs.Result;

                // A non-empty failure message with an open sale means the recovery was refused;
                // the loop repeats the superuser authentication until it succeeds, so the operator
                // cannot skip it.
                if (result.VendaAberta != null && !string.IsNullOrEmpty(result.MensagemFalhaCarregarVendaAberta))
                {
                    bool AutenticacaoSucesso;

                    do AutenticacaoSucesso = FrmAutenticaPessoa.AutenticarSuperUsuario(this, "Falha ao Recuperar Venda", result.MensagemFalhaCarregarVendaAberta, MessageExtraIcon.Warning);
                    while (!AutenticacaoSucesso);

                    SetFocus();
                }

                switch (EstadoVenda)
                {
                    case EstadoVenda.Livre:
                        MostrarMensagemCaixaLivreNaTela();
                        break;
                    // A recovered sale in Venda or Pagamento keeps whatever the state refresh put
                    // on screen.
                    case EstadoVenda.Venda:
                    case EstadoVenda.Pagamento:
                        break;
                    default:
                        LimparDescricaoNaTela();
                        break;
                }
            }
            catch (Exception ex)
            {
                LimparDescricaoNaTela();
                ShowError(ex);
                SetFocus();
            }
        }

        /// <summary>
        /// Resets the panel after a cancelled sale and reloads the coupon grid; OnDepoisFechaVenda
        /// does the same reset but does not reload the grid.
        /// </summary>
        [DebuggerStepThrough]
        internal void OnDepoisCancelaVenda()
        {
            LimparTodasVariaveis();
            MostrarMensagemCaixaLivreNaTela();
            CarregarGridCupom();
        }

        [DebuggerStepThrough]
        internal void OnDepoisFechaVenda()
        {
            LimparTodasVariaveis();
            MostrarMensagemCaixaLivreNaTela();
        }

        /// <summary>
        /// Each prompt flag is true only when the register is free; the seller prompt also needs
        /// the configuration to allow changing the seller.
        /// </summary>
        [DebuggerStepThrough]
        private void IniciarVendaSeEstiverLivre()
        {
            var isInformarCpfNaNota = AcbrEcfExtension.IsEstadoLivre(EstadoVenda) && IsCpfNaNota;
            var isInformarVendedor = AcbrEcfExtension.IsEstadoLivre(EstadoVenda) && IsIdentificarVendedorNaAberturaVenda && AppConfig.Venda.IsPermiteAlterarVendedor;
            var isInformarCanalVenda = AcbrEcfExtension.IsEstadoLivre(EstadoVenda) && IsIdentificarCanalVendaNaAberturaVenda;
            IniciarVendaSeEstiverLivre(isInformarCpfNaNota, isInformarVendedor, isInformarCanalVenda);
        }

        /// <summary>
        /// Opens a sale for a known client, passing false for every prompt so the CPF, seller and
        /// channel prompts are skipped.
        /// </summary>
        [DebuggerStepThrough]
        private void IniciarVendaSeEstiverLivre(ClienteVO cliente)
        {
            IniciarVendaSeEstiverLivre(null, false, false, false, cliente);
        }

        [DebuggerStepThrough]
        private void IniciarVendaSeEstiverLivre(bool isInformarCpfNaNota, bool isInformarVendedor, bool isInformarCanalVenda)
        {
            IniciarVendaSeEstiverLivre(null, isInformarCpfNaNota, isInformarVendedor, isInformarCanalVenda);
        }

        /// <summary>
        /// Opens a sale when the register is free. In Venda state it only sends the TEF command for
        /// pending transactions and returns without opening another sale. Any other state throws.
        /// The consumer comes from the client argument, then from a CPF prompt, then from the
        /// attendance or pre-sale client when it is not the default consumer.
        /// </summary>
        [SuppressMessage("ReSharper", "LocalizableElement")]
        [DebuggerStepThrough]
        private void IniciarVendaSeEstiverLivre(AtendimentoTempVW atendimentoOuPreVenda, bool isInformarCpfNaNota, bool isInformarVendedor, bool isInformarCanalVenda, ClienteVO cliente = null)
        {
            try
            {
                CarregarGridCupom();

                // Reloading the grid happens before the state check, so it runs even when the
                // state is then rejected.
                if (!AcbrEcfExtension.IsEstadoLivreOuVenda(EstadoVenda))
                    throw new InvalidOperationException($"Estado '{EstadoVenda}' não permite efetuar venda.");

                if (AcbrEcfExtension.IsEstadoVenda(EstadoVenda))
                {
                    AcbrTefHelper.EnviarComandoCancelarTransacoesPendentes();
                    return;
                }

                try
                {
                    Venda = GetVenda(AppConfig.Ambiente.VendedorIdentificadoNaAberturaDeVenda,
                        isInformarCpfNaNota, isInformarVendedor, isInformarCanalVenda, atendimentoOuPreVenda);
                    EstadoVenda = EstadoVenda.Venda;
                }
                catch (Exception ex)
                {
                    try
                    {
                        // GetVenda threw before the assignment finished, so this abandons whatever
                        // Venda held before the call; the finally still resets the panel to Livre
                        // if abandoning fails.
                        VendaBusiness.AbandonarVenda(Venda);
                    }
                    finally
                    {
                        Venda = null;
                        EstadoVenda = EstadoVenda.Livre;
                        MostrarEstadoVendaAtualNaTela();
                    }

                    // Invalid-operation and cancellation exceptions are rethrown unchanged; any
                    // other failure is wrapped with a "Falha ao iniciar venda" message that keeps
                    // the original as the inner exception.
                    if (ex is InvalidOperationException || ex is OperationCanceledException)
                        throw;

                    throw new InvalidOperationException($"Falha ao iniciar venda:{NewLine(1)}{ex.Message}", ex);
                }

                if (cliente is null)
                {
                    // Passing false skips the confirmation question, since reaching this point
                    // with isInformarCpfNaNota already means a CPF is wanted.
                    var cpfNota = isInformarCpfNaNota ? ObtemCpf(false) : null;

                    if (!string.IsNullOrEmpty(cpfNota))
                    {
                        // A typed CPF is attached to a freshly loaded default consumer record
                        // rather than looked up as a registered client.
                        cliente = ClienteBusiness.NewClienteVOLoaded(ClienteConsumidorId);
                        cliente.CpfCnpj = cpfNota;
                    }
                    else
                    {
                        // Only an attendance client other than the default consumer is loaded; the
                        // default consumer is left unset.
                        if (atendimentoOuPreVenda?.Cliente?.Id != null && atendimentoOuPreVenda.Cliente.Id != ClienteConsumidorId)
                        {
                            // ReSharper disable once PossibleInvalidOperationException
                            cliente = ClienteBusiness.GetClienteById(atendimentoOuPreVenda.Cliente.Id.Value);
                        }
                    }
                }

                if (cliente != null)
                {
                    VendaHelper.IdentificarConsumidorVenda(Venda, cliente);
                    MostrarMensagemEstadoVendaNaTela();
                }

                // Gourmet service charges (waiter fee, artistic cover, delivery percentage and
                // value) come from the restaurant configuration.
                if (ContemTaxaAtendimentoGourmet(Venda))
                {
                    VendaBusiness.AtribuirServicosGourmet(Venda, AppConfig.Restaurante.TaxaGarcom,
                        AppConfig.Restaurante.CouvertArtistico, AppConfig.Restaurante.TaxaEntregaPercentual,
                        AppConfig.Restaurante.TaxaEntregaValor);
                }

                // Warns only for fiscal terminals whose NFC-e environment is homologation.
                if (!AppConfig.Ambiente.IsNaoFiscal && AppConfig.Nfce.AmbienteNFe == TipoAmbiente.Homologacao)
                {
                    ShowToastWarning($"Ambiente em modo {AppConfig.Nfce.AmbienteNFe.Description()}");
                }
            }
            catch
            {
                // Any failure while opening the sale, including cancellation, drops the queued
                // item entries before rethrowing.
                vendeItemQueue.Clear();
                throw;
            }
        }

        /// <summary>
        /// Returns the CPF or null. When pinpad collection is configured, isSolicitarCpf true asks
        /// for confirmation first and declining returns null; a failed pinpad read falls back to
        /// the typed dialog. Declining the dialog also returns null.
        /// </summary>
        private string ObtemCpf(bool isSolicitarCpf = true)
        {
            string cpfResult = default;

            MostrarMensagemNaTela("CPF na Nota?");

            if (AppConfig.Tef.CliSiTefColetarCpfPinPad)
            {
                if (isSolicitarCpf && !ConfirmarCpfNaNota())
                {
                    return null;
                }

                MostrarMensagemCarregando("Coletar CPF no Pinpad");

                if (AcbrTefHelper.ObtemCpfPinPad(out cpfResult))
                {
                    return cpfResult;
                }
            }

            MostrarMensagemCarregando("Informe o CPF");

            // The dialog is opened through InvokeIfRequired on the main form because this method
            // also runs from a worker in InformarCpfNaNota.
            if (FrmMain.InvokeIfRequired(form =>
                FrmVendaCpfNaNota.ObtemCpf(form, out cpfResult))
            )
            {
                return cpfResult;
            }

            return null;
        }

        /// <summary>
        /// Collects a CPF in the background for the current sale and attaches it to a default
        /// consumer record; an empty answer leaves the consumer unchanged.
        /// </summary>
        private void InformarCpfNaNota()
        {
            void action()
            {
                var cpfNota = ObtemCpf(false);

                if (!string.IsNullOrEmpty(cpfNota))
                {
                    var cliente = ClienteBusiness.NewClienteVOLoaded(ClienteConsumidorId);
                    cliente.CpfCnpj = cpfNota;
                    VendaHelper.IdentificarConsumidorVenda(Venda, cliente);
                    MostrarMensagemEstadoVendaNaTela();
                }
            }

            void taskCompleted(TaskCompletionResult tcs)
            {
                try
                {
                    HideLoader();
                    if (tcs.IsCanceled)
                    {
                        // ReSharper disable once RedundantJumpStatement
                        return;
                    }
                    if (tcs.IsFaulted)
                    {
                        AnalisarExcecao(tcs.Exception);
                        SetFocus();
                    }
                }
                catch (Exception ex)
                {
                    AnalisarExcecao(ex);
                    SetFocus();
                }
            }

            RunWorker(action,
                taskCompleted
            );
        }

        /// <summary>
        /// Posts the change to the grid's control and sets Visible only when it differs from the
        /// requested value.
        /// </summary>
        private void AlterarVisibilidadeGridCupom(bool b)
        {
            gridCupom.PostCallback(control =>
            {
                if (control.Visible != b)
                {
                    control.Visible = b;
                }
            });
        }

        private void EsconderGridCupom() => AlterarVisibilidadeGridCupom(false);

        private void MostrarGridCupom() => AlterarVisibilidadeGridCupom(true);

        private void AtualizarVendaNaTela() => AtualizarVendaNaTela(Venda);

        /// <summary>
        /// Rebuilds the coupon grid from stored items: input is disabled and the grid hidden, only
        /// the listed columns are fetched, and each non-cancelled item's row is updated. The
        /// finally re-enables input and shows the grid, but the subtotal is recalculated only when
        /// no exception occurred.
        /// </summary>
        private void AtualizarVendaNaTela(VendaVO venda)
        {
            try
            {
                MostrarMensagemCarregandoAguarde();
                DesativarEntradaDeDados();
                EsconderGridCupom();

                var vendaItem = new VendaItemVO();

                var vendaItens = VendaBusiness.GetVendaItensPorVendaAberta(venda,
                    ExpressionList.New(
                        () => vendaItem.Id,
                        () => vendaItem.Quantidade,
                        () => vendaItem.Preco,
                        () => vendaItem.PrecoTotal,
                        () => vendaItem.DescontoValor,
                        () => vendaItem.Cancelado)
                );

                // A null or empty item list skips the loop, so only the subtotal is refreshed.
                if (vendaItens != null ? vendaItens.Count > 0 : false)
                {
                    for (var i = 0; i < vendaItens.Count; i++)
                    {
                        var vendaItemTemp = vendaItens[i];

                        if (vendaItemTemp.Cancelado)
                            continue;

                        AtualizarItemVendidoNoGrid(vendaItemTemp.Id.Value, vendaItemTemp.Quantidade, vendaItemTemp.Preco, vendaItemTemp.DescontoValor, vendaItemTemp.PrecoTotal);
                    }
                }
            }
            finally
            {
                AtivarEntradaDeDados();
                MostrarGridCupom();
            }

            AtualizarSubTotalVenda(venda);
        }

        /// <summary>
        /// Returns true only when a consumer was attached to the sale. It returns false without an
        /// opening or without a sale, and sales with delivery control use the delivery-specific
        /// helper. A client chosen in the dialog is rejected with a warning when the helper reports
        /// an error message for items already sold.
        /// </summary>
        private bool IdentificarConsumidor()
        {
            if (!ContemAbertura)
            {
                return false;
            }

            if (Venda == null)
            {
                ShowWarning(MethodBase.GetCurrentMethod(), "Venda inválida ou não iniciada.");
                return false;
            }

            if (VendaBusiness.ContemControleEntrega(Venda))
            {
                return VendaHelper.IdentificarConsumidorControleEntrega(Venda);
            }

            if (!FrmIdentificaConsumidor.IdentificarConsumidorVenda(Venda, out var cliente))
            {
                return false;
            }

            if (VendaHelper.ContemItemVendidoComTabalePrecoPorCliente(Venda, cliente, out var errorMessage))
            {
                ShowWarning(MethodBase.GetCurrentMethod(), errorMessage);
                return false;
            }

            VendaHelper.IdentificarConsumidorVenda(Venda, cliente);

            MostrarMensagemEstadoVendaNaTela();

            // On food-service terminals, once the identification is filled in, the delivery and
            // service-type information is requested as well.
            if (AppConfig.Ambiente.IsTerminalParaFoodService)
            {
                if (Venda != null && VendaHelper.IsVendaIdentificadaPreenchida(Venda))
                {
                    FrmVendaFoodServiceTipoAtendimento.ObterInformacoesControlarEntrega(Venda);
                }
            }

            return true;
        }

        #endregion
    }
}

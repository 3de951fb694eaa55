/*
 * Pushes locally recorded point-of-sale data to a remote service, and wraps one-off remote calls
 * for pre-sales, NF-e, cancellations and table service. The batch senders share one pattern. Each
 * raises a started event, loads pending entities from a business class, serializes them, passes
 * them through Compress and calls a Service method. OnSendDataCompleted then turns a service error
 * into an exception and unzips byte results, and the ids in the reply are marked locally; failures
 * go to OnSyncDataError, and a finished event always follows. EnviarTudo drives the batch senders
 * per register opening, and always sends the opening first. The static IsOcupado flag is shared by
 * every instance and reports whether a send is running.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using Veltatec.Domain.Contracts.Contracts;
using Veltatec.Serialization.Serializable;
using Veltatec.Serialization.Serializers;
using Newtonsoft.Json;
using OpenAC.Net.TEF;
using PelnoDex.PDV.Args;
using PelnoDex.PDV.Business;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.ECF;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Business.Operacoes.Sistema;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Data.Service;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.NFe;
using PelnoDex.PDV.Domain.Entities.Operacao.Pagamento;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Model.Models.Operacoes.Abastecimento;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro;
using PelnoDex.PDV.Model.Models.Operacoes.Financeiro.Vale;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Models.Operacoes.Supervisao;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelnoDex.PDV.Data.Sync
{
    /// <summary>
    /// Extends DataSync. Service, Compress, Configure, OnSyncDataError, PostAsync, PostAsModel,
    /// UrlBase, EmpresaId and GetTimeout are not declared here, so they come from DataSync or its
    /// bases. Every remote call in this class goes through one of them or through PdvApiHelper.
    /// </summary>
    public class SendData : DataSync
    {
        #region :: Properties

        /// <summary>
        /// Static, so one busy flag is shared by all instances. EnviarTudo holds it true for its
        /// whole run. The single-item senders that touch it either save it and restore it, or set
        /// it true and then false.
        /// </summary>
        public static Boolean IsOcupado { get; private set; }
        public static Boolean PordeEnviar { get; set; }

        #endregion

        #region :: Constructors

        /// <summary>
        /// Passes 100000 to Configure through the other constructor before the body runs.
        /// </summary>
        public SendData()
            : this(100000)
        {
            // Because the flag is static, building an instance with this constructor clears it for
            // every instance, including one that is in the middle of a send.
            IsOcupado = false;
        }

        /// <summary>
        /// Configure receives the timeout; this overload leaves IsOcupado untouched.
        /// </summary>
        public SendData(Int32 timeout)
        {
            Configure(timeout);
        }

        /// <summary>
        /// Lets a caller refuse to start work while a send runs. When busy, onOcupado (which may be
        /// null) receives a wait message, and the flag is returned in both cases.
        /// </summary>
        public static bool ChecarSeEstaOcupado(Action<string> onOcupado)
        {
            if (IsOcupado)
            {
                onOcupado?.Invoke("Aguarde o envio de dados atual ser finalizado.");
            }
            return IsOcupado;
        }

        #endregion

        #region :: Events

        /// <summary>
        /// All four events pass the entity being sent as the sender, not this instance. Several
        /// senders pass a new, empty VO of the kind being sent, so handlers can tell the data type
        /// but not which records are involved.
        /// </summary>
        public event EventHandler<SyncDataEventArgs> SendDataStarted;
        public event EventHandler<SyncDataEventArgs> SendDataFinished;
        public event EventHandler<SyncDataEventArgs> SendingData;
        public event EventHandler<SyncDataCompletedEventArgs> SendDataCompleted;

        #endregion

        #region :: Events Handlers

        /// <summary>
        /// Sets the shared flag before the event fires, so SendDataStarted handlers already see the
        /// new value.
        /// </summary>
        private void OnSendDataStarted(PdvEntity entity, Boolean isOcupado)
        {
            IsOcupado = isOcupado;
            OnSendDataStarted(entity);
        }

        private void OnSendDataStarted(PdvEntity entity)
        {
            // Runs at the start of every send, batch or single, for the ManTaskAtendWeb log type.
            // That is the same type EnviarVendas and EnviarCancelamentosVendas use when they log
            // their failures.
            LogBusiness.ApagarLogs(SistemaLogTipoEnum.ManTaskAtendWeb);
            SendDataStarted?.Invoke(entity, new SyncDataEventArgs(entity));
        }

        /// <summary>
        /// Sets the flag before SendDataFinished fires. Callers pass either false or the value they
        /// saved before starting, and passing the saved value keeps an enclosing EnviarTudo run
        /// marked busy.
        /// </summary>
        private void OnSendDataFinished(PdvEntity entity, Boolean isOcupado)
        {
            IsOcupado = isOcupado;
            OnSendDataFinished(entity);
        }

        private void OnSendDataFinished(PdvEntity entity)
        {
            SendDataFinished?.Invoke(entity, new SyncDataEventArgs(entity));
        }

        private void OnSendingData(PdvEntity entity)
        {
            SendingData?.Invoke(entity, new SyncDataEventArgs(entity));
        }

        /// <summary>
        /// Central gate for Service replies. A non-empty Erro throws whatever GetWsException
        /// builds, so code after this call only ever sees replies whose Erro is empty. Callers that
        /// wrap this in a catch turn that throw into a per-item failure.
        /// </summary>
        private void OnSendDataCompleted(WsResult wsResult, PdvEntity entity)
        {
            if (!String.IsNullOrEmpty(wsResult?.Erro))
            {
                throw GetWsException(wsResult, entity);
            }

            // A byte[] Result is replaced in place by its unzipped form, so later ResultAsObject,
            // ResultAsBool and similar reads work on the decoded content. Any other Result is left
            // as it is.
            var zipBytes = wsResult?.Result as byte[];
            if (zipBytes != null)
            {
                wsResult.Result = CompressUtils.UnZip(zipBytes);
            }

            // A null wsResult reports a count of zero.
            SendDataCompleted?.Invoke(entity, new SyncDataCompletedEventArgs(entity, wsResult?.Count ?? 0));
        }

        #endregion

        /// <summary>
        /// Runs a full export. Example with two pending openings, A and B, where A fails to export.
        /// A's dependent data is skipped. B's supplies, sales, cancellations, withdrawals, top-ups,
        /// receipts and calibrations go out, then its closing if due. The method then returns
        /// because the count is over one. With zero or one pending opening, the unscoped pass below
        /// also runs. Exceptions from steps that have no catch of their own leave this method,
        /// after the finally clears IsOcupado.
        /// </summary>
        public void EnviarTudo()
        {
            try
            {
                // Set directly rather than through the events, and cleared in the finally whatever
                // happens.
                IsOcupado = true;

                // Each entry carries the opening id and flags saying whether the opening and the
                // closing were already exported, and whether the register is closed.
                var aberturaEncerramentoNaoExportados = FinanceiroRegistradoraMovimentoBusiness.GetRegistradoraAberturaOuEncerramentoNaoExportados();
                for (var i = 0; i < aberturaEncerramentoNaoExportados.Count; i++)
                {
                    RegistradoraAberturaOuEncerramentoNaoExportado uiRegistradoraAberturaOuEncerramento = aberturaEncerramentoNaoExportados[i];
                    Double registradoraAberturaId = uiRegistradoraAberturaOuEncerramento.RegistradoraAberturaId;

                    // Only an opening not yet exported is sent. The returned flag is stored on the
                    // in-memory entry so that the check just below reads the new state.
                    if (!uiRegistradoraAberturaOuEncerramento.IsAberturaExportada)
                    {
                        uiRegistradoraAberturaOuEncerramento.IsAberturaExportada = EnviarAberturaRegistradora(registradoraAberturaId);
                    }

                    // Data tied to an opening is sent only once the opening itself is exported. If
                    // the opening's export failed, all of its movements are skipped in this run.
                    if (uiRegistradoraAberturaOuEncerramento.IsAberturaExportada)
                    {
                        EnviarSuprimentos(registradoraAberturaId);
                        EnviarVendas(registradoraAberturaId);
                        EnviarCancelamentosVendas(registradoraAberturaId);
                        EnviarSangrias(registradoraAberturaId);
                        EnviarRecargasCelular(registradoraAberturaId);
                        EnviarRecebimentos(registradoraAberturaId);
                        EnviarRecebimentosAtendimentoGourmet(registradoraAberturaId);
                        EnviarAfericoes(registradoraAberturaId);

                        // The closing goes last, after all of the opening's movements, and only
                        // when the register is closed and the closing is still pending.
                        if (uiRegistradoraAberturaOuEncerramento.IsEncerrada && !uiRegistradoraAberturaOuEncerramento.IsEncerramentoExportado)
                        {
                            EnviarEncerramentoRegistradora(registradoraAberturaId);
                        }
                    }
                }

                // With more than one pending opening the run ends here and the unscoped pass does
                // not run in this call. With zero or one it continues.
                if (aberturaEncerramentoNaoExportados.Count > 1)
                {
                    return;
                }
                else
                {
                    // Each call passes a null aberturaId, leaving the choice of records to each
                    // business query.
                    EnviarSuprimentos();
                    EnviarVendas();
                    EnviarCancelamentosVendas();
                    EnviarSangrias();
                    EnviarRecargasCelular();
                    EnviarRecebimentos();
                    EnviarRecebimentosAtendimentoGourmet();
                    EnviarAfericoes();
                }
            }
            finally
            {
                IsOcupado = false;
            }
        }

        /// <summary>
        /// Exports sales in batches until the query returns nothing. After every batch, success or
        /// failure, lastVendaId is set to that batch's sale id and handed back to the query.
        /// Failures are not thrown per batch: every one is logged and the first is kept. After the
        /// loop, that first failure is thrown into the outer catch, so OnSyncDataError sees it
        /// once.
        /// </summary>
        private void EnviarVendas(Double? aberturaId = null)
        {
            // Starts as an empty VO so the events have an entity even when nothing is exported.
            // Each batch then replaces it with its sale.
            var vendaReceber = new VendaVO();
            Exception? firstException = null;

            // Keeps only the first failure for the final throw, but logs every one.
            void RegistrarFalha(Exception exception)
            {
                if (firstException == null) { firstException = exception; }
                LogHelper.GravarLogTask(exception, SistemaLogTipoEnum.ManTaskAtendWeb);
            }

            // Puts a reply that arrived without Erro but cannot be accepted into the same
            // first-failure bookkeeping, as an InvalidOperationException.
            void RegistrarRetornoInvalido(String msg)
            {
                if (firstException == null) { firstException = new InvalidOperationException(msg); }
                LogHelper.GravarLogTask("EnviarVendas", msg, SistemaLogTipoEnum.ManTaskAtendWeb);
            }

            try
            {
                OnSendDataStarted(vendaReceber);

                Double? lastVendaId = null;

                while (true)
                {
                    // Each batch is read as one sale plus related entities, and the cast below
                    // looks only at the first element, so the sale must come first.
                    var vendas = VendaBusiness.GetEntidadesDeVendaParaExportacao(aberturaId, lastVendaId);
                    if (!vendas.Any())
                    {
                        break;
                    }

                    vendaReceber = (vendas.FirstOrDefault() as VendaVO);
                    if (vendaReceber == null)
                    {
                        // Unlike the other per-batch problems, this one leaves the loop at once
                        // and goes straight to OnSyncDataError.
                        throw new InvalidOperationException("Entidades de envio de vendas inválidas.");
                    }

                    WsResult? wsResult;

                    try
                    {
                        OnSendingData(vendaReceber);
                        wsResult = ExportarVenda(vendaReceber, vendas);
                        OnSendDataCompleted(wsResult, vendaReceber);
                    }
                    catch (Exception ex)
                    {
                        // A sale in an audit-error state whose send fails gets the failure
                        // recorded through VendaHelper and is set to Cancelado locally. The
                        // exception is still logged and counted below.
                        if (vendaReceber.Estado.In(VendaEstadoEnum.NFCeErroAuditoria, VendaEstadoEnum.NFeErroAuditoria))
                        {
                            VendaHelper.IncluirFalhaVenda(vendaReceber, ex);
                            VendaBusiness.AlterarEstadoVenda(vendaReceber, VendaEstadoEnum.Cancelado);
                        }

                        RegistrarFalha(ex);
                        // Null means the batch failed, so the reply checks below are skipped and
                        // only the cursor moves.
                        wsResult = null;
                    }

                    if (wsResult != null)
                    {
                        // Erro is empty whenever this point is reached, because
                        // OnSendDataCompleted throws otherwise. The reply therefore needs a string
                        // Result, which ResultAsObject reads as VendaEnviadaResult.
                        if (String.IsNullOrEmpty(wsResult.Erro) && wsResult.Result == null)
                        {
                            RegistrarRetornoInvalido($"Retorno inválido do envio da venda '{vendaReceber.Id}'.");
                        }
                        else if (String.IsNullOrEmpty(wsResult.Erro) && wsResult.Result != null && !(wsResult.Result is String))
                        {
                            RegistrarRetornoInvalido($"Retorno ({wsResult.Result}) inválido do envio da venda '{vendaReceber.Id}'.");
                        }
                        else
                        {
                            // The reply must echo this sale's PDV id. A missing or different id is
                            // logged as an invalid return, and nothing is confirmed locally.
                            var vendaResult = wsResult.ResultAsObject<VendaEnviadaResult>();
                            var vendaPdvId = vendaResult.VendaPdvId;
                            var vendaGestorId = vendaResult.VendaGestorId;

                            if (!vendaPdvId.HasValue)
                            {
                                RegistrarRetornoInvalido($"Retorno inválido do envio da venda '{vendaReceber.Id}'.");
                            }
                            else if (vendaPdvId != vendaReceber.Id)
                            {
                                RegistrarRetornoInvalido($"Retorno ({vendaPdvId}) inválido do envio da venda '{vendaReceber.Id}'.");
                            }
                            else
                            {
                                vendaReceber.IdGestor = vendaGestorId;

                                // Sales already in an authorized NFC-e or NF-e state are confirmed
                                // through ConfirmarEnvioCancelamentoVenda and do not need a gestor
                                // id. Every other sale needs one before ConfirmarEnvioVenda runs.
                                if (vendaReceber.Estado.In(VendaEstadoEnum.NFCeAutorizada, VendaEstadoEnum.NFeAutorizada))
                                {
                                    VendaBusiness.ConfirmarEnvioCancelamentoVenda(vendaReceber);
                                }
                                else if (!vendaGestorId.HasValue)
                                {
                                    RegistrarRetornoInvalido($"Retorno inválido do envio da venda '{vendaReceber.Id}'.");
                                }
                                else
                                {
                                    // Also passes the abastecimento item ids read from the same
                                    // batch, so they are confirmed together with the sale.
                                    VendaBusiness.ConfirmarEnvioVenda(vendaReceber, VendaBusiness.GetVendaItemAbastecimentosIdsDeEntidadesExportadas(vendas));
                                }
                            }
                        }
                    }

                    // Advanced whether or not the batch succeeded, so a sale that keeps failing
                    // does not hold the loop.
                    lastVendaId = vendaReceber.Id;
                }

                // Thrown only after every batch has been tried.
                if (firstException != null)
                {
                    throw firstException;
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, vendaReceber);
            }
            finally
            {
                // Finished fires with the last sale handled, or with the empty VO when there was
                // none. This method never changes IsOcupado.
                OnSendDataFinished(vendaReceber);
            }
        }

        /// <summary>
        /// Exports one sale on demand. Unlike EnviarVendas, it stops at the first problem and hands
        /// it to OnSyncDataError. It sets IsOcupado true on start and false on finish, instead of
        /// restoring the earlier value. A sale without an id throws from .Value inside the try and
        /// is handled the same way.
        /// </summary>
        public void EnviarVenda(VendaVO venda)
        {
            if (venda == null) { return; }

            try
            {
                OnSendDataStarted(venda, true);

                // Reloads the sale with its related entities. The caller's object is then replaced
                // by the first entity returned.
                var vendas = VendaBusiness.GetEntidadesDeVendaParaExportacao(venda.Id!.Value);
                if (!vendas.Any())
                {
                    return;
                }

                venda = vendas.FirstOrDefault() as VendaVO;
                // Nothing is sent while the sale's opening is missing, has no id, or is not yet
                // exported; this is the same rule EnviarTudo applies per opening. The finally
                // still fires the finished event.
                if (venda == null ||
                    venda.RegistradoraAbertura == null ||
                    venda.RegistradoraAbertura.Id == null ||
                    !venda.RegistradoraAbertura.Exportada)
                {
                    return;
                }

                WsResult wsResult;

                try
                {
                    OnSendingData(venda);
                    wsResult = ExportarVenda(venda, vendas);
                    OnSendDataCompleted(wsResult, venda);
                }
                catch (Exception ex)
                {
                    // Same audit-error handling as the batch path, but the exception is rethrown
                    // and ends the send.
                    if (venda.Estado.In(VendaEstadoEnum.NFCeErroAuditoria, VendaEstadoEnum.NFeErroAuditoria))
                    {
                        VendaHelper.IncluirFalhaVenda(venda, ex);
                        VendaBusiness.AlterarEstadoVenda(venda, VendaEstadoEnum.Cancelado);
                    }

                    throw;
                }

                // These checks mirror the reply checks in EnviarVendas, but throw instead of
                // logging. Erro is already known to be empty here.
                if (String.IsNullOrEmpty(wsResult.Erro) && wsResult.Result == null)
                {
                    String msg = $"Retorno inválido do envio da venda '{venda.Id}'.";
                    throw new InvalidOperationException(msg);
                }

                if (String.IsNullOrEmpty(wsResult.Erro) && wsResult.Result != null && !(wsResult.Result is String))
                {
                    String msg = $"Retorno ({wsResult.Result}) inválido do envio da venda '{venda.Id}'.";
                    throw new InvalidOperationException(msg);
                }

                var vendaResult = wsResult.ResultAsObject<VendaEnviadaResult>();
                var vendaPdvId = vendaResult.VendaPdvId;
                var vendaGestorId = vendaResult.VendaGestorId;

                if (!vendaPdvId.HasValue)
                {
                    String msg = $"Retorno inválido do envio da venda '{venda.Id}'.";
                    throw new InvalidOperationException(msg);
                }

                if (vendaPdvId != venda.Id)
                {
                    String msg = $"Retorno ({vendaPdvId}) inválido do envio da venda '{venda.Id}'.";
                    throw new InvalidOperationException(msg);
                }

                // The gestor id is stored on the sale before either confirmation call, even when
                // it is null.
                venda.IdGestor = vendaGestorId;

                if (venda.Estado.In(VendaEstadoEnum.NFCeAutorizada, VendaEstadoEnum.NFeAutorizada))
                {
                    VendaBusiness.ConfirmarEnvioCancelamentoVenda(venda);
                }
                else
                {
                    if (!vendaGestorId.HasValue)
                    {
                        String msg = $"Retorno inválido do envio da venda '{venda.Id}'.";
                        throw new InvalidOperationException(msg);
                    }

                    VendaBusiness.ConfirmarEnvioVenda(venda, VendaBusiness.GetVendaItemAbastecimentosIdsDeEntidadesExportadas(vendas));
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, venda);
            }
            finally
            {
                OnSendDataFinished(venda, false);
            }
        }

        /// <summary>
        /// Picks the endpoint from the first sale, checked in this order. NFCeErroAuditoria goes to
        /// ExportarNFe whatever the type. Next, OrdemServico goes to ExportarOrdemServico. Next,
        /// PreVenda goes to ExportarPreVenda unless it is in NFCeAutorizada or NFeErroAuditoria.
        /// Anything else goes to ExportarVenda. Example: a PreVenda in NFCeAutorizada goes to
        /// ExportarVenda, and one in NFCeErroAuditoria goes to ExportarNFe.
        /// </summary>
        private WsResult ExportarVenda(VendaVO venda, IEnumerable<PdvEntity> vendaCollection)
        {
            // The whole collection is serialized, so the related entities travel with the sale.
            var serialized = Compress<EntitySerializableObjectCollection>(
                EntitySerializer.EntityCollectionSerialize(vendaCollection));

            if (venda.Estado == VendaEstadoEnum.NFCeErroAuditoria)
            {
                return Service.ExportarNFe(serialized);
            }
            else if (venda.Tipo == VendaTipoEnum.OrdemServico)
            {
                return Service.ExportarOrdemServico(serialized);
            }
            else if (venda.Tipo == VendaTipoEnum.PreVenda &&
                     !venda.Estado.In(VendaEstadoEnum.NFCeAutorizada, VendaEstadoEnum.NFeErroAuditoria))
            {
                return Service.ExportarPreVenda(serialized);
            }
            else
            {
                return Service.ExportarVenda(serialized);
            }
        }

        /// <summary>
        /// Sends all pending supplies in one call: those of the given opening, or whatever the
        /// query returns for null. The reply is a list of lançamento ids, and only the listed ids
        /// are set to Importado. An empty set still raises started and finished but makes no call.
        /// </summary>
        private void EnviarSuprimentos(Double? aberturaId = null)
        {
            var entidadeDeSuprimento = new EcfLancamentoNaoFiscalVO();

            try
            {
                OnSendDataStarted(entidadeDeSuprimento);

                var suprimentoCollection = ComprovanteNaoFiscalBusiness.GetEntidadesDeSuprimentoParaExportacao(aberturaId);

                if (suprimentoCollection.Count == 0)
                {
                    return;
                }

                OnSendingData(entidadeDeSuprimento);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(suprimentoCollection));

                var wsResult = Service.ExportarSuprimentos(serialized);

                OnSendDataCompleted(wsResult, entidadeDeSuprimento);

                // Read only after OnSendDataCompleted has unzipped the result; a reply that cannot
                // be read as a list of doubles ends in OnSyncDataError.
                var lancNaoFiscaisExportados = wsResult.ResultAsObject<IList<Double>>();
                foreach (var lancamentoNaoFiscalId in lancNaoFiscaisExportados)
                {
                    ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal(lancamentoNaoFiscalId, OperacaoNaoFiscalEstadoEnum.Importado);
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, entidadeDeSuprimento);
            }
            finally
            {
                OnSendDataFinished(entidadeDeSuprimento);
            }
        }

        /// <summary>
        /// Same flow as EnviarSuprimentos, with the withdrawal query and endpoint. Returned ids are
        /// set to Importado the same way.
        /// </summary>
        private void EnviarSangrias(Double? aberturaId = null)
        {
            var entidadeDeSangria = new EcfLancamentoNaoFiscalVO();

            try
            {
                OnSendDataStarted(entidadeDeSangria);

                var sangriaCollection = ComprovanteNaoFiscalBusiness.GetEntidadesDeSangriaExportParaExportacao(aberturaId);

                if (sangriaCollection.Count == 0)
                {
                    return;
                }

                OnSendingData(entidadeDeSangria);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(sangriaCollection));

                var wsResult = Service.ExportarSangrias(serialized);

                OnSendDataCompleted(wsResult, entidadeDeSangria);

                var lancNaoFiscaisExportados = wsResult.ResultAsObject<IList<Double>>();
                foreach (var lancamentoNaoFiscalId in lancNaoFiscaisExportados)
                {
                    ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal(lancamentoNaoFiscalId, OperacaoNaoFiscalEstadoEnum.Importado);
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, entidadeDeSangria);
            }
            finally
            {
                OnSendDataFinished(entidadeDeSangria);
            }
        }

        /// <summary>
        /// Returns true only when the reply's Result is a boxed Double, which is taken as the
        /// opening's gestor id. An empty query, any other Result, or a failure caught here returns
        /// false, and EnviarTudo then skips that opening's data.
        /// </summary>
        private Boolean EnviarAberturaRegistradora(Double aberturaId)
        {
            var isExportado = false;
            var entidadeDeAbertura = new FinanceiroRegistradoraAberturaVO();

            try
            {
                OnSendDataStarted(entidadeDeAbertura);

                // AppConfig.Abastecimento.IsHabilita is passed to the query along with the opening
                // id.
                var aberturaCollection = FinanceiroRegistradoraMovimentoBusiness
                    .GetGetEntidadesDeAberturaParaExportacao(aberturaId, AppConfig.Abastecimento.IsHabilita);

                if (aberturaCollection.Count == 0)
                {
                    return false;
                }

                OnSendingData(entidadeDeAbertura);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(aberturaCollection));

                var wsResult = Service.ExportarAberturaRegistradora(serialized);
                OnSendDataCompleted(wsResult, entidadeDeAbertura);

                if(wsResult.Result is Double registradoraAberturaGestorId)
                {
                    // The first entity is taken as the opening to confirm. If it is not a
                    // FinanceiroRegistradoraAberturaVO, the cast passes null.
                    var aberturaExportada = aberturaCollection.FirstOrDefault() as FinanceiroRegistradoraAberturaVO;
                    FinanceiroRegistradoraMovimentoBusiness.ConfirmarExportacaoAbertura(aberturaExportada, registradoraAberturaGestorId);
                    isExportado = true;
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, entidadeDeAbertura);
            }
            finally
            {
                OnSendDataFinished(entidadeDeAbertura);
            }

            return isExportado;
        }

        private void EnviarEncerramentoRegistradora(Double aberturaId)
        {
            var encerramentoReceber = new FinanceiroRegistradoraEncerramentoVO();

            try
            {
                OnSendDataStarted(encerramentoReceber);

                var encerramentoCollection = FinanceiroRegistradoraMovimentoBusiness
                    .GetEntidadesDeEncerramentoParaExportacao(aberturaId, AppConfig.Abastecimento.IsHabilita);

                if (encerramentoCollection.Count == 0)
                {
                    return;
                }

                OnSendingData(encerramentoReceber);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer
                    .EntityCollectionSerialize(encerramentoCollection));

                var wsResult = Service.ExportarEncerramentoRegistradora(serialized);
                OnSendDataCompleted(wsResult, encerramentoReceber);

                if (wsResult.Result != null)
                {
                    FinanceiroRegistradoraMovimentoBusiness.ConfirmarExportacaoEncerramento(Convert.ToDouble(wsResult.Result));
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, encerramentoReceber);
            }
            finally
            {
                OnSendDataFinished(encerramentoReceber);
            }
        }

        /// <summary>
        /// Sends one receipt as a single set: the lançamento, its settled titles and its payments.
        /// It saves IsOcupado and restores it in the finally, so a call made inside EnviarTudo
        /// keeps the run marked busy, while a standalone call that started at false ends at false.
        /// Returns the gestor id read from the reply, or null when the opening is not exported or
        /// no id was read.
        /// </summary>
        public Double? EnviarRecebimentos(
            EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, 
            IList<OperacaoPagamentoGenericVO> operacaoPagamentoList,
            Boolean isConfirmarEnvio,
            IList<FinanceiroContasReceberBaixaVO> tituloBaixadoCollection)
        {
            Double? recebimentoGestorId = null;
            var isOcupadoAnterior = IsOcupado;

            try
            {
                // The started event fires before the null check, so handlers must accept a null
                // entity. The null then throws into the catch.
                OnSendDataStarted(lancamentoNaoFiscal, true);

                if (lancamentoNaoFiscal == null)
                {
                    throw new ArgumentNullException(nameof(lancamentoNaoFiscal));
                }

                var abertura = lancamentoNaoFiscal.Abertura;
                if (abertura == null || abertura.Id == null)
                {
                    throw new InvalidOperationException($"Abertura referente ao lançamento '{lancamentoNaoFiscal.Id}' está inválida.");
                }

                // A receipt whose opening is not yet exported is not sent; the method returns null
                // without a remote call.
                if (!lancamentoNaoFiscal.Abertura.Exportada)
                {
                    return null;
                }

                var operacao = lancamentoNaoFiscal.Operacao;
                if (operacao == null || operacao.Id == null)
                {
                    throw new InvalidOperationException($"Operação referente ao lançamento '{lancamentoNaoFiscal.Id}' está inválida.");
                }

                // At least one settled title is required; an empty list is treated as an error,
                // not as nothing to do.
                if (tituloBaixadoCollection.Count == 0)
                {
                    throw new InvalidOperationException($"Título(s) baixado(s) referente ao lançamento '{lancamentoNaoFiscal.Id}' está(ão) inválido(s).");
                }

                // A HashSet, so an entity appearing in more than one list is serialized once, as
                // decided by the set's equality check.
                var entidadeDeRecebimento = new HashSet<PdvEntity>();

                entidadeDeRecebimento.Add(lancamentoNaoFiscal);

                foreach (var tituloBaixado in tituloBaixadoCollection)
                {
                    entidadeDeRecebimento.Add(tituloBaixado);
                }

                foreach (var operacaoPagamentoGeneric in operacaoPagamentoList)
                {
                    entidadeDeRecebimento.Add(operacaoPagamentoGeneric);
                }

                OnSendingData(lancamentoNaoFiscal);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(entidadeDeRecebimento));

                var wsResult = Service.ExportarRecebimentos(serialized);

                OnSendDataCompleted(wsResult, lancamentoNaoFiscal);

                // A non-empty Mensagem counts as a failure even though Erro was empty, and nothing
                // is confirmed locally.
                if (!String.IsNullOrEmpty(wsResult.Mensagem))
                {
                    throw new InvalidOperationException(wsResult.Mensagem);
                }

                if (wsResult.Result != null)
                {
                    var exportarRecebimentoResult = wsResult.ResultAsObject<ExportarRecebimentoResult>();
                    // Assigned before the confirmation runs, so a failure in
                    // ConfirmarEnvioRecebimento still leaves this id as the return value.
                    recebimentoGestorId = exportarRecebimentoResult.RecebimentoGestorId;

                    // Local confirmation needs both isConfirmarEnvio and a reply naming this same
                    // lançamento. Otherwise only the gestor id is returned.
                    if (isConfirmarEnvio && exportarRecebimentoResult.LancamentoNaoFiscalId == lancamentoNaoFiscal.Id)
                    {
                        FinanceiroContasReceberBusiness.ConfirmarEnvioRecebimento(lancamentoNaoFiscal, recebimentoGestorId);
                    }
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, lancamentoNaoFiscal);
            }
            finally
            {
                OnSendDataFinished(lancamentoNaoFiscal, isOcupadoAnterior);
            }

            return recebimentoGestorId;
        }

        /// <summary>
        /// When receipts are enabled, sends every pending title receipt one at a time, each with
        /// its operation's payments and settled titles, and confirms each locally. Each receipt
        /// must have an operation with an id, because .Value here runs outside any catch. Each
        /// single send catches its own errors and passes them to OnSyncDataError.
        /// </summary>
        public void EnviarRecebimentos(Double? aberturaId = null)
        {
            if (!AppConfig.Recebimento.IsHabilita)
            {
                return;
            }

            var recebimentoCollection = ComprovanteNaoFiscalBusiness
                                        .GetEntidadesDeRecebimentoTituloParaExportacao(aberturaId);

            if (recebimentoCollection.Count == 0)
            {
                return;
            }

            foreach (var recebimento in recebimentoCollection)
            {
                var operacaoPagamentoCollection = OperacaoBusiness
                    .GetOperacaoPagamentoCollection(recebimento.Operacao!.Id!.Value);

                var titulosBaixados = FinanceiroContasReceberBusiness
                    .GetTituloBaixadoCollection(recebimento.Operacao!.Id!.Value);

                EnviarRecebimentos(recebimento, operacaoPagamentoCollection, true, titulosBaixados);
            }
        }

        /// <summary>
        /// Sends a receipt cancellation: the lançamento plus its settled titles. When the reply's
        /// Result converts to this lançamento's id, the local receipt is cancelled with
        /// CancelarRecebimentoTitulo; any other id changes nothing. Sets IsOcupado true and then
        /// false instead of restoring the earlier value.
        /// </summary>
        public void CancelarRecebimentos(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal)
        {
            try
            {
                OnSendDataStarted(lancamentoNaoFiscal, true);

                if (lancamentoNaoFiscal == null)
                {
                    throw new ArgumentNullException(nameof(lancamentoNaoFiscal));
                }

                var operacao = lancamentoNaoFiscal.Operacao;
                if (operacao == null || operacao.Id == null)
                {
                    throw new InvalidOperationException($"Operação referente ao lançamento '{lancamentoNaoFiscal.Id}' está inválida.");
                }

                var entidadeDeRecebimento = new HashSet<PdvEntity>();
                entidadeDeRecebimento.Add(lancamentoNaoFiscal);

                // Titles are loaded here by operation id, unlike EnviarRecebimentos, which
                // receives them from the caller.
                var pag = FinanceiroContasReceberBusiness
                        .GetTituloBaixadoCollection(lancamentoNaoFiscal.Operacao.Id!.Value);

                foreach (var tituloBaixado in pag)
                {
                    entidadeDeRecebimento.Add(tituloBaixado);
                }

                OnSendingData(lancamentoNaoFiscal);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(entidadeDeRecebimento));

                var wsResult = Service.CancelarRecebimentos(serialized);

                OnSendDataCompleted(wsResult, lancamentoNaoFiscal);

                if (wsResult.Result != null)
                {
                    var lancamentoNaoFiscalId = Convert.ToDouble(wsResult.Result);
                    
                    if (lancamentoNaoFiscalId == lancamentoNaoFiscal.Id)
                    {
                        ComprovanteNaoFiscalBusiness.CancelarRecebimentoTitulo(lancamentoNaoFiscal);
                    }
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, lancamentoNaoFiscal);
            }
            finally
            {
                OnSendDataFinished(lancamentoNaoFiscal, false);
            }
        }

        /// <summary>
        /// Sends one mobile top-up with its payments, after the same opening checks as
        /// EnviarRecebimentos, and restores the earlier busy flag at the end. When the reply's
        /// Result converts to this lançamento's id, the lançamento is set to Importado.
        /// </summary>
        private void EnviarRecargaCelular(EcfLancamentoNaoFiscalVO lancamentoNaoFiscal, IList<OperacaoPagamentoGenericVO> operacaoPagamentoList)
        {
            var isOcupadoAnterior = IsOcupado;
            try
            {
                OnSendDataStarted(lancamentoNaoFiscal, true);

                if (lancamentoNaoFiscal == null)
                {
                    throw new ArgumentNullException(nameof(lancamentoNaoFiscal));
                }

                var abertura = lancamentoNaoFiscal.Abertura;
                if (abertura == null || abertura.Id == null)
                {
                    throw new InvalidOperationException($"Abertura referente ao lançamento '{lancamentoNaoFiscal.Id}' está inválida.");
                }

                if (!lancamentoNaoFiscal.Abertura.Exportada)
                {
                    return;
                }

                var entidadeDeRecebimento = new HashSet<PdvEntity>();

                entidadeDeRecebimento.Add(lancamentoNaoFiscal);

                foreach (var operacaoPagamentoGeneric in operacaoPagamentoList)
                {
                    entidadeDeRecebimento.Add(operacaoPagamentoGeneric);
                }

                OnSendingData(lancamentoNaoFiscal);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(entidadeDeRecebimento));

                var wsResult = Service.ExportarRecargaCelular(serialized);

                OnSendDataCompleted(wsResult, lancamentoNaoFiscal);

                if (wsResult.Result != null)
                {
                    var lancamentoNaoFiscalId = Convert.ToDouble(wsResult.Result);
                    if (lancamentoNaoFiscalId == lancamentoNaoFiscal.Id)
                    {
                        ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal(lancamentoNaoFiscalId, OperacaoNaoFiscalEstadoEnum.Importado);
                    }
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, lancamentoNaoFiscal);
            }
            finally
            {
                OnSendDataFinished(lancamentoNaoFiscal, isOcupadoAnterior);
            }
        }

        /// <summary>
        /// Runs only when the configured TEF type is RecargaCelular. Each pending top-up must have
        /// an operation with an id, because .Value here runs outside any catch.
        /// </summary>
        private void EnviarRecargasCelular(Double? aberturaId = null)
        {
            if (AppConfig.Tef.Tipo != TEFTipo.RecargaCelular)
                return;

            var recargaCelularCollection = ComprovanteNaoFiscalBusiness
                                        .GetEntidadesDeRecargaCelularParaExportacao(aberturaId);

            if (recargaCelularCollection.Count == 0)
            {
                return;
            }

            foreach (var recargaCelular in recargaCelularCollection)
            {
                var operacaoPagamentoCollection = OperacaoBusiness
                    .GetOperacaoPagamentoCollection(recargaCelular.Operacao!.Id!.Value);

                EnviarRecargaCelular(recargaCelular, operacaoPagamentoCollection);
            }
        }

        /// <summary>
        /// Looks up the register movement and the table-service payment by the operation id, then
        /// delegates to the public overload. These checks and lookups run before any try in this
        /// class, so their exceptions reach the caller and also leave the loop in
        /// EnviarRecebimentosAtendimentoGourmet.
        /// </summary>
        private void EnviarRecebimentoAtendimentoGourmet(
            EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
            IList<OperacaoPagamentoGenericVO> operacaoPagamentoList,
            Boolean isConfirmarEnvio)
        {
            if (lancamentoNaoFiscal == null)
            {
                throw new ArgumentNullException(nameof(lancamentoNaoFiscal));
            }

            var operacao = lancamentoNaoFiscal.Operacao;
            if (operacao == null || operacao.Id == null)
            {
                throw new InvalidOperationException($"Operação referente ao lançamento '{lancamentoNaoFiscal.Id}' está inválida.");
            }

            var operacaoId = operacao.Id!.Value;

            var movimentacao = FinanceiroRegistradoraMovimentoBusiness.GetMovimentacaoPorOperacaoId(operacaoId);
            var atendimentoPagamento = AtendimentoGourmetBusiness.GetPagamentoAtendimento(operacaoId);

            EnviarRecebimentoAtendimentoGourmet(lancamentoNaoFiscal, operacaoPagamentoList, movimentacao, atendimentoPagamento, isConfirmarEnvio);
        }

        /// <summary>
        /// Sends one table-service receipt with its payments, the movement's opening and the
        /// payment record, then restores the earlier busy flag. Example cases: movimentacao null
        /// sends without an opening; an exported opening sends with it; an opening with an id that
        /// is not yet exported makes no call and returns null.
        /// </summary>
        public Double? EnviarRecebimentoAtendimentoGourmet(
            EcfLancamentoNaoFiscalVO lancamentoNaoFiscal,
            IList<OperacaoPagamentoGenericVO> operacaoPagamentoList,
            FinanceiroRegistradoraMovimentacaoVO movimentacao,
            AtendimentoPagamentoVO atendimentoPagamento,
            Boolean isConfirmarEnvio)
        {
            Double? recebimentoGestorId = null;
            var isOcupadoAnterior = IsOcupado;

            try
            {
                OnSendDataStarted(lancamentoNaoFiscal, true);

                if (atendimentoPagamento == null)
                {
                    throw new ArgumentNullException(nameof(atendimentoPagamento));
                }

                // Sends unless the movement has an opening with an id that is not yet exported; a
                // movement or opening that is null does not block the send.
                if (!(movimentacao?.Abertura?.Id != null && !movimentacao.Abertura.Exportada))
                {
                    var entidadeDeRecebimento = new HashSet<PdvEntity>();

                    entidadeDeRecebimento.Add(lancamentoNaoFiscal);

                    foreach (var operacaoPagamentoGeneric in operacaoPagamentoList)
                    {
                        entidadeDeRecebimento.Add(operacaoPagamentoGeneric);
                    }
                    if (movimentacao != null)
                    {
                        entidadeDeRecebimento.Add(movimentacao.Abertura!);
                    }

                    entidadeDeRecebimento.Add(atendimentoPagamento);

                    OnSendingData(lancamentoNaoFiscal);

                    var serialized = Compress<EntitySerializableObjectCollection>(
                        EntitySerializer.EntityCollectionSerialize(entidadeDeRecebimento));

                    var wsResult = Service.ExportarRecebimentosAtendimentoGourmet(serialized);

                    OnSendDataCompleted(wsResult, lancamentoNaoFiscal);

                    if (!String.IsNullOrEmpty(wsResult.Mensagem))
                    {
                        throw new InvalidOperationException(wsResult.Mensagem);
                    }

                    if (wsResult.Result != null)
                    {
                        var exportarRecebimentoResult = wsResult.ResultAsObject<ExportarRecebimentoResult>();
                        recebimentoGestorId = exportarRecebimentoResult.RecebimentoGestorId;

                        // Confirmation here sets the lançamento to Importado, unlike the
                        // title-receipt path, which calls ConfirmarEnvioRecebimento.
                        if (isConfirmarEnvio && exportarRecebimentoResult.LancamentoNaoFiscalId == lancamentoNaoFiscal.Id)
                        {
                            ComprovanteNaoFiscalBusiness.AlterarEstadoLancamentoNaoFiscal(lancamentoNaoFiscal.Id!.Value, OperacaoNaoFiscalEstadoEnum.Importado);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, lancamentoNaoFiscal);
            }
            finally
            {
                OnSendDataFinished(lancamentoNaoFiscal, isOcupadoAnterior);
            }

            return recebimentoGestorId;
        }

        /// <summary>
        /// Gated on the restaurant setting. Sends each pending table-service receipt with its
        /// payments and asks for local confirmation.
        /// </summary>
        private void EnviarRecebimentosAtendimentoGourmet(Double? aberturaId = null)
        {
            if (!AppConfig.Restaurante.IsHabilita)
            {
                return;
            }

            var recebimentoCollection = ComprovanteNaoFiscalBusiness
                                        .GetEntidadesDeRecebimentoAtendimentoParaExportacao(aberturaId);

            if (recebimentoCollection.Count == 0)
            {
                return;
            }

            foreach (var recebimento in recebimentoCollection)
            {
                var operacaoPagamentoCollection = OperacaoBusiness
                    .GetOperacaoPagamentoCollection(recebimento.Operacao!.Id!.Value);

                EnviarRecebimentoAtendimentoGourmet(recebimento, operacaoPagamentoCollection, true);
            }
        }

        /// <summary>
        /// Sends calibration refuelings in one call. Each id in the reply is set to
        /// AbastecimentoEstadoEnum.Afericao locally. An empty list raises started and finished with
        /// no remote call.
        /// </summary>
        private void EnviarAfericoes(IList<AbastecimentoVO> abastecimentoCollection)
        {
            var afericao = new AbastecimentoVO();

            try
            {
                OnSendDataStarted(afericao);

                if (abastecimentoCollection.Count == 0)
                {
                    return;
                }

                OnSendingData(afericao);

                var serialized = Compress<EntitySerializableObjectCollection>(
                    EntitySerializer.EntityCollectionSerialize(abastecimentoCollection));

                var wsResult = Service.ExportarAfericoes(serialized);

                OnSendDataCompleted(wsResult, afericao);

                var afericoesExportadas = wsResult.ResultAsObject<IList<Double>>();
                foreach (var abastecimentoId in afericoesExportadas)
                {
                    AbastecimentoBusiness.AlterarEstadoAbastecimento(abastecimentoId, AbastecimentoEstadoEnum.Afericao);
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, afericao);
            }
            finally
            {
                OnSendDataFinished(afericao);
            }
        }

        /// <summary>
        /// Batch entry, gated on the abastecimento setting. Calls with no argument or with a double
        /// opening id resolve to this overload, not to the list overload.
        /// </summary>
        private void EnviarAfericoes(Double? aberturaId = null)
        {
            if (!AppConfig.Abastecimento.IsHabilita)
            {
                return;
            }

            var afericaoCollection = AbastecimentoBusiness.GetEntidadesDeAfericaoParaExportacao(aberturaId);

            EnviarAfericoes(afericaoCollection);
        }

        /// <summary>
        /// Sends one calibration built from the temporary record, wrapped in a one-element array.
        /// This path does not check the abastecimento setting.
        /// </summary>
        public void EnviarAfericao(AbastecimentoTempVO abastecimentoTemp)
        {
            var afericaoCollection = new []{ AbastecimentoBusiness.GetEntidadeDeAfericaoParaExportacao(abastecimentoTemp) };

            EnviarAfericoes(afericaoCollection);
        }

        /// <summary>
        /// Sends the DTO through Compress and only checks the reply with CheckResult; nothing is
        /// read back.
        /// </summary>
        public void BloquearDesbloquearAbastecimento(AbastecimentoDto abastecimentoDto)
        {
            var data = Compress<AbastecimentoDto>(abastecimentoDto);
            Service.BloquearDesbloquearAbastecimento(data).CheckResult();
        }

        /// <summary>
        /// Posts the list to the relative route operador/gerarCarga. No events fire and IsOcupado
        /// is not touched.
        /// </summary>
        public async Task GerarCargaOperadorAsync(IList<OperadorCarga> operadorCargaList)
        {
            await PostAsync("operador/gerarCarga", operadorCargaList);
        }

        /// <summary>
        /// Returns the reply's result read with ResultAsDouble.
        /// </summary>
        public Double IniciarPreVenda(PreVendaIncluisao preVendaInclusao)
        {
            var data = Compress<PreVendaIncluisao>(preVendaInclusao);
            return Service.IniciarPreVenda(data).ResultAsDouble();
        }

        /// <summary>
        /// Sends one CFOP id, picked from the sale's items, together with the serialized sale, and
        /// reads the reply as NFeIniciadaResult.
        /// </summary>
        public NFeIniciadaResult IniciarNFe(VendaVO venda)
        {
            var cfopId = VendaBusiness.GetAnyCfopIdFromVendaItens(venda);
            var serialized = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(venda));
            var wsResult = Service.IniciarNFe(cfopId, serialized);

            return wsResult.ResultAsObject<NFeIniciadaResult>();
        }

        /// <summary>
        /// Does nothing unless the sale has a model, a series and a number; those three values are
        /// the only data sent.
        /// </summary>
        public void AbandonarNFe(VendaVO venda)
        {
            if (venda == null || String.IsNullOrEmpty(venda.Modelo) ||
               String.IsNullOrEmpty(venda.Serie) || venda.NumeroNf == null) { return; }

            Service.AbandonarNFe(venda.Modelo, venda.Serie, venda.NumeroNf).CheckResult();
        }

        /// <summary>
        /// Exports cancelled sales with the same cursor loop and first-failure bookkeeping as
        /// EnviarVendas, with these differences. A first element that is not a VendaVO ends the
        /// loop instead of throwing. There is no audit-state handling. Service orders go to
        /// CancelarOrdemServico. A reply without a gestor id confirms nothing but records no
        /// failure.
        /// </summary>
        private void EnviarCancelamentosVendas(Double? aberturaId = null)
        {
            var vendaReceber = new VendaVO();
            Exception? firstException = null;

            void RegistrarFalha(Exception exception)
            {
                if (firstException == null) { firstException = exception; }
                LogHelper.GravarLogTask(exception, SistemaLogTipoEnum.ManTaskAtendWeb);
            }

            void RegistrarRetornoInvalido(String msg)
            {
                if (firstException == null) { firstException = new InvalidOperationException(msg); }
                LogHelper.GravarLogTask("EnviarCancelamentosVendas", msg, SistemaLogTipoEnum.ManTaskAtendWeb);
            }

            try
            {
                OnSendDataStarted(vendaReceber);
                Double? lastVendaId = null;

                while (true)
                {
                    var vendaCollection = VendaBusiness.GetEntidadesDeVendasCanceladasParaExportacao(aberturaId, lastVendaId);
                    if (!vendaCollection.Any())
                    {
                        break;
                    }

                    vendaReceber = (vendaCollection.FirstOrDefault() as VendaVO);
                    // A batch whose first element is not a VendaVO leaves the loop quietly, and
                    // earlier failures are still thrown after it.
                    if (vendaReceber == null) { break; }

                    WsResult? wsResult;

                    try
                    {
                        OnSendingData(vendaReceber);

                        var serialized = Compress<EntitySerializableObjectCollection>(
                            EntitySerializer.EntityCollectionSerialize(vendaCollection));

                        if (vendaReceber.Tipo == VendaTipoEnum.OrdemServico)
                        {
                            wsResult = Service.CancelarOrdemServico(serialized);
                        }
                        else
                        {
                            wsResult = Service.CancelarVenda(serialized);
                        }

                        OnSendDataCompleted(wsResult, vendaReceber);
                    }
                    catch (Exception ex)
                    {
                        RegistrarFalha(ex);
                        wsResult = null;
                    }

                    if (wsResult != null)
                    {
                        // Only a non-string Result is rejected up front; a null Result goes on to
                        // ResultAsObject.
                        if (String.IsNullOrEmpty(wsResult.Erro) && wsResult.Result != null && !(wsResult.Result is String))
                        {
                            RegistrarRetornoInvalido($"Retorno ({wsResult.Result}) inválido do envio do cancelamento da venda '{vendaReceber.Id}'.");
                        }
                        else
                        {
                            var vendaResult = wsResult.ResultAsObject<VendaEnviadaResult>();
                            var vendaIdPdv = vendaResult.VendaPdvId;
                            if (!vendaIdPdv.HasValue)
                            {
                                RegistrarRetornoInvalido($"Retorno inválido do envio do cancelamento da venda '{vendaReceber.Id}'.");
                            }
                            else if (vendaIdPdv != vendaReceber.Id)
                            {
                                RegistrarRetornoInvalido($"Retorno ({vendaIdPdv}) inválido do envio do cancelamento da venda '{vendaReceber.Id}'.");
                            }
                            else
                            {
                                var vendaGestorId = vendaResult.VendaGestorId;
                                if (vendaGestorId.HasValue)
                                {
                                    vendaReceber.IdGestor = vendaResult.VendaGestorId;
                                    VendaBusiness.ConfirmarEnvioCancelamentoVenda(vendaReceber);
                                }
                            }
                        }
                    }

                    lastVendaId = vendaReceber.Id;
                }

                if (firstException != null)
                {
                    throw firstException;
                }
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex, vendaReceber);
            }
            finally
            {
                OnSendDataFinished(vendaReceber);
            }
        }

        /// <summary>
        /// Cancels one sale remotely and reports the outcome instead of throwing. Any exception,
        /// including the null check, comes back as (false, ex), and OnSyncDataError is not used. A
        /// reply with a missing or different PDV id returns false with an
        /// InvalidOperationException. A matching reply without a gestor id still returns (true,
        /// null) but confirms nothing locally. IsOcupado is set true, then false.
        /// </summary>
        public (Boolean IsSucesso, Exception? Ex) CancelarVenda(VendaVO venda, NfeVO? nfe)
        {
            try
            {
                OnSendDataStarted(venda, true);

                if (venda == null)
                {
                    throw new ArgumentNullException(nameof(venda));
                }

                // The NF-e, when given, travels in the same set as the sale.
                var vendaCollection = new HashSet<PdvEntity> { venda };
                if (nfe != null)
                {
                    vendaCollection.Add(nfe);
                }

                OnSendingData(venda);

                WsResult wsResult;
                if (venda.Tipo == VendaTipoEnum.OrdemServico)
                {
                    wsResult = Service.CancelarOrdemServico(Compress<EntitySerializableObjectCollection>(
                            EntitySerializer.EntityCollectionSerialize(vendaCollection)));
                }
                else
                {
                    wsResult = Service.CancelarVenda(Compress<EntitySerializableObjectCollection>(
                            EntitySerializer.EntityCollectionSerialize(vendaCollection)));
                }

                OnSendDataCompleted(wsResult, venda);

                // OnSendDataCompleted has already thrown for a non-empty Erro, so this reads only
                // replies without one.
                var vendaResult = wsResult.ResultAsObject<VendaEnviadaResult>();
                var vendaPdvId = vendaResult.VendaPdvId;
                if (!vendaPdvId.HasValue)
                {
                    String msg = $"Retorno inválido do envio do cancelamento da venda '{venda.Id}'.";
                    return (false, new InvalidOperationException(msg));
                }

                if (vendaPdvId.Value != venda.Id)
                {
                    String msg = $"Retorno ({vendaPdvId}) inválido do envio do cancelamento da venda '{venda.Id}'.";
                    return (false, new InvalidOperationException(msg));
                }

                var vendaGestorId = vendaResult.VendaGestorId;
                if (vendaGestorId != null)
                {
                    venda.IdGestor = vendaResult.VendaGestorId;
                    VendaBusiness.ConfirmarEnvioCancelamentoVenda(venda);
                }

                return (true, null);
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
            finally
            {
                OnSendDataFinished(venda, false);
            }
        }

        /// <summary>
        /// Asks whether the sale can be cancelled, choosing the service-order endpoint by type. On
        /// a normal reply Ex is never null: it wraps the service's Mensagem whatever the boolean,
        /// so callers read the message from it. Only a thrown exception, including a null sale,
        /// yields (false, that exception). No events fire and the busy flag is not touched.
        /// </summary>
        public (Boolean IsPodeCancelar, Exception? Ex) ChecarSePodeCancelarVenda(VendaVO venda)
        {
            try
            {
                WsResult wsResult;
                if (venda.Tipo == VendaTipoEnum.OrdemServico)
                {
                    wsResult = Service.ChecarSePodeCancelarOrdemServico(Compress<EntitySerializableObject>(
                        EntitySerializer.EntitySerialize(venda)));
                }
                else
                {
                    wsResult = Service.ChecarSePodeCancelarVenda(Compress<EntitySerializableObject>(
                        EntitySerializer.EntitySerialize(venda)));
                }

                var resultAsBool = wsResult.ResultAsBool();
                // The ! does not guard against null; a null Mensagem is simply passed to the
                // exception constructor.
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, new InvalidOperationException(mensagem));
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
        }

        /// <summary>
        /// Same reply shape as ChecarSePodeCancelarVenda. The list is cast to Double[], not copied,
        /// so only an actual array works; a List&lt;Double&gt; makes the cast throw and comes back
        /// as (false, ex).
        /// </summary>
        public (Boolean IsPodeCancelar, Exception? Ex) ChecarSePodeCancelarPreVendas(IList<Double> preVendaIds)
        {
            try
            {
                var wsResult = Service.ChecarSePodeCancelarPreVendas((Double[])preVendaIds);

                var resultAsBool = wsResult.ResultAsBool();
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, new InvalidOperationException(mensagem));
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
        }

        /// <summary>
        /// Requires the pre-sale to have an id; the reply is only checked with CheckResult.
        /// </summary>
        public void CancelarPreVenda(
            AtendimentoTempVO preVenda, 
            Double operadorId, 
            String motivo)
        {
            Service.CancelarPreVenda(preVenda.Id!.Value, operadorId, motivo).CheckResult();
        }

        /// <summary>
        /// Sends both ids as they are; the reply is only checked with CheckResult.
        /// </summary>
        public void RetornarPreVendaParaBalcao(Double preVendaId, Double operadorId)
        {
            Service.RetornarPreVendaParaBalcao(preVendaId, operadorId).CheckResult();
        }

        /// <summary>
        /// Same pattern and reply shape as ChecarSePodeCancelarVenda, using the resend endpoints.
        /// </summary>
        public (Boolean IsPodeReenviar, Exception? Ex) ChecarSePodeReenviarVenda(VendaVO venda)
        {
            try
            {
                WsResult wsResult;
                if (venda.Tipo == VendaTipoEnum.OrdemServico)
                {
                    wsResult = Service.ChecarSePodeReenviarOrdemServico(Compress<EntitySerializableObject>(
                        EntitySerializer.EntitySerialize(venda)));
                }
                else
                {
                    wsResult = Service.ChecarSePodeReenviarVenda(Compress<EntitySerializableObject>(
                        EntitySerializer.EntitySerialize(venda)));
                }

                var resultAsBool = wsResult.ResultAsBool();
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, new InvalidOperationException(mensagem));
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
        }

        /// <summary>
        /// Returns the reply read as Int32.
        /// </summary>
        public int GerarChamadaSenhaAtendimento(VendaVO venda)
        {
            var serialized = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(venda));
            return Service.GerarChamadaSenhaAtendimento(serialized).ResultAsInt32();
        }

        /// <summary>
        /// Sends the serialized sale with the control id and both amounts, and reads the reply as
        /// ValeInclusaoResponse.
        /// </summary>
        public ValeInclusaoResponse GerarVale(VendaVO venda, String controleId, Decimal valorVale, Decimal valorOrigem)
        {
            var serialized = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(venda));
            var wsResult = Service.GerarVale(serialized, controleId, valorVale, valorOrigem);
            return wsResult.ResultAsObject<ValeInclusaoResponse>();
        }

        /// <summary>
        /// Sends the current operator's last closed opening, as returned by the local query.
        /// Returns the service's answer with its Mensagem wrapped in an exception, as in
        /// ChecarSePodeCancelarVenda. Any failure, including one in the local query, gives (false,
        /// ex).
        /// </summary>
        public (Boolean IsPodeEfetuarAberturaRegistradora, Exception? Ex) ChecarSePodeEfetuarAberturaRegistradora()
        {
            try
            {
                var registradoraAbertura = FinanceiroRegistradoraMovimentoBusiness.GetUltimaAberturaEncerradaPorOperador(AppConfig.Ambiente.Operador);
                var serialized = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(registradoraAbertura));

                var wsResult = Service.ChecarSePodeEfetuarAberturaRegistradora(serialized);

                var resultAsBool = wsResult.ResultAsBool();
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, new InvalidOperationException(mensagem));
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
        }

        /// <summary>
        /// Returns the message text itself rather than an exception. The two ids are null because
        /// the order data is sent instead. ChecarSePodeEnviarAtendimentoGourmetPedido below calls
        /// the same endpoint with ids and no data.
        /// </summary>
        public (Boolean IsPodeEfetuarAtendimentoGourmetPedido, String? Mensagem) ChecarSePodeEfetuarAtendimentoGourmetPedido(AtendimentoMesaItemInclusao atendimentoMesaInclusao)
        {
            try
            {
                var data = Compress<AtendimentoMesaItemInclusao>(atendimentoMesaInclusao);
                var wsResult = Service.ChecarSePodeEnviarAtendimentoGourmetPedido(null, null, data);

                var resultAsBool = wsResult.ResultAsBool();
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, mensagem);
            }
            catch (Exception ex)
            {
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Sends a new table-service order and hands the reply to a ReceiveData instance, keyed by
        /// the comanda id. The order must carry AtendimentoMesa.ComandaId. Errors that ReceiveData
        /// reports through SyncDataError are thrown by GetReceive's handler, reach this catch, and
        /// go to OnSyncDataError without an entity.
        /// </summary>
        public void EfetuarAtendimentoGourmetPedido(AtendimentoMesaItemInclusao atendimentoMesaInclusao)
        {
            var entidadeDeReceber = new AtendimentoTempVO();
            
            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var data = Compress<AtendimentoMesaItemInclusao>(atendimentoMesaInclusao);

                var wsResult = Service.EfetuarAtendimentoGourmetPedido(data);

                GetReceive().OnReceberAtendimentoGourmetPorComandaIdCompleted(wsResult, atendimentoMesaInclusao.AtendimentoMesa.ComandaId!.Value);
            }
            catch(Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// Uses the endpoint in id mode, with no order data. The reply shape matches
        /// ChecarSePodeCancelarVenda.
        /// </summary>
        public (Boolean IsPodeEnviarAtendimentoGourmetPedido, Exception? Ex) ChecarSePodeEnviarAtendimentoGourmetPedido(Double atendimentoId, Double atendimentoMesaPedidoId)
        {
            try
            {
                var wsResult = Service.ChecarSePodeEnviarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId, null);

                var resultAsBool = wsResult.ResultAsBool();
                var mensagem = wsResult.Mensagem!;

                return (resultAsBool, new InvalidOperationException(mensagem));
            }
            catch (Exception ex)
            {
                return (false, ex);
            }
        }

        /// <summary>
        /// Sends an existing order by id and lets ReceiveData process the reply for that
        /// atendimento. The comanda and atendimento methods below repeat this started / ReceiveData
        /// / error / finished pattern. They differ only in the Service call and in whether the
        /// reply is keyed by atendimento id or by comanda id.
        /// </summary>
        public void EnviarAtendimentoGourmetPedido(Double atendimentoId, Double atendimentoMesaPedidoId, Boolean isGerarImpressoes, Boolean isGerarChamadaSenha)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.EnviarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId, isGerarImpressoes, isGerarChamadaSenha);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// The reply is processed for the same atendimento id.
        /// </summary>
        public void CancelarAtendimentoGourmetPedido(Double atendimentoId, Double atendimentoMesaPedidoId, Double operadorId)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.CancelarAtendimentoGourmetPedido(atendimentoId, atendimentoMesaPedidoId, operadorId);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// The reply is keyed by the cancelled item's atendimento id.
        /// </summary>
        public void CancelarAtendimentoGourmetItem(AtendimentoMesaItemCancelado atendimentoMesaItem)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var data = Compress<AtendimentoMesaItemCancelado>(atendimentoMesaItem);

                var wsResult = Service.CancelarAtendimentoGourmetItem(data);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoMesaItem.AtendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// Requires atendimento.Id. The local atendimento is deleted only after the remote cancel
        /// and CheckResult return normally.
        /// </summary>
        public void CancelarAtendimentoGourmet(AtendimentoTempVO atendimento, Double operadorId)
        {
            var atendimentoId = atendimento.Id!.Value;
            
            Service.CancelarAtendimentoGourmet(atendimentoId, operadorId).CheckResult();

            AtendimentoGourmetBusiness.ExcluirAtendimento(atendimentoId);
        }

        /// <summary>
        /// Returns the reply read as a nullable double. No events fire.
        /// </summary>
        public Double? IdentificarConsumidorAtendimentoGourmetDelivery(AtendimentoIdentificaConsumidorDelivery identificacaoConsumidor)
        {
            var data = Compress<AtendimentoIdentificaConsumidorDelivery>(identificacaoConsumidor);
            return Service.IdentificarConsumidorAtendimentoGourmetDelivery(data).ResultAsDoubleNullable();
        }

        /// <summary>
        /// Keyed by comanda id, like EfetuarAtendimentoGourmetPedido.
        /// </summary>
        public void BloquearComanda(Double comandaId)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.BloquearComanda(comandaId);

                GetReceive().OnReceberAtendimentoGourmetPorComandaIdCompleted(wsResult, comandaId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// The reply is processed for the atendimento id, not the new comanda id.
        /// </summary>
        public void AlterarComanda(Double atendimentoId, Double comandaId)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.AlterarComanda(atendimentoId, comandaId);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// The reply is processed for the atendimento id.
        /// </summary>
        public void InformarLocalizacaoComanda(Double atendimentoId, Double localizacaoId)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.InformarLocalizacaoComanda(atendimentoId, localizacaoId);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// numeroIntegrantes may be null and is passed on unchanged.
        /// </summary>
        public void InformarNumeroIntegrantesAtendimentoGourmet(Double atendimentoId, Int32? numeroIntegrantes)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.InformarNumeroIntegrantesAtendimentoGourmet(atendimentoId, numeroIntegrantes);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// comprador may be null and is passed on unchanged.
        /// </summary>
        public void InformarCompradorOuDescricaoAtendimentoGourmet(Double atendimentoId, String? comprador)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);
                
                var wsResult = Service.InformarCompradorOuDescricaoAtendimentoGourmet(atendimentoId, comprador);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// The observation may be null and is passed on unchanged.
        /// </summary>
        public void InformarObservacaoAtendimentoGourmet(Double atendimentoId, String? obsercavao)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.InformarObservacaoAtendimentoGourmet(atendimentoId, obsercavao);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// entregadorId may be null and is passed on unchanged.
        /// </summary>
        public void IdentificarEntregadorAtendimentoDelivery(Double atendimentoId, Double? entregadorId)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);

                var wsResult = Service.IdentificarEntregadorAtendimentoDelivery(atendimentoId, entregadorId);

                GetReceive().OnReceberAtendimentoGourmetPorIdCompleted(wsResult, atendimentoId);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// Returns the reply read as a nullable double, together with the service message. A thrown
        /// exception gives (null, its message). No events fire.
        /// </summary>
        public (Double? AtendimentoId, String Mensagem) EfetuarTransferenciaAtendimentoGourmet(AtendimentoMesaTransferencia atendimentoMesaTransferencia)
        {
            try
            {
                var data = Compress<AtendimentoMesaTransferencia>(atendimentoMesaTransferencia);
                var wsResult = Service.EfetuarTransferenciaAtendimentoGourmet(data);

                var atendimentoId = wsResult.ResultAsDoubleNullable();
                var mensagem = wsResult.Mensagem;

                return (atendimentoId, mensagem!);
            }
            catch (Exception ex)
            {
                return (null, ex.Message);
            }
        }

        /// <summary>
        /// Has no catch, so failures reach the caller. The reply is read as
        /// AtendimentoMesaChecagemIntegridadeResult.
        /// </summary>
        public AtendimentoMesaChecagemIntegridadeResult ChecarSePodeCancelarAtendimentoGourmet(AtendimentoTempVO atendimentoMesa)
        {
            var data = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(atendimentoMesa));
            var wsResult = Service.ChecarSePodeCancelarAtendimentoGourmet(data);

            return wsResult.ResultAsObject<AtendimentoMesaChecagemIntegridadeResult>();
        }

        /// <summary>
        /// Same as the cancel check, using the close endpoint.
        /// </summary>
        public AtendimentoMesaChecagemIntegridadeResult ChecarSePodeEncerrarAtendimentoGourmet(AtendimentoTempVO atendimentoMesa)
        {
            var data = Compress<EntitySerializableObject>(EntitySerializer.EntitySerialize(atendimentoMesa));
            var wsResult = Service.ChecarSePodeEncerrarAtendimentoGourmet(data);

            return wsResult.ResultAsObject<AtendimentoMesaChecagemIntegridadeResult>();
        }

        /// <summary>
        /// The string is sent as given, without Compress.
        /// </summary>
        public AtendimentoMesaChecagemCpfCnpjResult ChecarSeExisteAtendimentoGourmetPorCpfCnp(String cpfCnpj)
        {
            var wsResult = Service.ChecarSeExisteAtendimentoGourmetPorCpfCnp(cpfCnpj);
            return wsResult.ResultAsObject<AtendimentoMesaChecagemCpfCnpjResult>();
        }

        /// <summary>
        /// Keyed by the comanda id carried in the identification, which must have a value.
        /// </summary>
        public void IdentificarConsumidorAtendimentoGourmet(AtendimentoIdentificaConsumidorGourmet identificaConsumidor)
        {
            var entidadeDeReceber = new AtendimentoTempVO();

            try
            {
                OnSendDataStarted(entidadeDeReceber);
                var data = Compress<AtendimentoIdentificaConsumidorGourmet>(identificaConsumidor);
                var wsResult = Service.IdentificarConsumidorAtendimentoGourmet(data);

                GetReceive().OnReceberAtendimentoGourmetPorComandaIdCompleted(wsResult, identificaConsumidor.ComandaId!.Value);
            }
            catch (Exception ex)
            {
                OnSyncDataError(ex);
            }
            finally
            {
                OnSendDataFinished(entidadeDeReceber);
            }
        }

        /// <summary>
        /// Sends the product id list through Compress and returns the reply as a boolean.
        /// </summary>
        public Boolean IsGerarImpressaoAtendimentoGourmet(IList<Double> produtoIdList)
        {
            var serialized = Compress<IList<Double>>(produtoIdList);
            return Service.IsGerarImpressaoAtendimentoGourmet(serialized).ResultAsBool();
        }

        /// <summary>
        /// Unlike EfetuarAtendimentoGourmetPedido, returns the reply read as a double and involves
        /// no events or ReceiveData.
        /// </summary>
        public Double EfetuarAtendimentoGourmetPedidoFastFood(AtendimentoMesaItemInclusao atendimentoMesaInclusao)
        {
            var data = Compress<AtendimentoMesaItemInclusao>(atendimentoMesaInclusao);
            return Service.EfetuarAtendimentoGourmetPedidoFastFood(data).ResultAsDouble();
        }

        /// <summary>
        /// Posts to liberacaoRemotaSupervisor/gerarSolicitacao and reads the reply as a Double.
        /// </summary>
        public Double GerarNovaSolicitacaoLiberacaoRemotaSupervisor(LiberacaoRemotaSupervisorDtoRequest liberacaoRemotaSupervisorSolicitacaoRequest)
        {
            return PostAsModel<Double>("liberacaoRemotaSupervisor/gerarSolicitacao", liberacaoRemotaSupervisorSolicitacaoRequest);
        }

        /// <summary>
        /// Serializes the parameters along the access paths that ManagedEntityUtils reports, passes
        /// the result through Compress and casts it to byte[]. It then sends that with configId
        /// (which may be null), the description and the IP, and returns the reply read as Int32.
        /// </summary>
        public Int32? SalvarConfigGestor(Int32? configId, SistemaGlobalOperPreferencesVO parametros)
        {
            var json = DynamicSerializer.EntitySerialize(parametros, ManagedEntityUtils.GetAccessPaths(parametros));
            var pdvParametrosSerializado = (byte[])Compress(json);
            var wsResult = Service.ImportarPdvParametros(configId, parametros.SistemaConfigGestorDescricao, parametros.SistemaConfigGestorIp, pdvParametrosSerializado);
            return wsResult.ResultAsInt32();
        }

        /// <summary>
        /// Each call builds a new ReceiveData. Its SyncDataError handler throws the reported error,
        /// so a failure reported while the reply is processed surfaces in the calling method's
        /// catch.
        /// </summary>
        private static ReceiveData GetReceive()
        {
            var receive = new ReceiveData();
            receive.SyncDataError += (sender, e) => { throw e.Error; };

            return receive;
        }

        /// <summary>
        /// Sends the id and the flag in the route; Boolean.ToString formats the flag as True or
        /// False. No events fire.
        /// </summary>
        public void FavoritarProduto(Double produtoId, Boolean isFavorito)
        {
            PdvApiHelper.Post(UrlBase, $"produto/favoritarProduto/{produtoId}/{isFavorito}", EmpresaId, GetTimeout());
        }
    }
}

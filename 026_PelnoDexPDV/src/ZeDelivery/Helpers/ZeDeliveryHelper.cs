/*
 * Connects the point-of-sale to the Zé Delivery order hub. Orders are fetched through
 * HubDeliveryHelper, and each is mirrored into a local accepted-order record with its items inside
 * one database transaction, which then drives the accept, conclude, cancel-conclusion and print
 * steps. Each successful query is written to a JSON snapshot in the temp folder; a failed query
 * hands back that snapshot together with the error text, so callers get a list either way.
 * Outcomes reach the UI mostly through optional string callbacks, and all user messages format
 * order codes through FormatPeidoZeCodigo.
 */
using Veltatec.Api.eCommerce.Client.Arguments;
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Exceptions;
using Veltatec.Api.eCommerce.Client.Helpers;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Newtonsoft.Json;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Exceptions;
using PelnoDex.PDV.Helpers;
using PelnoDex.PDV.Resources.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoDex.PDV.ZeDelivery.Helpers
{
    internal static class ZeDeliveryHelper
    {
        #region Fields

        /// <summary>
        /// Single snapshot file under the system temp folder, shared by SalvarPedidosJson and
        /// GetPedidosFromJson; each successful query overwrites the previous content.
        /// </summary>
        private const string JSON_PEDIDOS_FILE = "pedidosZe.json";
        private const string CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG = "Confira novamente na próxima atualização.";

        public const string PEDIDO_ZE_DESCRICAO = "Pedido Zé";
        public const int PEDIDO_ZE_LENGTH = 9;

        /// <summary>
        /// Resolved once when the class is first used, so every snapshot read and write targets the
        /// same folder for the life of the process.
        /// </summary>
        private static readonly string TEMP_PATH = Path.GetTempPath();

        #endregion

        #region Public Methods

        /// <summary>
        /// A null, blank or unrecognised status string parses to Unknown, so such an order counts
        /// as not pending, the same as a finished one. Callers use this to suppress warnings for
        /// orders that no longer need attention.
        /// </summary>
        internal static bool IsPedidoPendente(Pedido pedido)
        {
            StatusPedido status = GetStatusPedido(pedido);
            return status.IsNotIn(StatusPedido.Finalizado, StatusPedido.Unknown);
        }

        /// <summary>
        /// Returns a path to the new-order sound, extracting the embedded resource on first use.
        /// The folder is relative to the current working directory, which need not be the
        /// executable folder; once the file exists, later calls return it untouched.
        /// </summary>
        internal static string GetNovoPedidoNotificacao()
        {
            var exeDir = System.IO.Directory.GetCurrentDirectory();
            var projectDirectory = Path.Combine(exeDir, "Sons");
            if (!Directory.Exists(projectDirectory))
                Directory.CreateDirectory(projectDirectory);

            var file = new FileInfo(Path.Combine(projectDirectory, "NovoPedido.mp3"));
            if (file.Exists)
                return file.FullName;

            // Reached only when the file is missing, so FileMode.Create never overwrites an
            // existing sound.
            using (var stream = PdvResourceUtils.GetNovoPedido())
            {
                using (var fs = new FileStream(file.FullName, FileMode.Create, FileAccess.Write))
                    stream.CopyTo(fs);
            }

            return file.FullName;
        }

        #endregion

        #region Private Methods

        private static string GetCnpj() => AppConfig.Empresa.Cnpj;

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        #endregion

        #region ZeDelivery

        /// <summary>
        /// Public entry for the general order listing; it passes no order id to the query
        /// arguments.
        /// </summary>
        public static async Task<(IList<Pedido> pedidos, string error, TimeSpan? elapsed)> ConsultarPedidos(CancellationToken cancellationToken = default)
        {
            return await ConsultarPedidos(null, cancellationToken);
        }

        #endregion

        #region ZeDelivery

        /// <summary>
        /// Returns (orders, null, elapsed) on success and (cached orders, message, elapsed) on any
        /// exception, so the list is never null. When an id is given, the fallback is still the
        /// whole last snapshot and not filtered to that id.
        /// </summary>
        private static async Task<(IList<Pedido> pedidos, string error, TimeSpan? elapsed)> ConsultarPedidos(string idePedido, CancellationToken cancellationToken = default)
        {
            // The stopwatch times only the hub call; if building the arguments throws, it never
            // starts and elapsed is zero.
            var watch = new Stopwatch();
            try
            {
                var args = new ConsultarPedidosArgs(GetCnpj(), idePedido);
                IList<Pedido> pedidos;
                try
                {
                    watch.Start();
                    pedidos = await HubDeliveryHelper.ConsultarPedidos(args, cancellationToken);
                }
                finally
                {
                    // Stopping in finally keeps the elapsed time valid for the catch branch when
                    // the hub call throws or is cancelled.
                    watch.Stop();
                }
                // The snapshot is refreshed only after a successful call; SalvarPedidosJson
                // swallows its own errors, so a disk problem cannot turn this success into the
                // fallback path.
                SalvarPedidosJson(pedidos);
                return (pedidos, null, watch.Elapsed);
            }
            catch (Exception ex)
            {
                return (GetPedidosFromJson(), ex.Message, watch.Elapsed);
            }
        }

        /// <summary>
        /// Each branch returns the query result unchanged; the onError callback is the only signal
        /// that the order failed to load, was absent, or came back with an error text. On a query
        /// error the returned list is the cached snapshot.
        /// </summary>
        public static async Task<(IList<Pedido> pedidos, string error, TimeSpan? elapsed)> RecuperarPedido(Pedido pedido, Action<string> onError, CancellationToken cancellationToken = default)
        {
            // buscar pedido diretamente na API e recuperar o pedido se possível

            var result = await ConsultarPedidos(pedido.IdePedido, cancellationToken);
            if (!string.IsNullOrEmpty(result.error))
            {
                onError?.Invoke(result.error);
                return result;
            }

            // Match by hub id because the list may be the cached snapshot holding other orders.
            var pedidoResult = result.pedidos.FirstOrDefault(x => x.IdePedido == pedido.IdePedido);
            if (pedidoResult == null)
            {
                onError?.Invoke(GetPedidoNaoEncontradoMsg(pedido.Codigo));
                return result;
            }

            if (!string.IsNullOrEmpty(pedidoResult.Erro))
            {
                onError?.Invoke(GetPedidoNaoPodeSerRecuperadoMsg(pedidoResult.Codigo, pedidoResult.Erro));
                return result;
            }

            return result;
        }

        /// <summary>
        /// The hub is told first, and the local record is written only if that call succeeds; a
        /// local failure after that still propagates, leaving the hub side accepted. Items are not
        /// validated here, so orders without items still get a record.
        /// </summary>
        private static async Task<PedidoAceitoVO> AceitarPedidoCriarPedidoAceito(Pedido pedido, CancellationToken cancellationToken = default)
        {
            var args = new AceitarPedidoArgs(GetCnpj(), pedido.IdePedido);
            await HubDeliveryHelper.AceitarPedido(args, cancellationToken);
            return CriarOuAtualizarPedidoAceito(pedido);
        }

        /// <summary>
        /// Accepts without a cancellation token, reports success, then prints only when the order
        /// has items and a collection code; each failed check ends with a warning instead of an
        /// exception.
        /// </summary>
        public static async Task AceitarPedido(Pedido pedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedido, Action<string> onImprimePedidoSucess, Action<string> onImprimePedidoError)
        {
            PedidoAceitoVO pedidoAceito;
            try
            {
                pedidoAceito = await AceitarPedidoCriarPedidoAceito(pedido);
            }
            catch
            {
                // With no onError handler the acceptance failure is rethrown to the caller;
                // otherwise it is reported through onWarning and the method stops.
                if (onError == null) throw;
                onWarning?.Invoke(GetFalhaAoAceitarPedidoMsg(pedido.Codigo));
                return;
            }

            onSucess?.Invoke(GetPedidoAceitoComSucessoMsg(pedidoAceito.PedidoId));

            if (pedido.Itens == null || pedido.Itens.Count == 0)
            {
                // Evitar RuleVioltationException ao criar venda de um pedido sem itens, ao contrário de imprimir.
                onWarning?.Invoke(GetPedidoNaoPossuiItensNaoPodeSerImpressoMsg(pedidoAceito.PedidoId));
                return;
            }

            if (string.IsNullOrEmpty(pedido.CodigoColeta))
            {
                // Without a collection code the order is accepted but not printed.
                onWarning?.Invoke(GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(pedidoAceito.PedidoId));
                return;
            }

            ImprimirZeDeliveryPedidoAceito(pedidoAceito, onImprimePedido, onImprimePedidoSucess, onImprimePedidoError);
        }

        /// <summary>
        /// The local record is written first, with no acceptance time and no item check, then the
        /// hub is told to conclude; if that call throws, the record stays without the concluded
        /// flag.
        /// </summary>
        public static async Task ConcluirPedidoDesconsiderado(Pedido pedido, Action<string> onSucess, CancellationToken cancellationToken = default)
        {
            var pedidoAceito = CriarOuAtualizarPedidoAceitoDesconsiderado(pedido);

            var args = new ConcluirPedidoArgs(GetCnpj(), pedido.IdePedido);
            await HubDeliveryHelper.ConcluirPedido(args, cancellationToken);
            ZeDeliveryBusiness.AtribuirPedidoAceitoConcluido(pedidoAceito, true);

            onSucess?.Invoke(GetPedidoCanceladoComSucessoMsg(pedidoAceito.PedidoId));
        }

        /// <summary>
        /// Called from the sale side. It loads only the hub id and sale id of the accepted order
        /// linked to the sale, links the sale, and starts the hub conclusion through TaskUtils.Run;
        /// this method is synchronous and does not await that work.
        /// </summary>
        public static void ConcluirPedido(VendaVO venda)
        {
            var pedidoAceito = new PedidoAceitoVO();
            // The empty instance lets the expression lambdas name which properties to load; the
            // variable is then replaced by the query result, which may be null.
            pedidoAceito = ZeDeliveryBusiness.GetPedidoAceitoByVenda(venda, ExpressionList.New(() => pedidoAceito.IdePedido, () => pedidoAceito.VendaId));
            ZeDeliveryBusiness.AtribuirPedidoAceitoVenda(venda, pedidoAceito);

            if (string.IsNullOrEmpty(pedidoAceito?.IdePedido)) return; // Operação reabriu venda concluída anteriormente.

            TaskUtils.Run(async () =>
            {
                await ConcluirPedido(pedidoAceito);
            });
        }

        /// <summary>
        /// The local concluded flag is set only after the hub call returns, so a hub failure leaves
        /// the record unconcluded and the exception reaches the caller.
        /// </summary>
        public static async Task ConcluirPedido(PedidoAceitoVO pedidoAceito, Action<string> onSucess = null, CancellationToken cancellationToken = default)
        {
            var args = new ConcluirPedidoArgs(GetCnpj(), pedidoAceito.IdePedido);
            await HubDeliveryHelper.ConcluirPedido(args, cancellationToken);
            ZeDeliveryBusiness.AtribuirPedidoAceitoConcluido(pedidoAceito, true);

            onSucess?.Invoke(GetPedidoConcluidoComSucessoMsg(pedidoAceito.PedidoId));
        }


        /// <summary>
        /// Loads PedidoId for the error text and IdePedido for the hub call. A null result ends
        /// silently, as the existing note explains.
        /// </summary>
        public static void CancelarConclusaoPedido(VendaVO venda)
        {
            var pedidoAceito = new PedidoAceitoVO();
            pedidoAceito = ZeDeliveryBusiness.GetPedidoAceitoByVenda(venda, ExpressionList.New(() => pedidoAceito.PedidoId, () => pedidoAceito.IdePedido));
            if (pedidoAceito == null) return; // Não encontrado indica venda com forma de pagamento diferente de Online com o Pedido Zé, n/c.
            try
            {
                TaskUtils.Run(async () =>
                {
                    await CancelarConclusaoPedido(pedidoAceito);
                });
            }
            catch (Exception ex)
            {
                // Wraps the failure with the formatted order code so the user sees which order
                // could not be reverted.
                throw new eCommerceException($"Falha ao cancelar conclusão Pedido Zé '{FormatPeidoZeCodigo(pedidoAceito)}':{NewLine()}{ex.Message}");
            }
        }

        /// <summary>
        /// Reuses ConcluirPedidoArgs for the reversal; the concluded flag is cleared only after the
        /// hub call succeeds.
        /// </summary>
        private static async Task CancelarConclusaoPedido(PedidoAceitoVO pedidoAceito, CancellationToken cancellationToken = default)
        {
            var args = new ConcluirPedidoArgs(GetCnpj(), pedidoAceito.IdePedido);
            await HubDeliveryHelper.CancelarConclusaoPedido(args, cancellationToken);
            ZeDeliveryBusiness.AtribuirPedidoAceitoConcluido(pedidoAceito, false);
        }

        /// <summary>
        /// Used for discarded orders: no acceptance timestamp and no item validation.
        /// </summary>
        private static PedidoAceitoVO CriarOuAtualizarPedidoAceitoDesconsiderado(Pedido pedido) => CriarOuAtualizarPedidoAceito(pedido, null, false);

        /// <summary>
        /// Stamps acceptance with local DateTime.Now; item validation stays off unless requested.
        /// </summary>
        private static PedidoAceitoVO CriarOuAtualizarPedidoAceito(Pedido pedido, bool isValidarItens = false) => CriarOuAtualizarPedidoAceito(pedido, DateTime.Now, isValidarItens);

        /// <summary>
        /// Upserts the accepted-order header and rebuilds its items from the hub order in one
        /// transaction. Validation runs before the transaction opens, so an order without items
        /// throws PedidoZeDeliveryInvalidoException without touching the database.
        /// </summary>
        private static PedidoAceitoVO CriarOuAtualizarPedidoAceito(Pedido pedido, DateTime? dataHoraAceitacao, bool isValidarItens)
        {
            PedidoAceitoVO pedidoAceito;
            if (isValidarItens) ValidarItens(pedido);
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    var args = new IncluiZeDeliveryPedidoAceitoBusinessArgs
                    {
                        PedidoId = pedido.Codigo,
                        IdePedido = pedido.IdePedido,
                        CodigoColeta = pedido.CodigoColeta,
                        DataHora = pedido.Data,
                        FormaPagamento = pedido.FormaPagamento,

                        SubTotal = pedido.SubTotal,
                        Desconto = pedido.Desconto,
                        Frete = pedido.Frete,
                        Taxa = pedido.Taxas,
                        ValorTotal = pedido.Total,
                        Troco = pedido.Troco,
                        CpfCnpj = pedido.CPF,
                        NomeRazao = pedido.Nome,
                        Endereco = pedido.Endereco,
                        Complemento = pedido.Complemento,
                        Bairro = pedido.Bairro,
                        Municipio = pedido.Cidade,
                        Uf = pedido.UF,
                        Cep = pedido.CEP,
                        DataHoraAceitacao = dataHoraAceitacao
                    };
                    // The header must exist before the item delete below, which filters on its Id.
                    pedidoAceito = ZeDeliveryBusiness.IncluirPedidoAceito(em, args);
                    var pedidoAceitoItem = new PedidoAceitoItemVO();
                    // Removes all stored items of this record so the loop can reinsert them;
                    // repeated calls replace the item set instead of doubling it.
                    em.Delete(pedidoAceitoItem, DetachedCriteria.New(() => pedidoAceitoItem.PedidoAceito.Id == pedidoAceito.Id));
                    // An order with no items leaves only the header after the delete.
                    foreach (var item in pedido?.Itens ?? Enumerable.Empty<PedidoItem>())
                    {
                        // Null when the item has no Referencia or no product matches it; the
                        // fallbacks below then depend only on the hub values.
                        var prod = GetProduto(em, item);
                        var qtd = item.Qtd ?? 0;
                        // Unit price falls back from the hub price to the product table price,
                        // then to zero.
                        var precoV = item.Preco ??
                                     prod?.PrecoTabela ??
                                     0;
                        // Example: Qtd 2, Preco null, table price 5.00 and TotalBruto null give
                        // precoV 5.00 and a gross of 10.00.
                        var precoTotalBruto = item.TotalBruto ?? precoV * qtd;
                        var precoDesconto = item.DescontoVlr ?? 0;
                        var precoFrete = item.FreteVlr ?? 0;
                        // Takes the first non-null of the three tax fields, not their sum; e.g.
                        // Taxa1Vlr null and Taxa2Vlr 0.50 give 0.50.
                        var precoTaxa = item.Taxa1Vlr ??
                                        item.Taxa2Vlr ?? // Aparentemente vem preenchido em Taxa1Vlr
                                        item.Taxa3Vlr ??
                                        0;
                        // Continuing the example with a discount of 1.00, no freight and a tax of
                        // 0.50: 10.00 - 1.00 + 0 + 0.50 = 9.50, used only when the hub sends no
                        // TotalLiquido.
                        var precoTotalLiquido = item.TotalLiquido ??
                                                precoTotalBruto - precoDesconto + precoFrete + precoTaxa;
                        // Reference, description and EAN come from the hub item unless empty, then
                        // from the matched product, if any.
                        ZeDeliveryBusiness.IncluirPedidoAceitoItem(em, pedidoAceito, prod,
                            referencia: string.IsNullOrEmpty(item.Referencia) ? prod?.CodigoZeDelivery : item.Referencia,
                            descricao: string.IsNullOrEmpty(item?.Descricao) ? prod?.Descricao : item.Descricao,
                            ean: string.IsNullOrEmpty(item?.EAN) ? prod?.Ean : item.EAN,
                            qtd: qtd,
                            precoVenda: precoV,
                            precoTotalBruto: precoTotalBruto,
                            precoDesconto: precoDesconto,
                            precoFrete: precoFrete,
                            precoTaxa: precoTaxa,
                            precoTotalLiquido: precoTotalLiquido
                        );
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    // Rollback discards the header and any items written so far; the rethrow keeps
                    // the cause for the caller, and the return below is never reached on this
                    // path.
                    em.RollbackTransaction();
                    throw;
                }
            }

            return pedidoAceito;
        }

        /// <summary>
        /// Scans a queried list and starts printing for each order that has items, a stored or
        /// newly created record not yet printed, a collection code, no hub error and no duplicated
        /// lines. Problems for one order are reported and the loop moves on, so a bad order never
        /// stops the rest.
        /// </summary>
        public static void ImprimirPedidosAceitosNaoImpressosAoConsultarPedidos(IList<Pedido> pedidos, Action onCriaNovoPedido, Action<string> onImprimePedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError)
        {
            foreach (var pedido in pedidos)
            {
                if (string.IsNullOrEmpty(pedido?.IdePedido)) continue; // safe

                if (pedido.Itens == null || pedido.Itens.Count == 0)
                {
                    // The warning appears only for pending orders; finished or unknown-status
                    // orders are skipped quietly.
                    if (IsPedidoPendente(pedido))
                        onWarning?.Invoke(GetPedidoNaoPossuiItensNaoPodeSerImpressoMsg(pedido.Codigo));
                    continue;
                }

                var pedidoAceito = new PedidoAceitoVO();
                try
                {
                    // An existing record is reused as stored and is not refreshed from the hub
                    // data; only when none exists is one created, with item validation.
                    pedidoAceito = ZeDeliveryBusiness.GetPedidoByIdePedido(pedido.IdePedido, ExpressionList.New(() => pedidoAceito.Id, () => pedidoAceito.PedidoId, () => pedidoAceito.CodigoColeta, () => pedidoAceito.IsImpresso)) ??
                                   CriarOuAtualizarPedidoAceito(pedido, isValidarItens: true);
                }
                catch (PedidoZeDeliveryInvalidoException ex)
                {
                    // Validation messages are already user-ready, so they are passed through as
                    // is; other failures get the generic wrapper below.
                    onError((ex.Message));
                    continue;
                }
                catch (Exception ex)
                {
                    onError(GetFalhaAoCriarPedidoAceitoMsg(pedido, ex));
                    continue;
                }


                // A null print flag is treated as not printed.
                if (pedidoAceito.IsImpresso.GetValueOrDefault())
                {
                    continue; // Já impresso
                }

                // Checks the hub order's collection code, not the one stored on the record.
                if (string.IsNullOrEmpty(pedido.CodigoColeta))
                {
                    if (IsPedidoPendente(pedido))
                        onWarning?.Invoke(GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(pedidoAceito.PedidoId));
                    continue; // Sem codigo de coleta não faz sentido imprimir
                }

                if (!string.IsNullOrEmpty(pedido.Erro))
                {
                    if (IsPedidoPendente(pedido))
                        onError?.Invoke(GetPedidoInvalidoMsg(pedido.Codigo, pedido.Erro));
                    continue;
                }


                try
                {
                    // Throws only when the item totals disagree with the subtotal and identical
                    // lines exist; see ValidarItensDuplicados.
                    ValidarItensDuplicados(pedido);
                }
                catch (Exception ex)
                {
                    onError(GetFalhaAoImprimirPedidoAceitoMsg(pedido, ex));
                    continue;
                }

                // Called once per order that reaches printing, before the print work starts.
                onCriaNovoPedido?.Invoke();

                // pedidoAceito is declared inside the loop, so each background job captures its
                // own record. The continuation reports faults that escape the print call.
                TaskUtils.RunContinueWith(() =>
                {
                    ImprimirZeDeliveryPedidoAceito(pedidoAceito, onImprimePedido, onSucess, onError);
                },
                    (tcs) =>
                    {
                        if (tcs.IsFaulted)
                        {
                            onError?.Invoke(GetFalhaAoImprimirPedidoAceitoMsg(pedidoAceito, tcs.Exception));
                        }
                    }, TaskScheduler.Default);
            }
        }

        /// <summary>
        /// Synchronous manual print: creates or updates the record with item validation and prints
        /// it; any exception reaches the caller, and onSucess runs only after printing returns.
        /// </summary>
        public static void ImprimirPedidoAceito(Pedido pedido, Action<string> onSucess)
        {
            var pedidoAceito = CriarOuAtualizarPedidoAceito(pedido, isValidarItens: true);
            PrintEngineHelper.ImprimirZeDeliveryPedidoAceito(pedidoAceito, true);

            onSucess?.Invoke(GetPedidoImpressoComSucessoMsg(pedidoAceito.PedidoId));
        }

        private static void ImprimirZeDeliveryPedidoAceito(PedidoAceitoVO pedidoAceito, Action<string> onImprimePedido, Action<string> onSucess, Action<string> onError)
        {
            PrintEngineHelper.ImprimirZeDeliveryPedidoAceito(pedidoAceito, onImprimePedido, onSucess, onError);
        }

        #endregion

        #region Format

        public static string GetFalhaAoCriarPedidoAceitoMsg(Pedido pedido, Exception ex)
        {
            return $"Falha ao obter Pedido Zé '{FormatPeidoZeCodigo(pedido)}':{NewLine()}{ex.Message}";
        }

        public static string GetFalhaAoImprimirPedidoAceitoMsg(Pedido pedido, Exception ex)
        {
            return $"Falha ao imprimir Pedido Zé '{FormatPeidoZeCodigo(pedido)}':{NewLine()}{ex.Message}";
        }

        public static string GetFalhaAoImprimirPedidoAceitoMsg(PedidoAceitoVO pedidoAceito, Exception ex)
        {
            return $"Falha ao imprimir Pedido Zé '{FormatPeidoZeCodigo(pedidoAceito)}':{NewLine()}{ex.Message}";
        }

        /// <summary>
        /// Joins code and description for messages: ("123", null) gives "123", (null, "Cerveja")
        /// gives "Cerveja", ("123", "Cerveja") gives "123 - Cerveja", and both empty give an empty
        /// string.
        /// </summary>
        private static string FormatProdutoZe(string pCodigo, string pDescricao)
        {
            if (string.IsNullOrEmpty(pCodigo) && string.IsNullOrEmpty(pDescricao))
            {
                return string.Empty;
            }
            else if (pCodigo != null && string.IsNullOrEmpty(pDescricao))
            {
                return Convert.ToString(pCodigo);
            }
            else if (pCodigo == null && !string.IsNullOrEmpty(pDescricao))
            {
                return Convert.ToString(pDescricao);
            }
            else
            {
                return $"{pCodigo} - {pDescricao}";
            }
        }

        /// <summary>
        /// All order-code formatting funnels through here, so messages stay consistent with the
        /// business layer.
        /// </summary>
        public static string FormatPeidoZeCodigo(string pedidoId)
        {
            return ZeDeliveryBusiness.FormatPeidoZeCodigo(pedidoId);
        }

        public static string FormatPeidoZeCodigo(Pedido pedido)
        {
            return FormatPeidoZeCodigo(pedido?.Codigo);
        }

        private static string FormatPeidoZeCodigo(PedidoAceitoVO pedidoAceito)
        {
            return FormatPeidoZeCodigo(pedidoAceito?.PedidoId);
        }

        #endregion

        #region Parse

        /// <summary>
        /// A null Referencia returns null without querying; otherwise the product is looked up by
        /// its Zé code within the configured price table.
        /// </summary>
        public static ProdutoVW GetProduto(IEntityManager em, PedidoItem item)
        {
            if (item.Referencia == null) return null;
            return ProdutoBusiness.GetProdutoByCodigoZeDelivery(em, Convert.ToString(item.Referencia), AppConfig.Ambiente.TabelaPreco.Id);
        }

        public static StatusPedido GetStatusPedido(Pedido pedido)
        {
            return GetStatusPedidoByName(pedido?.Status);
        }

        /// <summary>
        /// Empty input and any parse failure both map to Unknown, so unexpected hub status names
        /// never throw.
        /// </summary>
        public static StatusPedido GetStatusPedidoByName(string value)
        {
            if (string.IsNullOrEmpty(value)) return StatusPedido.Unknown;
            try
            {
                return EnumUtils.GetEnumByName<StatusPedido>(value);
            }
            catch
            {
                return StatusPedido.Unknown;
            }
        }

        #endregion

        #region Validation Messages

        public static string GetPedidoEstaComStatusMsg(string pedidoId, StatusPedido status)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' está com Status: {status.Description()}.";
        }

        /// <summary>
        /// Lists the accepted statuses joined by " ou ", e.g. two statuses give "A ou B".
        /// </summary>
        public static string GetPedidoNaoEstaComStatusMsg(string pedidoId, params StatusPedido[] statusList)
        {
            var status = string.Join(" ou ", statusList.Select(s => s.Description()).ToArray());
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não está com Status: {status}.";
        }

        public static string GetPedidoNaoEncontradoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não informado.";
        }

        public static string GetPedidoNaoPodeSerRecuperadoMsg(string pedidoId, string motivo)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não pode ser recuperado.{NewLine()}Motivo: {motivo}";
        }

        public static string GetPedidoInvalidoMsg(string pedidoId, string motivo)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' está inválido.{NewLine()}Motivo: {motivo}";
        }

        public static string GetPedidoItemComReferenciaNaoInformadaMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' com Produto Zé com 'Referência' não informada.";
        }

        public static string GetPedidoItemComProdutoInvalidoMsg(string pedidoId, string codigoZeDelivery, string descricao)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' com Produto Zé [{FormatProdutoZe(codigoZeDelivery, descricao)}] inválido no Sistema Gestor.";
        }

        public static string GetPedidoItemComProdutoDuplicadosMsg(string pedidoId, string codigoZeDelivery, string descricao)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' contém Produto Zé [{FormatProdutoZe(codigoZeDelivery, descricao)}] duplicado.";
        }

        public static string GetPedidoItemComDescontoAcimaDoPrecoTotalMsg(string pedidoId, string codigoZeDelivery, string descricao, decimal descontoValor, decimal precoTotal)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' com Produto Zé [{FormatProdutoZe(codigoZeDelivery, descricao)}] com Desconto ({descontoValor.FormatCurrency()}) acima do Pr. Total ({precoTotal.FormatCurrency()}).{NewLine()}O item será vendido apenas com o Pr. de Venda.{NewLine()}Deseja continuar?";
        }

        public static string GetPedidoComValoresInconsistentesMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' com valores inconsistentes.{NewLine()}{CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG}";
        }

        public static string GetPedidoContemVendaMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' contém venda, porém houve falha ao remover da listagem de pedidos pendentes.{NewLine()}{CONFIRA_NOVAMENTE_NA_PROXIMA_ATUALIZACAO_MSG}";
        }

        public static string GetPedidoAceitoComSucessoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' aceito com sucesso.";
        }

        public static string GetPedidoConcluidoComSucessoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' concluído com sucesso.";
        }

        public static string GetPedidoCanceladoComSucessoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' cancelado com sucesso.";
        }

        public static string GetPedidoImpressoComSucessoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' impresso com sucesso.";
        }

        public static string GetPedidoNaoPossuiItensMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não possui item(s).";
        }

        public static string GetPedidoNaoPossuiItensNaoPodeSerImpressoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não possui item(s). O mesmo não pôde ser impresso.";
        }

        public static string GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(string pedidoId)
        {
            return $"Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}' não contém Código de Coleta. O mesmo não pôde ser impresso.";
        }


        public static string GetFalhaAoAceitarPedidoMsg(string pedidoId)
        {
            return $"Falha ao aceitar pedido Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}'.";
        }

        public static string GetImprimindoPedidoAceitoMsg(string pedidoId)
        {
            return $"Imprimindo Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}'...";
        }

        public static string GetDesejaRecuperarPedidoMsg(string pedidoId)
        {
            return $"Deseja recuperar o Pedido Zé '{FormatPeidoZeCodigo(pedidoId)}'?";
        }

        #endregion

        #region Validation

        /// <summary>
        /// An empty status list disables the check. An order whose status parses to Unknown fails
        /// unless Unknown is among the allowed values.
        /// </summary>
        public static void ValidarStatus(Pedido pedido, params StatusPedido[] statusArr)
        {

            if (statusArr.Length == 0) return;
            var status = GetStatusPedido(pedido);
            if (status.IsNotIn(statusArr))
            {
                throw new InvalidOperationException(GetPedidoNaoEstaComStatusMsg(pedido.Codigo, statusArr));
            }
        }

        /// <summary>
        /// The record is written before the sale lookup, so it is upserted even when this then
        /// throws. It returns no sale when none is found, throws when the linked sale is still open
        /// or out of stock, and otherwise returns the existing sale.
        /// </summary>
        public static (PedidoAceitoVO pedidoAceito, VendaVO venda) ChecarSePodeEfetuarVenda(Pedido pedido)
        {
            var pedidoAceito = CriarOuAtualizarPedidoAceito(pedido);
            var venda = VendaBusiness.GetVendaComEstadoValidoPorPedidoAceito(pedidoAceito);
            if (venda == null)
            {
                return (pedidoAceito, null);
            }

            if (venda.Estado.In(VendaEstadoEnum.Aberta, VendaEstadoEnum.SemEstoque))
            {
                throw new InvalidOperationException(ZeDeliveryBusiness.GetPedidoZedEstaAssociadoVendaMsg(venda));
            }
            return (pedidoAceito, venda);
        }

        /// <summary>
        /// A null order passes; only a present order with a null or empty item list throws.
        /// </summary>
        public static void ValidarItens(Pedido pedido)
        {
            if (pedido == null) return;
            if (pedido.Itens == null || pedido.Itens.Count == 0)
            {
                throw new PedidoZeDeliveryInvalidoException(GetPedidoNaoPossuiItensMsg(pedido.Codigo));
            }
        }

        public static void ValidarItensDuplicados(Pedido pedido)
        {
            // Null gross totals count as zero; both sides are rounded to two places before
            // comparing.
            var somatorioItens = pedido.Itens.Sum(i => i.TotalBruto ?? 0);
            // When the items add up to the subtotal, identical lines are accepted as legitimate,
            // and no duplicate check runs.
            if (somatorioItens.Round(2) == pedido.SubTotal.Round(2)) return;

            // Lines count as duplicates only if description, reference, quantity, price and gross
            // all match. Example: two identical 10.00 lines with subtotal 10.00 give a sum of
            // 20.00, a group of two, and an error.
            var itensDuplicados = pedido.Itens
                                    .GroupBy(p => new
                                    {
                                        p.Descricao,
                                        p.Referencia,
                                        p.Qtd,
                                        p.Preco,
                                        p.TotalBruto
                                    })
                                    .Select(g => new
                                    {
                                        g.Key.Descricao,
                                        g.Key.Referencia,
                                        Count = g.Count()
                                    }).ToList()
                                    .Where(i => i.Count > 1).ToList();
            if (itensDuplicados.Count > 0)
            {
                var erros = itensDuplicados
                                .Select(i => GetPedidoItemComProdutoDuplicadosMsg(pedido.Codigo, i.Referencia, i.Descricao))
                                .ToList();
                // All duplicated products are reported in one exception, one message per line.
                throw new InvalidOperationException(string.Join(NewLine(), erros));
            }
        }

        #endregion

        public static bool IsFormaPagamentoOnline(VendaVO venda)
        {
            return GetMeioPagamento(venda) == FinanceiroMeioPagamentoEnum.Online;
        }

        /// <summary>
        /// Maps the payment form stored on the accepted order to a payment method. A null sale, a
        /// sale without an order id, or a form matching no prefix gives Dinheiro.
        /// </summary>
        public static FinanceiroMeioPagamentoEnum GetMeioPagamento(VendaVO venda)
        {
            if (venda == null || string.IsNullOrEmpty(venda.ZeDeliveryPedidoId)) return FinanceiroMeioPagamentoEnum.Dinheiro;

            // Reads the form from the stored accepted order, not from the hub, and strips special
            // characters before matching.
            var formaPagamento = ZeDeliveryBusiness.GetFormaPagamentoFromPedidoAceito(venda)?.RemoveSpecials();
            bool IsPagamento(string meioPagamento)
            {
                if (string.IsNullOrEmpty(meioPagamento) || string.IsNullOrEmpty(formaPagamento)) return false;
                // Case-insensitive prefix match; the length check below rejects a form shorter
                // than the prefix.
                var left = formaPagamento.Left(meioPagamento.Length);
                if (left.Length != meioPagamento.Length) return false;
                return left.Equals(meioPagamento, StringComparison.OrdinalIgnoreCase);
            };

            // The first matching prefix wins, so a form starting with "Online" maps to Online even
            // if it also names a card.
            if (IsPagamento("Online")) // Patterns order
            {
                return FinanceiroMeioPagamentoEnum.Online;
            }
            else if (IsPagamento("Cartao"))
            {
                return FinanceiroMeioPagamentoEnum.CartaoCredito;
            }
            else if (IsPagamento("Pix"))
            {
                return FinanceiroMeioPagamentoEnum.Pix;
            }
            else
            {
                return FinanceiroMeioPagamentoEnum.Dinheiro;
            }
        }

        /// <summary>
        /// Errors are only logged, so failing to write the snapshot never fails the query that
        /// produced it.
        /// </summary>
        private static void SalvarPedidosJson(IList<Pedido> pedidos)
        {
            try
            {
                var jsonPedidos = JsonConvert.SerializeObject(pedidos);
                var file = Path.Combine(TEMP_PATH, JSON_PEDIDOS_FILE);
                File.WriteAllText(file, jsonPedidos);
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao salvar arquivo temporário '{JSON_PEDIDOS_FILE}' em '{TEMP_PATH}'.", SistemaLogTipoEnum.ZeDelivery);
            }
        }

        /// <summary>
        /// Missing file, null content and any read or parse error all yield an empty list, so the
        /// query fallback never throws from here.
        /// </summary>
        private static IList<Pedido> GetPedidosFromJson()
        {
            try
            {
                var path = Path.Combine(TEMP_PATH, JSON_PEDIDOS_FILE);
                if (!File.Exists(path))
                {
                    return new List<Pedido>();
                }
                var json = File.ReadAllText(path);
                return JsonConvert.DeserializeObject<IList<Pedido>>(json) ?? new List<Pedido>();
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao ler arquivo temporário '{JSON_PEDIDOS_FILE}' em '{TEMP_PATH}'.", SistemaLogTipoEnum.ZeDelivery);
                return new List<Pedido>();
            }
        }

        #region GetPedidoItens

        /// <summary>
        /// Returns the stored items of an order when their count and net total agree with the hub
        /// order; otherwise it rebuilds the record from the hub data, rereads it, and returns an
        /// empty array if it still disagrees. Problems are reported through
        /// onDadosInconsistentesWarning instead of being thrown.
        /// </summary>
        public static IList<PedidoAceitoItemVO> GetPedidoItens(Pedido pedido, Action<string> onDadosInconsistentesWarning)
        {
            if (pedido == null) return new List<PedidoAceitoItemVO>();

            var itens = ZeDeliveryBusiness.GetPedidoAceitoItens(pedido.IdePedido);
            // Rebuild when nothing is stored yet or the stored items no longer match the hub
            // order.
            if (itens.Count == 0 || !ValidarQtdEPrecoTotal(pedido, itens))
            {
                PedidoAceitoVO pedidoAceito;
                try
                {
                    // The rebuild skips item validation, so an order without items still gets a
                    // header before the check below.
                    pedidoAceito = CriarOuAtualizarPedidoAceito(pedido); // salvar no BD Zé para POS não reenviar incorretamente
                }
                catch (Exception ex)
                {
                    onDadosInconsistentesWarning?.Invoke(ex.Message);
                    return new PedidoAceitoItemVO[0];
                }
                // This tests the API items, so an order that arrived with no items returns after
                // the rebuild without being read again.
                if (pedido.Itens == null || pedido.Itens.Count == 0)
                {
                    onDadosInconsistentesWarning?.Invoke(GetPedidoNaoPossuiItensMsg(pedido.Codigo));
                    return new PedidoAceitoItemVO[0];
                }
                // The inconsistency warning appears only when items had been stored before and the
                // order is still pending; a first-time build stays silent.
                if (itens.Count > 0 && GetStatusPedido(pedido).IsNotIn(StatusPedido.Unknown, StatusPedido.Finalizado))
                {
                    onDadosInconsistentesWarning?.Invoke(GetPedidoComValoresInconsistentesMsg(pedido.Codigo));
                }
                itens = ZeDeliveryBusiness.GetPedidoAceitoItens(pedidoAceito);
                // A second mismatch returns empty without another warning, since one was already
                // given above when it applied.
                if (itens.Count == 0 || !ValidarQtdEPrecoTotal(pedido, itens)) return new PedidoAceitoItemVO[0];
            }

            return itens;
        }

        /// <summary>
        /// True only when the hub order has items, both lists have the same length, and the net
        /// totals match after rounding to two places; a null hub total counts as zero. Example:
        /// stored 9.50 and 5.00 against hub 9.50 and 5.00 give 14.50 on both sides.
        /// </summary>
        private static bool ValidarQtdEPrecoTotal(Pedido pedido, IList<PedidoAceitoItemVO> itens)
        {
            if (pedido?.Itens == null) return false;

            if (!(itens.Count == pedido.Itens.Count)) return false;

            var totalLiquido = itens.Sum(item => item.PrecoTotalLiquido).Round(2);
            var totalLiquidoApi = pedido.Itens.Sum(item => item?.TotalLiquido ?? 0).Round(2);

            return totalLiquido == totalLiquidoApi;
        }

        #endregion
    }
}

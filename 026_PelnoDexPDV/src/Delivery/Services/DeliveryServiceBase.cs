/*
 * Connects the point of sale to an order hub for one delivery platform, and keeps a local
 * "accepted order" record for each order. Through HubDeliveryHelper it queries, accepts, concludes
 * and un-concludes orders, and mirrors each order with its items into the local database inside a
 * transaction. Subclasses supply the provider, the translation of order ids, the product lookup
 * and the printing. The base class creates per-provider status and payment mappers on first use.
 * Each successful query is cached as JSON in the temp folder, so a failed query can still return
 * the last known orders along with the error text.
 */
using Dapper;
using Veltatec.Api.eCommerce.Client.Arguments;
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Helpers;
using Veltatec.Api.eCommerce.Client.Mappers;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts;
using Veltatec.Win.UI.Extensions;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using Newtonsoft.Json;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Venda;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Delivery.Exceptions;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Helpers;
using ProdutoVW = PelnoDex.PDV.Domain.Entities.Cadastro.Produto.ProdutoVW;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Delivery.Services
{
    public abstract class DeliveryServiceBase : IDeliveryService
    {
        /// <summary>
        /// Temp folder shared by all instances; combined with JSON_PEDIDOS_FILE it forms the path
        /// of the order cache.
        /// </summary>
        protected static readonly string TEMP_PATH = Path.GetTempPath();

        /// <summary>
        /// Read from AppConfig on every access rather than captured once, so each hub call uses the
        /// company currently configured.
        /// </summary>
        protected static string Cnpj => AppConfig.Empresa.Cnpj;

        /// <summary>
        /// The provider name is part of the file name, so each provider subclass keeps its own
        /// cache file and does not overwrite another's.
        /// </summary>
        protected virtual string JSON_PEDIDOS_FILE => $"pedidos{Provider}.json";

        /// <summary>
        /// Stays null until StatusMapper is first read; GetStatusMapper then fills it for this
        /// instance.
        /// </summary>
        private IStatusMapper _statusMapper;
        /// <summary>
        /// Every read goes through GetStatusMapper, which builds the mapper for Provider only once
        /// per instance.
        /// </summary>
        public IStatusMapper StatusMapper => GetStatusMapper();

        /// <summary>
        /// Same lazy pattern as _statusMapper, filled by GetFormaPagamentoMapper.
        /// </summary>
        private IFormaPagamentoMapper _formaPagamentoMapper;
        public IFormaPagamentoMapper FormaPagamentoMapper => GetFormaPagamentoMapper();

        public abstract TipoProvider Provider { get; }

        public abstract double? ClienteId { get; }

        public abstract string Impressora { get; }

        public abstract int QuantidadeViasPedido { get; }

        /// <summary>
        /// Status and order-type lists supplied by each subclass for its platform.
        /// </summary>
        public abstract IList<StatusPedido> StatusPedidos { get; }
        public abstract IList<TipoPedido> TiposPedidos { get; }

        public virtual async Task<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> ConsultarPedidos(CancellationToken cancellationToken = default)
        {
            // A null id asks the hub for all orders of this company and provider.
            return await ConsultarPedidos(idePedido: null, cancellationToken);
        }

        /// <summary>
        /// Asks the hub only for this order, through the subclass's id translation. Every outcome
        /// returns the full query result; problems are reported only through onError, so callers
        /// must use the callback to tell success from failure.
        /// </summary>
        public virtual async Task<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> RecuperarPedido(Pedido pedido, Action<string> onError, CancellationToken cancellationToken = default)
        {
            // The query also overwrites the JSON cache with whatever this single-order query
            // returned.
            var result = await ConsultarPedidos(GetIdePedido(pedido), cancellationToken);
            if (!string.IsNullOrEmpty(result.ErroMsg))
            {
                onError?.Invoke(result.ErroMsg);
                return result;
            }
            // The match uses the order's own IdePedido, not the translated id that was sent in the
            // query.
            var pedidoResult = result.Pedidos.FirstOrDefault(p => p.IdePedido == pedido.IdePedido);
            if (pedidoResult == null)
            {
                onError?.Invoke(DeliveryHelper.GetPedidoNaoEncontradoMsg(pedido));
                return result;
            }
            // The order was found, but the hub flagged it with an error text.
            if (!string.IsNullOrEmpty(pedidoResult.Erro))
            {
                onError?.Invoke(DeliveryHelper.GetPedidoNaoPodeSerRecuperadoMsg(pedido, pedidoResult.Erro));
                return result;
            }
            return result;
        }

        /// <summary>
        /// The hub call comes first. The local record is marked concluded only if that call
        /// completes without an exception, so a hub failure leaves local state as it was. A null
        /// invoice number is sent as "0".
        /// </summary>
        public virtual async Task ConcluirPedido(PedidoAceitoVO pedidoAceito, double? numeroNf, Action<string> onSucess = null, CancellationToken cancellationToken = default)
        {
            var nCupom = numeroNf.GetValueOrDefault().ToString();
            var args = new ConcluirPedidoArgs(Cnpj, Provider, GetIdePedido(pedidoAceito), nCupom);
            await HubDeliveryHelper.ConcluirPedido(args, cancellationToken);
            OnConcluirPedidoSuccess(pedidoAceito);
            onSucess?.Invoke($"Pedido '{pedidoAceito.PedidoId}' concluído com sucesso.");
        }

        public virtual async Task ConcluirPedido(VendaVO venda, Action<string> onSucess = null, CancellationToken cancellationToken = default)
        {
            // Loads the accepted order linked to the sale, then links the sale to it before
            // concluding.
            var pedidoAceito = GetPedidoAceitoByVenda(venda);
            DeliveryBusiness.AtribuirPedidoAceitoVenda(venda, pedidoAceito);
            // Sends the invoice number when the sale has one, otherwise the sale id.
            await ConcluirPedido(pedidoAceito, venda?.NumeroNf ?? venda.Id, onSucess, cancellationToken);
        }

        /// <summary>
        /// Closes an order the store has disregarded. The local record is created or updated before
        /// the hub call, with no acceptance time and no item validation. The hub then receives no
        /// coupon number. If the hub call fails, that local record still exists but is not marked
        /// concluded.
        /// </summary>
        public virtual async Task ConcluirPedidoDesconsiderado(Pedido pedido, Action<string> onSucess, CancellationToken cancellationToken = default)
        {
            var pedidoAceito = GetPedidoAceitoDesconsiderado(pedido);
            var args = new ConcluirPedidoArgs(Cnpj, Provider, GetIdePedido(pedido), null);
            await HubDeliveryHelper.ConcluirPedido(args, cancellationToken);
            OnConcluirPedidoSuccess(pedidoAceito);
            onSucess?.Invoke(DeliveryHelper.GetPedidoCanceladoComSucessoMsg(pedidoAceito));
        }

        /// <summary>
        /// Reverses a conclusion. The hub is called first, and the local concluded flag is cleared
        /// only if that call succeeds.
        /// </summary>
        public virtual async Task CancelarConclusaoPedido(PedidoAceitoVO pedidoAceito, CancellationToken cancellationToken = default)
        {
            var args = new ConcluirPedidoArgs(Cnpj, Provider, GetIdePedido(pedidoAceito), null);
            await HubDeliveryHelper.CancelarConclusaoPedido(args, cancellationToken);
            OnCancelarConclusaoPedidoSuccess(pedidoAceito);
        }

        public virtual async Task CancelarConclusaoPedido(VendaVO venda, CancellationToken cancellationToken = default)
        {
            var pedidoAceito = GetPedidoAceitoByVenda(venda);
            await CancelarConclusaoPedido(pedidoAceito, cancellationToken);
        }

        /// <summary>
        /// Returns the stored items when they match the order. Otherwise it rebuilds the record
        /// from the order and reads the items again. It returns an empty list when the record
        /// cannot be built or the items still do not match, and reports problems through the
        /// optional warning callback.
        /// </summary>
        public virtual IList<PedidoAceitoItemVO> GetPedidoAceitoItens(Pedido pedido, Action<string> onDadosInconsistentesWarning)
        {
            if (pedido == null)
            {
                return new List<PedidoAceitoItemVO>();
            }

            // First read uses whatever is already stored for the order's external id.
            var itens = DeliveryBusiness.GetPedidoAceitoItens(pedido.IdePedido);
            // Não pode realizar física com sucesso.
            // Significa que total dos pedidoitens não é igual ao total do pedido.
            // Possíveis causas: Tratamento de decimais, Erro da regra de desconto, frete, etc...
            // No entanto, pode ser que tenha itens com valores 0 para ajustar os valores do pedido e o seu total
            var pedidoOk = itens.Count > 0 && PedidoOk();
            if (!pedidoOk)
            {
                PedidoAceitoVO pedidoAceito;
                try
                {
                    // With item validation on, this throws PedidoDeliveryInvalidoException for an
                    // order without items; that is turned into a warning and an empty result.
                    pedidoAceito = CriarOuAtualizarPedidoAceito(pedido);
                }
                catch (Exception ex)
                {
                    onDadosInconsistentesWarning?.Invoke(ex.Message);
                    return Array.Empty<PedidoAceitoItemVO>();
                }
                // Se carregar itens antes de criar pedido aceito, depois teren pedidosaceitositens adicionados no
                // criar ou atualizar pedido aceito, a lista fica grande e faz itens duplicar
                if (pedido.Itens == null || pedido.Itens.Count == 0)
                {
                    onDadosInconsistentesWarning?.Invoke(DeliveryHelper.GetPedidoNaoPossuiItensMsg(pedido));
                    return Array.Empty<PedidoAceitoItemVO>();
                }
                // Stored items existed but disagreed with the order. The warning is skipped for
                // confirmed or cancelled orders.
                if (itens.Count > 0 && StatusMapper.Map(pedido.Status).IsNotIn(StatusPedido.CONFIRMED, StatusPedido.CANCELLED))
                {
                    onDadosInconsistentesWarning?.Invoke(DeliveryHelper.GetPedidoComValoresInconsistentesMsg(pedido));
                }
                // Reads again through the record just rewritten, whose old item rows were deleted
                // and reinserted.
                itens = DeliveryBusiness.GetPedidoAceitoItens(pedidoAceito);
                pedidoOk = itens.Count > 0 && PedidoOk();
                if (!pedidoOk)
                    return Array.Empty<PedidoAceitoItemVO>();
            }
            return itens;

            // The stored and incoming item counts must match, and so must the net totals rounded
            // to 2 decimals. For example, stored 12.50 + 7.499 = 19.999 rounds to 20.00, and
            // incoming 12.50 + 7.50 = 20.00, so the items pass.
            bool PedidoOk()
            {
                // Usado o itens.Count == pedido.Itens.Count porque as
                // vezes são enviados pedidos com 2 itens iguais separados
                // na api, no pdv mostramos apenas um e somamos as quantidades
                if (pedido?.Itens == null) return false;
                // A count mismatch fails even when the totals agree, for example when the API sent
                // one product as two lines and they were merged into one stored line.
                if (itens.Count != pedido.Itens.Count) return false;
                //Quando não da quebra de frações de centavo
                var itensTotal = MathUtils.Round(itens.Sum(item => item.PrecoTotalLiquido), 2);
                // Null incoming items count as zero in the total.
                var pedidoTotal = MathUtils.Round(pedido.Itens.Sum(item => item?.TotalLiquido ?? 0), 2);
                return itensTotal == pedidoTotal;
            }
        }

        /// <summary>
        /// Decides whether a sale may start from this order. It returns (null, null) when the
        /// operator declines, (record, null) when no valid sale exists yet, and (record, sale) when
        /// an open sale exists. It throws when the record cannot be built or the linked sale is
        /// already finalized or concluded.
        /// </summary>
        public virtual (PedidoAceitoVO PedidoAceito, VendaVO Venda) ChecarSePodeEfetuarVenda(IWin32Window owner, Pedido pedido)
        {
            var control = owner as Control;
            // An order without items is allowed only after the operator confirms.
            if ((pedido?.Itens?.Count ?? 0) == 0 && !ConfirmVendaSemItens())
            {
                return (null, null);
            }

            var status = StatusMapper.Map(pedido.Status);
            // Any status other than dispatched or concluded also needs the operator's
            // confirmation.
            if (status.IsNotIn(StatusPedido.DISPATCHED, StatusPedido.CONCLUDED) && !ConfirmVendaStatus(status))
            {
                return (null, null);
            }

            // Items are not validated here, so an order the operator accepted without items still
            // gets a record.
            var pedidoAceito = CriarOuAtualizarPedidoAceito(pedido, false);
            if (pedidoAceito == null)
            {
                throw new InvalidOperationException(DeliveryHelper.GetFalhaAoCriarPedidoAceitoMsg(pedido));
            }
            var venda = VendaBusiness.GetVendaComEstadoValidoPorPedidoAceito(pedidoAceito);
            if (venda == null)
            {
                return (pedidoAceito, null);
            }
            // A sale already finalized or concluded means the order was already sold, so a new
            // sale is refused.
            if (venda.Estado.In(VendaEstadoEnum.Finalizada, VendaEstadoEnum.Concluida))
            {
                throw new InvalidOperationException(DeliveryBusiness.GetPedidoDeliveryEstaAssociadoVendaMsg(venda));
            }
            return (pedidoAceito, venda);

            bool ConfirmVendaSemItens()
            {
                var msg = "Venda de Pedido" +
                          StringUtils.NewLine(2) +
                          DeliveryHelper.GetPedidoNaoPossuiItensMsg(pedido) +
                          StringUtils.NewLine(2) +
                          "Deseja efetuar venda?";
                // InvokeIfRequired runs the dialog on the control's UI thread and returns the
                // operator's answer.
                return control
                    .InvokeIfRequired(c => PMessageBox.Confirm(c, msg, "Atenção", MessageBoxIcon.Question));
            }

            bool ConfirmVendaStatus(StatusPedido pStatusAtual)
            {
                var pedidoEstaComStatusMsg = DeliveryHelper.GetPedidoEstaComStatusMsg(pedido, pStatusAtual);
                var msg = $"Venda de Pedido" +
                          StringUtils.NewLine(2) +
                          pedidoEstaComStatusMsg +
                          StringUtils.NewLine(2) +
                          "Deseja efetuar venda?";
                return control
                    .InvokeIfRequired(c => PMessageBox.Confirm(c, msg, "Atenção", MessageBoxIcon.Question));
            }
        }

        public virtual FinanceiroMeioPagamentoEnum GetMeioPagamento(PedidoAceitoVO pedidoAceito)
        {
            // Two steps: the provider's payment text becomes a payment form, which is then turned
            // into the financial payment-method enum.
            var formaPagamento = FormaPagamentoMapper.Map(pedidoAceito.FormaPagamento);
            var meioPagamentoEnum = DeliveryHelper.MapFormaPagamentoToMeioPagamentoEnum(formaPagamento);

            return meioPagamentoEnum;
        }

        /// <summary>
        /// A sale without a delivery order id, or without a stored accepted order, falls back to
        /// cash.
        /// </summary>
        public virtual FinanceiroMeioPagamentoEnum GetMeioPagamento(VendaVO venda)
        {
            if (venda == null || string.IsNullOrEmpty(venda.DeliveryPedidoId))
            {
                return FinanceiroMeioPagamentoEnum.Dinheiro;
            }

            var pedidoAceito = GetPedidoAceitoByVenda(venda);
            if (pedidoAceito == null)
            {
                return FinanceiroMeioPagamentoEnum.Dinheiro;
            }

            return GetMeioPagamento(pedidoAceito);
        }

        /// <summary>
        /// Queries the hub and times only the hub call. Success saves the list to the cache. Any
        /// exception returns the cached list, the exception message and the time measured until the
        /// failure, which is zero if the failure happened before the stopwatch started.
        /// </summary>
        protected async Task<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> ConsultarPedidos(string idePedido, CancellationToken cancellationToken = default)
        {
            var watch = new Stopwatch();
            try
            {
                var args = new ConsultarPedidosArgs(Cnpj, Provider, idePedido);
                IList<Pedido> pedidos;

                try
                {
                    watch.Start();
                    pedidos = await HubDeliveryHelper.ConsultarPedidos(args, cancellationToken);
                }
                finally
                {
                    // Stopping in finally keeps Elapsed meaningful even when the hub call throws.
                    watch.Stop();
                }
                // The whole file is overwritten with this result, and a save failure is only
                // logged.
                SalvarPedidosJson(pedidos);
                return (pedidos, null, watch.Elapsed);
            }
            catch (Exception ex)
            {
                var pedidos = GetPedidosFromJson();
                return (pedidos, ex.Message, watch.Elapsed);
            }
        }

        /// <summary>
        /// Checks the status first, outside the try, so a wrong status always throws to the caller.
        /// Next it accepts on the hub and writes the local record. If either step fails, it
        /// rethrows when onError is null and otherwise reports through onWarning. After a
        /// successful acceptance, printing needs both items and a collection code.
        /// </summary>
        protected async Task AceitarPedido(Pedido pedido, StatusPedido[] statusArr, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default)
        {
            ValidarStatus(pedido, statusArr);
            PedidoAceitoVO pedidoAceito;
            try
            {
                var args = new AceitarPedidoArgs(Cnpj, Provider, GetIdePedido(pedido));
                await HubDeliveryHelper.AceitarPedido(args, cancellationToken);
                // Items are not validated here; an empty item list is reported after acceptance
                // instead.
                pedidoAceito = CriarOuAtualizarPedidoAceito(pedido, false);
            }
            catch
            {
                // A bare throw keeps the original exception and its stack trace.
                if (onError == null)
                    throw;
                onWarning?.Invoke(DeliveryHelper.GetFalhaAoAceitarPedidoMsg(pedido));
                return;
            }
            onSucess?.Invoke(DeliveryHelper.GetPedidoAceitoComSucessoMsg(pedidoAceito));
            if (pedido.Itens == null || pedido.Itens.Count == 0)
            {
                onWarning?.Invoke(DeliveryHelper.GetPedidoNaoPossuiItensNaoPodeSerImpressoMsg(pedidoAceito));
                return;
            }
            // Without a collection code the ticket is not printed, though the order stays
            // accepted.
            if (string.IsNullOrEmpty(pedido.CodigoColeta))
            {
                onWarning?.Invoke(DeliveryHelper.GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(pedidoAceito));
                return;
            }
            ImprimirPedidoAceito(pedidoAceito, onImprimePedidoError);
        }

        public abstract Task AceitarPedido(Pedido pedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default);

        public abstract Task AceitarPedidos(IList<Pedido> pedidos, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default);

        public abstract void ImprimirPedido(Pedido pedido, Action<string> onSucess);

        public abstract void ImprimirPedidosPendendes(IList<Pedido> pedidos, Action onCriaNovoPedido, Action<string> onWarning, Action<string> onError);

        public abstract void ImprimirPedidoAceito(PedidoAceitoVO pedidoAceito, Action<string> onError);

        /// <summary>
        /// Uses the current time and item validation, so an order without items throws.
        /// </summary>
        protected PedidoAceitoVO GetPedidoAceitoValido(Pedido pedido) => CriarOuAtualizarPedidoAceito(pedido);

        protected static void AtribuirPedidoAceitoImpressao(PedidoAceitoVO pedidoAceito)
        {
            DeliveryBusiness.AtribuirPedidoAceitoImpressao(pedidoAceito);
        }

        /// <summary>
        /// Prints every order dated from yesterday onward whose status is in statusArr and whose
        /// record is not yet printed. Any failure in the item or duplicate checks marks the record
        /// as printed, so later passes skip it, and tells the user to print on the platform.
        /// Printing itself starts in the background and is not awaited.
        /// </summary>
        protected void ImprimirPedidosPendendesValidos(IList<Pedido> pedidos, StatusPedido[] statusArr, Action onCriaNovoPedido, Action<string> onError, Func<Pedido, PedidoAceitoVO, Func<string, string>, bool> onValidaStatusPedido)
        {
            if (pedidos == null || pedidos.Count == 0)
            {
                return;
            }
            // Midnight of the previous day, so orders from yesterday and today pass the date
            // filter.
            var data = DateTime.Now.Date.AddDays(-1);
            // Orders with no date are excluded.
            var pedidosValidoParaImpressao = pedidos.Where(p => p.Data != null && p.Data.Value.Date >= data && StatusMapper.Map(p.Status).IsIn(statusArr)).ToList();
            if (pedidosValidoParaImpressao.Count == 0)
            {
                return;
            }
            foreach (var item in pedidosValidoParaImpressao)
            {
                if (string.IsNullOrEmpty(item?.IdePedido)) continue;
                // Orders without an id or without items are skipped silently and stay unprinted.
                if (item.Itens == null || item.Itens.Count == 0) continue;

                // The instance exists so the lambdas can name its properties. The lookup fills
                // only these four columns and, when nothing is stored, falls back to creating the
                // record with item validation.
                var pedidoAceito = new PedidoAceitoVO();
                try
                {
                    pedidoAceito = 
                        DeliveryBusiness.GetPedidoByIdePedido(item.IdePedido, expressions: ExpressionList.New(
                            () => pedidoAceito.Id,
                            () => pedidoAceito.PedidoId,
                            () => pedidoAceito.CodigoColeta,
                            () => pedidoAceito.IsImpresso)) ??
                        CriarOuAtualizarPedidoAceito(item);
                }
                catch (PedidoDeliveryInvalidoException ex)
                {
                    onError(ex.Message);
                    continue;
                }
                catch (Exception ex)
                {
                    onError(DeliveryHelper.GetFalhaAoCriarPedidoAceitoMsg(item, ex));
                    continue;
                }

                // A null IsImpresso counts as not printed.
                if (pedidoAceito.IsImpresso.GetValueOrDefault())
                {
                    // Imprime apenas o que esta pendente de impressão
                    continue;
                }

                // The optional callback receives FormataMsg so its messages can add the platform
                // hint; returning false skips the order without marking it.
                if (onValidaStatusPedido != null && !onValidaStatusPedido(item, pedidoAceito, FormataMsg))
                {
                    continue;
                }
                try
                {
                    // An empty result skips the order without marking it printed, so a later pass
                    // will try again.
                    if (GetPedidoAceitoItens(item, null) is not {Count: > 0})
                    {
                        continue;
                    }
                }
                catch (Exception ex)
                {
                    onError?.Invoke(FormataMsg(DeliveryHelper.GetFalhaAoImprimirPedidoAceitoMsg(item, ex)));
                    // Marking it printed stops every later pass from retrying this order.
                    AtribuirPedidoAceitoImpressao(pedidoAceito);
                    continue;
                }
                try
                {
                    // Throws when the item totals disagree with the subtotal and identical lines
                    // are found.
                    ValidarItensDuplicados(item);
                }
                catch (Exception ex)
                {
                    onError?.Invoke(FormataMsg(DeliveryHelper.GetFalhaAoImprimirPedidoAceitoMsg(item, ex)));
                    AtribuirPedidoAceitoImpressao(pedidoAceito);
                    continue;
                }
                // The new-order notification fires before printing starts, not after it ends.
                onCriaNovoPedido?.Invoke();
                // Printing runs through TaskUtils.RunContinueWith; the continuation reports a
                // faulted run through onError while the loop moves on.
                TaskUtils.RunContinueWith(() => ImprimirPedidoAceito(pedidoAceito, onError),
                    tcs =>
                    {
                        if (tcs.IsFaulted)
                        {
                            onError?.Invoke(FormataMsg(DeliveryHelper.GetFalhaAoImprimirPedidoAceitoMsg(pedidoAceito, tcs.Exception)));
                        }
                    });
            }

            string FormataMsg(string msg)
            {
                // The provider's display name is looked up for each message.
                var msgPartner = DeliveryBusiness.GetProviderDisplayName((int)Provider);
                return msg + StringUtils.NewLine(2) + $"Será necessário verificar e imprimir o pedido na plataforma {msgPartner}.";
            }
        }

        protected void ValidarStatus(Pedido pedido, StatusPedido[] statusArr)
        {
            // An empty status array accepts any status.
            if (statusArr.Length == 0)
                return;

            if (StatusMapper.Map(pedido.Status).IsNotIn(statusArr))
            {
                throw new InvalidOperationException(DeliveryHelper.GetPedidoNaoEstaComStatusMsg(pedido, statusArr));
            }
        }

        private static void OnConcluirPedidoSuccess(PedidoAceitoVO pedidoAceito)
        {
            // Sets the local concluded flag; it is called only after the hub call has returned.
            DeliveryBusiness.AtribuirPedidoAceitoConcluido(pedidoAceito, true);
        }

        private static void OnCancelarConclusaoPedidoSuccess(PedidoAceitoVO pedidoAceito)
        {
            DeliveryBusiness.AtribuirPedidoAceitoConcluido(pedidoAceito, false);
        }

        private void SalvarPedidosJson(IList<Pedido> pedidos)
        {
            try
            {
                // Serializes the full list; a null list is written as a JSON null.
                var json = JsonConvert.SerializeObject(pedidos);
                var filePath = Path.Combine(TEMP_PATH, JSON_PEDIDOS_FILE);
                File.WriteAllText(filePath, json);
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao salvar arquivo temporário '{JSON_PEDIDOS_FILE}' em '{TEMP_PATH}'.", SistemaLogTipoEnum.Erro);
            }
        }

        /// <summary>
        /// A missing file, a null deserialization result or any read error all give an empty list,
        /// so callers never get null.
        /// </summary>
        private IList<Pedido> GetPedidosFromJson()
        {
            try
            {
                var filePath = Path.Combine(TEMP_PATH, JSON_PEDIDOS_FILE);
                if (!File.Exists(filePath))
                {
                    return new List<Pedido>();
                }
                var json = File.ReadAllText(filePath);
                return JsonConvert.DeserializeObject<IList<Pedido>>(json) ?? new List<Pedido>();
            }
            catch (Exception ex)
            {
                LogHelper.GravarLogTask(ex, $"Falha ao ler arquivo temporário '{JSON_PEDIDOS_FILE}' em '{TEMP_PATH}'.", SistemaLogTipoEnum.Erro);
                return new List<Pedido>();
            }
        }

        /// <summary>
        /// Created once per instance from Provider, on first use.
        /// </summary>
        private IStatusMapper GetStatusMapper()
        {
            if (this._statusMapper == null)
            {
                _statusMapper = StatusMapperFactory.Create(this.Provider);
            }
            return _statusMapper;
        }

        private IFormaPagamentoMapper GetFormaPagamentoMapper()
        {
            if (this._formaPagamentoMapper == null)
            {
                _formaPagamentoMapper = FormaPagamentoMapperFactory.Create(this.Provider);
            }
            return _formaPagamentoMapper;
        }

        /// <summary>
        /// No acceptance time and no item validation, for orders that are being closed without a
        /// sale.
        /// </summary>
        private PedidoAceitoVO GetPedidoAceitoDesconsiderado(Pedido pedido)
        {
            return CriarOuAtualizarPedidoAceito(pedido, null, false);
        }

        /// <summary>
        /// Stamps the current time as the acceptance time.
        /// </summary>
        private PedidoAceitoVO CriarOuAtualizarPedidoAceito(Pedido pedido, bool isValidarItens = true)
        {
            return CriarOuAtualizarPedidoAceito(pedido, DateTime.Now, isValidarItens);
        }

        /// <summary>
        /// Upserts the local record and replaces all of its item rows in one transaction. Any
        /// exception rolls back and is rethrown. If IncluirPedidoAceito returns null, the
        /// transaction commits with no items and a PedidoDeliveryInvalidoException follows.
        /// </summary>
        private PedidoAceitoVO CriarOuAtualizarPedidoAceito(Pedido pedido, DateTime? dataHoraAceitacao, bool isValidarItens)
        {
            if (isValidarItens) ValidarItens(pedido);
            PedidoAceitoVO pedidoAceito;
            // The using declaration disposes the entity manager after the return or the throw.
            using var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity));
            try
            {
                em.BeginTransaction();

                var args = new IncluiDeliveryPedidoAceitoBusinessArgs()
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
                    DataHoraAceitacao = dataHoraAceitacao,
                    Provider = (int)pedido.Provider,
                };
                pedidoAceito = DeliveryBusiness.IncluirPedidoAceito(em, args);
                if (pedidoAceito != null)
                {
                    var pedidoAceitoItem = new PedidoAceitoItemVO();
                    // Deleting old rows first makes repeated calls replace items rather than add
                    // duplicates.
                    em.Delete(pedidoAceitoItem, DetachedCriteria.New(() => pedidoAceitoItem.PedidoAceito.Id == pedidoAceito.Id));
                    var itens = pedido?.Itens ?? Enumerable.Empty<PedidoItem>();
                    foreach (var item in itens)
                    {
                        var codigo = GetCodigoOrigem(item);
                        var produto = GetProduto(em, pedido, codigo);
                        var qtd = item.Qtd ?? 0;
                        
                        // Price comes from the item, then the product's table price, then zero.
                        var precoBruto = item.Preco ?? produto?.PrecoTabela ?? 0M;
                        // With no total sent, a price of 5.50 and a quantity of 3 give 16.50.
                        var totalBruto = item.TotalBruto ?? precoBruto * qtd;

                        var descontoVlr = item.DescontoVlr ?? 0M;
                        var freteVlr = item.FreteVlr ?? 0M;
                        // Only the first non-null of the three tax values is used.
                        var taxaVlr = item.Taxa1Vlr ?? item.Taxa2Vlr ?? item.Taxa3Vlr ?? 0;
                        // With no net total sent, 16.50 − 1.50 discount + 2.00 freight + 0.50 tax
                        // = 17.50.
                        var totalLiquido = item.TotalLiquido ?? totalBruto - descontoVlr + freteVlr + taxaVlr;
                        
                        // An empty description or EAN falls back to the product's value.
                        var descricao = !string.IsNullOrEmpty(item?.Descricao) ? item.Descricao : produto?.Descricao;
                        var ean = !string.IsNullOrEmpty(item?.EAN) ? item.EAN : produto?.Ean;

                        DeliveryBusiness.IncluirPedidoAceitoItem(em, pedidoAceito, produto, codigo, descricao, ean, qtd, precoBruto, totalBruto,  descontoVlr, freteVlr, taxaVlr, totalLiquido);
                    }
                }

                em.CommitTransaction();
            }
            catch
            {
                em.RollbackTransaction();
                throw;
            }
            // Reached only after commit; a null record becomes a PedidoDeliveryInvalidoException.
            return pedidoAceito ?? throw new PedidoDeliveryInvalidoException(DeliveryHelper.GetFalhaAoCriarPedidoAceitoMsg(pedido));
        }

        /// <summary>
        /// Subclass hooks: map an item to its origin code and look up the product within the open
        /// transaction.
        /// </summary>
        protected abstract string GetCodigoOrigem(PedidoItem item);

        protected abstract ProdutoVW GetProduto(IEntityManager em, Pedido pedido, string codigo);

        /// <summary>
        /// Translate between local and platform order ids for hub calls.
        /// </summary>
        protected abstract string GetIdePedido(Pedido pedido);
        protected abstract string GetIdePedido(PedidoAceitoVO pedidoAceito);

        private static void ValidarItens(Pedido pedido)
        {
            // A null order passes; only a present order with no items is rejected.
            if (pedido == null) return;
            if (pedido.Itens == null || pedido.Itens.Count == 0)
            {
                throw new PedidoDeliveryInvalidoException(DeliveryHelper.GetPedidoNaoPossuiItensMsg(pedido));
            }
        }

        /// <summary>
        /// Passes when the summed gross item totals, with nulls counted as zero, equal the subtotal
        /// at 2 decimals. Otherwise it groups lines by description, reference, quantity, price and
        /// gross total; anonymous types compare by value. Any group of two or more throws, with one
        /// message per group. A mismatch without duplicates passes.
        /// </summary>
        private static void ValidarItensDuplicados(Pedido pedido)
        {
            var totalItens = pedido.Itens.Sum(i => i.TotalBruto ?? 0);
            if (MathUtils.Round(totalItens, 2) == MathUtils.Round(pedido.SubTotal, 2))
                return;
            var agrupados = pedido.Itens
                .Select(p => new
                {
                    p.Descricao,
                    p.Referencia,
                    p.Qtd,
                    p.Preco,
                    p.TotalBruto
                })
                .GroupBy(p => p)
                .Select(g => new
                {
                    g.Key.Descricao,
                    g.Key.Referencia,
                    Count = g.Count()
                })
                .ToList();
            // For example, two lines "X", quantity 1, price 5.00, total 5.00 form one group with a
            // count of 2 and trigger the exception.
            var iguais = agrupados
                .Where(i => i.Count > 1)
                .ToList();
            if (iguais.Count > 0)
            {
                var msgs = iguais
                    .Select(i => DeliveryHelper.GetPedidoItemComProdutoDuplicadosMsg(pedido, i.Referencia, i.Descricao) ?? "")
                    .ToList();
                throw new InvalidOperationException( string.Join( StringUtils.NewLine(1), msgs ) );
            }
        }

        /// <summary>
        /// Fills only these four fields of the accepted order linked to the sale.
        /// </summary>
        private static PedidoAceitoVO GetPedidoAceitoByVenda(VendaVO venda)
        {
            var pedidoAceito = new PedidoAceitoVO();
            pedidoAceito = DeliveryBusiness.GetPedidoAceitoByVenda(venda, expressions: ExpressionList.New(
                () => pedidoAceito.PedidoId,
                () => pedidoAceito.IdePedido,
                () => pedidoAceito.VendaId,
                () => pedidoAceito.FormaPagamento));
            return pedidoAceito;
        }
    }
}

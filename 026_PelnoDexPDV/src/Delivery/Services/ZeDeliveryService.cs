/*
 * Implements the ZeDelivery flow on top of DeliveryServiceBase: it accepts created orders, prints
 * accepted ones and matches items to local products by their reference. The base class does the
 * status validation, the acceptance and the pending-print loop. These overrides give the status
 * sets, the pickup-code filter, the item code and the order identifiers. The printer and the copy
 * count come from AppConfig.ZeDelivery.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Delivery.Helpers;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PelnoDex.PDV.Delivery.Services
{
    public class ZeDeliveryService : DeliveryServiceBase
    {
        protected override string JSON_PEDIDOS_FILE => "pedidosZe.json";
        public override TipoProvider Provider => TipoProvider.ZeDelivery;
        public override double? ClienteId => AppConfig.ZeDelivery.ClienteId;
        public override string Impressora => AppConfig.ZeDelivery.Impressora;
        public override int QuantidadeViasPedido => AppConfig.ZeDelivery.QuantidadeViasPedido;
        /// <summary>
        /// Unlike VipCommerce, Turbo orders are included.
        /// </summary>
        public override IList<TipoPedido> TiposPedidos => new[] { TipoPedido.Comum, TipoPedido.Retirada, TipoPedido.Turbo };

        /// <summary>
        /// The statuses the hub reports for ZeDelivery orders.
        /// </summary>
        public override IList<StatusPedido> StatusPedidos => new[] { StatusPedido.CREATED, StatusPedido.CONFIRMED, StatusPedido.DISPATCHED, StatusPedido.CONCLUDED, StatusPedido.DISREGARDED, StatusPedido.CANCELLED };

        public override async Task AceitarPedido(Pedido pedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default)
        {
            // Only orders still in CREATED may be accepted.
            var statusArray = new[] { StatusPedido.CREATED };
            await AceitarPedido(pedido, statusArray, onSucess, onWarning, onError, onImprimePedidoError, cancellationToken);
        }

        public override async Task AceitarPedidos(IList<Pedido> pedidos, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default)
        {
            if (pedidos == null || pedidos.Count == 0)
            {
                return;
            }

            var statusArray = new[] { StatusPedido.CREATED };
            // Orders with a null or empty item list are skipped, as are any whose mapped status is
            // not CREATED.
            var pedidosFind = pedidos.Where(p => StatusMapper.Map(p.Status).In(statusArray) && p.Itens?.Count > 0);

            foreach (var pedido in pedidosFind)
            {
                // Each acceptance is awaited before the next one begins.
                await AceitarPedido(pedido, statusArray, onSucess, onWarning, onError, onImprimePedidoError, cancellationToken);
            }
        }

        public override void ImprimirPedido(Pedido pedido, Action<string> onSucess)
        {
            // Only an accepted order, or one already on its way, is printed.
            ValidarStatus(pedido, new[] { StatusPedido.CONFIRMED, StatusPedido.DISPATCHED });
            var pedidoAceito = GetPedidoAceitoValido(pedido);
            // Prints to the configured printer with the configured number of copies. An exception
            // here skips the success callback and propagates to the caller.
            PrintEngineHelper.ImprimirZeDeliveryPedidoAceito(pedidoAceito, Impressora, QuantidadeViasPedido, false);
            // Success is reported only after printing returns.
            onSucess?.Invoke(DeliveryHelper.GetPedidoImpressoComSucessoMsg(pedidoAceito));
        }

        public override void ImprimirPedidosPendendes(IList<Pedido> pedidos, Action onCriaNovoPedido, Action<string> onWarning, Action<string> onError)
        {
            // Accepted orders not yet printed are printed; an order without its pickup code is
            // only warned about.
            ImprimirPedidosPendendesValidos(pedidos, new[] { StatusPedido.CONFIRMED }, onCriaNovoPedido, onError, (pedido, pedidoAceito, formataMsg) =>
            {
                // Any non-empty pickup code passes, while a null or empty one fails. formataMsg is
                // supplied by the base loop and formats the warning text for this order.
                if (!string.IsNullOrEmpty(pedido.CodigoColeta))
                {
                    return true;
                }
                onWarning?.Invoke(formataMsg(DeliveryHelper.GetPedidoNaoContemCodigoDeColetaNaoPodeSerImpressoMsg(pedidoAceito)));
                return false;
            });
        }

        public override void ImprimirPedidoAceito(PedidoAceitoVO pedidoAceito, Action<string> onError)
        {
            try
            {
                PrintEngineHelper.ImprimirZeDeliveryPedidoAceito(pedidoAceito, Impressora, QuantidadeViasPedido, false);
            }
            catch (Exception ex)
            {
                // Print failures go to onError instead of propagating, unlike in ImprimirPedido.
                onError?.Invoke(DeliveryHelper.GetFalhaAoImprimirPedidoAceitoMsg(pedidoAceito, ex));
            }
        }

        protected override string GetCodigoOrigem(PedidoItem item)
        {
            // The item's Referencia string is the code used to match the local product.
            return item.Referencia;
        }

        protected override ProdutoVW GetProduto(IEntityManager em, Pedido pedido, string codigo)
        {
            // The code stays a string and is matched through the ZeDelivery-specific query on the
            // configured price table.
            return ProdutoBusiness.GetProdutoByCodigoZeDelivery(em, codigo, AppConfig.Ambiente.TabelaPreco.Id);
        }

        protected override string GetIdePedido(Pedido pedido)
        {
            // ZeDelivery orders and accepted orders are both identified by IdePedido.
            return pedido.IdePedido;
        }

        protected override string GetIdePedido(PedidoAceitoVO pedidoAceito)
        {
            return pedidoAceito.IdePedido;
        }
    }
}

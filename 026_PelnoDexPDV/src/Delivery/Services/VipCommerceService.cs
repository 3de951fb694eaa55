/*
 * Implements the VipCommerce delivery flow on top of DeliveryServiceBase: it accepts created
 * orders, hands accepted orders to the business layer for printing, and maps order items to local
 * products. The base-class helpers do the status checks and the acceptance itself. These overrides
 * supply the status sets, the item code and the order identifiers. Printing goes through
 * DeliveryBusiness, and no printer or copy count is configured here.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Manager;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Business.Operacoes.Delivery;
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
    public class VipCommerceService : DeliveryServiceBase
    {
        protected override string JSON_PEDIDOS_FILE => "pedidosVip.json";
        public override TipoProvider Provider => TipoProvider.VipCommerce;
        public override double? ClienteId => AppConfig.VipCommerce.ClienteId;
        public override string Impressora => string.Empty;
        public override int QuantidadeViasPedido => 0;
        /// <summary>
        /// Turbo orders are not among the VipCommerce order types.
        /// </summary>
        public override IList<TipoPedido> TiposPedidos => new[] { TipoPedido.Comum, TipoPedido.Retirada };

        /// <summary>
        /// The statuses the hub reports for VipCommerce orders.
        /// </summary>
        public override IList<StatusPedido> StatusPedidos => new[] { StatusPedido.CREATED, StatusPedido.CONFIRMED, StatusPedido.INVOICING, StatusPedido.DISPATCHED, StatusPedido.CONCLUDED, StatusPedido.CANCELLED };

        public override async Task AceitarPedido(Pedido pedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default)
        {
            // Only an order still in attendance (created) may be accepted.
            await AceitarPedido(pedido, new[] { StatusPedido.CREATED }, onSucess, onWarning, onError, onImprimePedidoError, cancellationToken);
        }

        public override async Task AceitarPedidos(IList<Pedido> pedidos, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default)
        {
            if (pedidos == null || pedidos.Count == 0)
            {
                return;
            }

            var statusArray = new[] { StatusPedido.CREATED };
            // An order is accepted only when its mapped status is CREATED and it has at least one
            // item. A null item list counts as none, since null > 0 is false.
            foreach (var pedido in pedidos.Where(p => StatusMapper.Map(p.Status).In(statusArray) && p.Itens?.Count > 0))
            {
                // Orders are accepted one at a time, each awaited before the next starts.
                await AceitarPedido(pedido, statusArray, onSucess, onWarning, onError, onImprimePedidoError, cancellationToken);
            }
        }

        public override void ImprimirPedido(
            Pedido pedido,
            Action<string> onSucess)
        {
            StatusPedido[] statusArray = StatusPedidos.ToArray();
            // Any status the hub reports for VipCommerce passes here, whereas ZeDelivery prints
            // only confirmed or dispatched orders.
            ValidarStatus(pedido, statusArray);
            PedidoAceitoVO pedidoAceito = GetPedidoAceitoValido(pedido);
            // The accepted order is handed to DeliveryBusiness rather than sent to a printer.
            DeliveryBusiness.AtribuirPedidoAceitoImpressao(pedidoAceito);
        }

        public override void ImprimirPedidosPendendes(
            IList<Pedido> pedidos,
            Action onCriaNovoPedido,
            Action<string> onWarning,
            Action<string> onError)
        {
            StatusPedido[] statusArray = StatusPedidos.ToArray();
            // The filter passed to the base accepts every order, so no pickup-code check applies
            // to VipCommerce.
            ImprimirPedidosPendendesValidos(
                pedidos,
                statusArray,
                onCriaNovoPedido,
                onError,
                (pedido, pedidoAceito, _) => true);
        }

        public override void ImprimirPedidoAceito(
            PedidoAceitoVO pedidoAceito,
            Action<string> onError)
        {
            try
            {
                DeliveryBusiness.AtribuirPedidoAceitoImpressao(pedidoAceito);
            }
            catch (Exception ex)
            {
                // A failure is reported through onError and is not rethrown.
                onError?.Invoke(DeliveryHelper.GetFalhaAoImprimirPedidoAceitoMsg(pedidoAceito, ex));
            }
        }

        protected override string GetCodigoOrigem(PedidoItem item)
        {
            return Convert.ToString(item.Produto);
        }

        protected override ProdutoVW GetProduto(IEntityManager em, Pedido pedido, string codigo)
        {
            return ProdutoBusiness.GetProdutoByCodigo(em, Convert.ToDouble(codigo), AppConfig.Ambiente.TabelaPreco.Id);
        }

        protected override string GetIdePedido(Pedido pedido)
        {
            // VipCommerce orders are identified by Codigo, and accepted orders by PedidoId.
            return pedido.Codigo;
        }

        protected override string GetIdePedido(PedidoAceitoVO pedidoAceito)
        {
            return pedidoAceito.PedidoId;
        }
    }
}

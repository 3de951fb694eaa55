/*
 * Declares what a delivery provider must offer: querying the hub's orders, accepting and printing
 * them, concluding an order or undoing that from an accepted order or from a sale, and mapping its
 * payment to a financial payment means. Results come back either as tuples holding the orders, an
 * error message and a response time, or through the string callbacks passed in. The asynchronous
 * calls take an optional cancellation token.
 */
using Veltatec.Api.eCommerce.Client.Enums;
using Veltatec.Api.eCommerce.Client.Mappers;
using Veltatec.Api.eCommerce.Client.Results;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.ZeDelivery;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace PelnoDex.PDV.Delivery.Services
{
    /// <summary>
    /// A delivery provider's service: the hub's orders, their acceptance, printing and conclusion,
    /// and the sale made from them.
    /// </summary>
    public interface IDeliveryService
    {
        IStatusMapper StatusMapper { get; }
        IFormaPagamentoMapper FormaPagamentoMapper { get; }
        TipoProvider Provider { get; }
        double? ClienteId { get; }
        string Impressora { get; }
        int QuantidadeViasPedido { get; }
        IList<StatusPedido> StatusPedidos { get; }
        IList<TipoPedido> TiposPedidos { get; }

        /// <summary>
        /// This call and RecuperarPedido share one tuple shape, so callers can handle both results
        /// the same way, with ResponseTime nullable.
        /// </summary>
        Task<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> ConsultarPedidos(CancellationToken cancellationToken = default);
        Task<(IList<Pedido> Pedidos, string ErroMsg, TimeSpan? ResponseTime)> RecuperarPedido(Pedido pedido, Action<string> onError, CancellationToken cancellationToken = default);
        /// <summary>
        /// The two overloads conclude from an accepted order plus a nullable invoice number, or
        /// from a sale; onSucess defaults to null, so no callback is given unless one is passed.
        /// </summary>
        Task ConcluirPedido(PedidoAceitoVO pedidoAceito, double? numeroNf, Action<string> onSucess = null, CancellationToken cancellationToken = default);
        Task ConcluirPedido(VendaVO venda, Action<string> onSucess = null, CancellationToken cancellationToken = default);
        Task ConcluirPedidoDesconsiderado(Pedido pedido, Action<string> onSucess, CancellationToken cancellationToken = default);
        /// <summary>
        /// These overloads mirror the ConcluirPedido pair, taking either the accepted order or the
        /// sale.
        /// </summary>
        Task CancelarConclusaoPedido(PedidoAceitoVO pedidoAceito, CancellationToken cancellationToken = default);
        Task CancelarConclusaoPedido(VendaVO venda, CancellationToken cancellationToken = default);
        IList<PedidoAceitoItemVO> GetPedidoAceitoItens(Pedido pedido, Action<string> onDadosInconsistentesWarning);
        (PedidoAceitoVO PedidoAceito, VendaVO Venda) ChecarSePodeEfetuarVenda(IWin32Window owner, Pedido pedido);
        FinanceiroMeioPagamentoEnum GetMeioPagamento(PedidoAceitoVO pedidoAceito);
        FinanceiroMeioPagamentoEnum GetMeioPagamento(VendaVO venda);
        /// <summary>
        /// Print failures get their own callback, apart from the general error one; AceitarPedidos
        /// takes the same callbacks for a list of orders.
        /// </summary>
        Task AceitarPedido(Pedido pedido, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default);
        Task AceitarPedidos(IList<Pedido> pedidos, Action<string> onSucess, Action<string> onWarning, Action<string> onError, Action<string> onImprimePedidoError, CancellationToken cancellationToken = default);
        void ImprimirPedido(Pedido pedido, Action<string> onSucess);
        void ImprimirPedidosPendendes(IList<Pedido> pedidos, Action onCriaNovoPedido, Action<string> onWarning, Action<string> onError);
        void ImprimirPedidoAceito(PedidoAceitoVO pedidoAceito, Action<string> onError);
    }
}

/*
 * Calls an order hub over HTTP for four operations: query orders, accept, conclude, and undo a
 * conclusion. Each public method builds an anonymous request from its args and converts the
 * provider with EnumUtils.Description. It posts the request as JSON through PostJsonAsync. A null
 * response or any status other than 1 counts as failure and throws InvalidOperationException, with
 * a message built by the matching Montar method. Only the query reads a payload: the response's
 * json field is unzipped from Base64, deserialized into Pedido objects and stamped with the
 * requested provider.
 */
using Veltatec.Api.eCommerce.Client.Arguments;
using Veltatec.Api.eCommerce.Client.Models;
using Veltatec.Api.eCommerce.Client.Results;
using Veltatec.Api.Shared.Utils;
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Veltatec.Api.eCommerce.Client.Helpers
{
    public static class HubDeliveryHelper
    {
        public static async Task<IList<Pedido>> ConsultarPedidos(ConsultarPedidosArgs args, CancellationToken cancellationToken = default)
        {
            // The provider is sent as the text from EnumUtils.Description, not as the enum itself.
            var req = new
            {
                args.Cnpj,
                Provider = EnumUtils.Description(args.Provider),
                args.IdePedido
            };

            var resp = await PostJsonAsync<OprSysResp>("pedidos", req, cancellationToken);
            // A null result from the post is reported with the fixed reason "Resposta inválida.";
            // the status check below needs a non-null response.
            if (resp == null)
            {
                throw new InvalidOperationException(MontarErroConsultarPedidos("Resposta inválida."));
            }

            // Any status other than 1 is a failure. The hub's descricao becomes the reason, or a
            // retry hint when it is null or empty.
            if (resp.status != 1)
            {
                throw new InvalidOperationException(MontarErroConsultarPedidos(GetErroDescricao(resp.descricao)));
            }

            // The order list arrives compressed: json is Base64 text that must be unzipped to JSON
            // before it can be deserialized.
            var json = CompressUtils.UnZipFromBase64String(resp.json);
            var pedidos = SerializationUtils.JsonToObject<IList<Pedido>>(json);
            // Provider is JsonIgnore on Pedido, so it is filled in here from the request args;
            // every returned order gets args.Provider.
            pedidos.SetProvider(args.Provider);
            return pedidos;
        }

        public static async Task AceitarPedido(AceitarPedidoArgs args, CancellationToken cancellationToken = default)
        {
            var req = new
            {
                args.Cnpj,
                args.IdePedido,
                Provider = EnumUtils.Description(args.Provider)
            };

            // Accepting checks only the status; no payload is read from the response.
            var resp = await PostJsonAsync<OprSysResp>("PedidoConfirmado", req, cancellationToken);
            if (resp == null)
            {
                throw new InvalidOperationException(MontarErroAceitarPedido("Resposta inválida."));
            }

            if (resp.status != 1)
            {
                throw new InvalidOperationException(MontarErroAceitarPedido(GetErroDescricao(resp.descricao)));
            }
        }

        public static async Task ConcluirPedido(ConcluirPedidoArgs args, CancellationToken cancellationToken = default)
        {
            var req = new
            {
                args.Cnpj,
                args.IdePedido,
                args.NCupom,
                Provider = EnumUtils.Description(args.Provider)
            };

            // NCupom is sent as given in the args; CancelarConclusaoPedido posts to this same
            // resource.
            var resp = await PostJsonAsync<OprSysResp>("PedidoConcluido", req, cancellationToken);
            if (resp == null)
            {
                throw new InvalidOperationException(MontarErroConcluirPedido("Resposta inválida."));
            }

            if (resp.status != 1)
            {
                throw new InvalidOperationException(MontarErroConcluirPedido(GetErroDescricao(resp.descricao)));
            }
        }

        public static async Task CancelarConclusaoPedido(ConcluirPedidoArgs args, CancellationToken cancellationToken = default)
        {
            // Undoing a conclusion posts to the same PedidoConcluido resource as ConcluirPedido
            // but with NCupom fixed to "0", so args.NCupom is ignored here; only the error header
            // differs.
            var req = new
            {
                args.Cnpj,
                args.IdePedido,
                NCupom = "0",
                Provider = EnumUtils.Description(args.Provider)
            };

            var resp = await PostJsonAsync<OprSysResp>("PedidoConcluido", req, cancellationToken);
            if (resp == null)
            {
                throw new InvalidOperationException(MontarErroCancelarConclusao("Resposta inválida."));
            }

            if (resp.status != 1)
            {
                throw new InvalidOperationException(MontarErroCancelarConclusao(GetErroDescricao(resp.descricao)));
            }
        }

        /// <summary>
        /// A null or empty descricao is replaced by "Tente novamente mais tarde.", so every failure
        /// message has a reason line.
        /// </summary>
        private static string GetErroDescricao(string descricao)
        {
            return string.IsNullOrEmpty(descricao) ? "Tente novamente mais tarde." : descricao;
        }

        private static async Task<T> PostJsonAsync<T>(string resource, object obj, CancellationToken cancellationToken = default) where T : class
        {
            // All four calls share one base address and a 30-second timeout, and pass the caller's
            // cancellation token through.
            return await HttpClientUtils.PostJsonAsync<T>("https://app.orderhub.example/hubapi/api", resource, obj, TimeSpan.FromSeconds(30), cancellationToken);
        }

        private static string NewLine(int total = 1) => StringUtils.NewLine(total);

        /// <summary>
        /// Extension method used on the deserialized list; it writes the provider into each order
        /// in place and returns nothing.
        /// </summary>
        private static void SetProvider(this IList<Pedido> pedido, Enums.TipoProvider provider)
        {
            for (var i = 0; i < pedido.Count; i++)
            {
                pedido[i].Provider = provider;
            }
        }

        internal static string MontarErroConsultarPedidos(string motivo)
        {
            // Each Montar method gives the action's header, then NewLine(2), then the reason. For
            // example, a null query response gives "Falha ao consultar pedidos." followed by
            // "Resposta inválida.".
            var sb = new StringBuilder("Falha ao consultar pedidos.");
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        internal static string MontarErroAceitarPedido(string motivo)
        {
            var sb = new StringBuilder("Falha ao aceitar pedido.");
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        internal static string MontarErroConcluirPedido(string motivo)
        {
            var sb = new StringBuilder("Falha ao concluir pedido.");
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }

        internal static string MontarErroCancelarConclusao(string motivo)
        {
            var sb = new StringBuilder("Falha ao cancelar conclusão de pedido.");
            sb.AppendFormat("{0}{1}", NewLine(2), motivo);
            return sb.ToString();
        }
    }
}

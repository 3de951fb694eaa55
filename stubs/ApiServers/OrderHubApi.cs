// Stand-in for the vendor's delivery order hub (hubapi): orders per store and provider kept in
// memory; "novopedido" plays the marketplace and places an order.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ApiServers
{
    public class OrderHubApi
    {
        public class Pedido { public string Cnpj, Provider; public JObject Dados; }

        /// <summary>
        /// Platform statuses by provider: created, confirmed, concluded.
        /// </summary>
        private static readonly Dictionary<string, string[]> Statuses = new Dictionary<string, string[]>
        {
            ["HUBDELIVERY"] = new[] { "CREATED", "CONFIRMED", "CONCLUDED" },
            ["VIPCOMMERCE"] = new[] { "Atendimento", "Em separação", "Entregue" }
        };

        private readonly ConcurrentDictionary<string, Pedido> _pedidos = new ConcurrentDictionary<string, Pedido>();

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["POST novopedido"] = (arg, body) => Reply.Json(NovoPedido(ApiServer.ReadJson(body)));
            routes["POST pedidos"] = (arg, body) => Reply.Json(Pedidos(ApiServer.ReadJson(body)));
            routes["POST PedidoConfirmado"] = (arg, body) => Reply.Json(Confirmar(ApiServer.ReadJson(body)));
            routes["POST PedidoConcluido"] = (arg, body) => Reply.Json(Concluir(ApiServer.ReadJson(body)));
        }

        private static object Falha(string descricao) => new { status = 0, descricao };

        private object NovoPedido(JObject req)
        {
            var provider = (string)req["Provider"];
            if (provider == null || !Statuses.ContainsKey(provider) || !Docs.IsCnpj((string)req["Cnpj"]))
                return Falha("Loja ou provider inválido.");

            var dados = (JObject)req["Pedido"] ?? new JObject();
            var idePedido = ApiServer.NewId();
            dados["idePedido"] = idePedido;
            dados["Status"] = Statuses[provider][0];
            dados["Data"] = dados["Data"] ?? DateTime.Now;
            _pedidos[idePedido] = new Pedido { Cnpj = Docs.Digits((string)req["Cnpj"]), Provider = provider, Dados = dados };
            return new { status = 1, idePedido };
        }

        private object Pedidos(JObject req)
        {
            var idePedido = (string)req["IdePedido"];
            var cnpj = Docs.Digits((string)req["Cnpj"]);
            var provider = (string)req["Provider"];
            lock (_pedidos)
            {
                var pedidos = _pedidos.Values
                    .Where(p => p.Cnpj == cnpj && p.Provider == provider && (string.IsNullOrEmpty(idePedido) || (string)p.Dados["idePedido"] == idePedido))
                    .Select(p => p.Dados)
                    .ToList();
                if (!string.IsNullOrEmpty(idePedido) && pedidos.Count == 0)
                    return Falha("Pedido não encontrado.");

                return new { status = 1, json = Docs.ZipToBase64(JsonConvert.SerializeObject(pedidos)) };
            }
        }

        private object Confirmar(JObject req)
        {
            var pedido = Find(req);
            if (pedido == null)
                return Falha("Pedido não encontrado.");

            var st = Statuses[pedido.Provider];
            lock (_pedidos)
            {
                if ((string)pedido.Dados["Status"] != st[0])
                    return Falha($"Pedido está {pedido.Dados["Status"]}.");
                pedido.Dados["Status"] = st[1];
            }
            return new { status = 1 };
        }

        /// <summary>
        /// A coupon number "0" reverts a concluded order to confirmed; any other concludes a
        /// confirmed order and keeps the coupon number.
        /// </summary>
        private object Concluir(JObject req)
        {
            var pedido = Find(req);
            if (pedido == null)
                return Falha("Pedido não encontrado.");

            var st = Statuses[pedido.Provider];
            var reverter = (string)req["NCupom"] == "0";
            lock (_pedidos)
            {
                if ((string)pedido.Dados["Status"] != (reverter ? st[2] : st[1]))
                    return Falha($"Pedido está {pedido.Dados["Status"]}.");
                pedido.Dados["Status"] = reverter ? st[1] : st[2];
                pedido.Dados["NCupom"] = reverter ? null : req["NCupom"];
            }
            return new { status = 1 };
        }

        private Pedido Find(JObject req)
        {
            var idePedido = (string)req["IdePedido"];
            if (idePedido == null || !_pedidos.TryGetValue(idePedido, out var pedido))
                return null;
            return pedido.Cnpj == Docs.Digits((string)req["Cnpj"]) && pedido.Provider == (string)req["Provider"] ? pedido : null;
        }
    }
}

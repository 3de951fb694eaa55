// Stand-in for the vendor's boleto API (apiboleto): clients, wallets (carteiras) and registered
// bank slips kept in memory; a slip gets its our-number, barcode and typeable line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace ApiServers
{
    public class BoletoApi
    {
        public class Carteira { public string IdeClient, BankCode, Agencia, Conta, Codigo; public int UltimoNossoNumero; }

        public class Boleto { public string IdeCarteira, NossoNumero, CodigoBarras, LinhaDigitavel, CpfCnpj; public decimal Valor; public DateTime Vencimento; }

        private readonly ConcurrentDictionary<string, string> _clients = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, Carteira> _carteiras = new ConcurrentDictionary<string, Carteira>();
        public ConcurrentDictionary<string, Boleto> Boletos { get; } = new ConcurrentDictionary<string, Boleto>();

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["POST createClient"] = (arg, body) => Reply.Json(CreateClient(ApiServer.ReadJson(body)));
            routes["POST createCarteira"] = (arg, body) => Reply.Json(CreateCarteira(ApiServer.ReadJson(body)));
            routes["POST createBoleto"] = (arg, body) => Reply.Json(CreateBoleto(ApiServer.ReadJson(body)));
        }

        private static object Falha(string descricao) => new { status = 0, descricao };

        private object CreateClient(JObject req)
        {
            var cpfCnpj = Docs.Digits((string)req["cpfCnpj"]);
            if (!Docs.IsCpfCnpj(cpfCnpj))
                return Falha("CPF/CNPJ inválido.");

            var ideClient = ApiServer.NewId();
            _clients[ideClient] = cpfCnpj;
            return new { status = 1, ideClient };
        }

        private bool IsClient(JObject req)
            => (string)req["ideClient"] is string ide && _clients.TryGetValue(ide, out var cpfCnpj) && cpfCnpj == Docs.Digits((string)req["cpfCnpj"]);

        private object CreateCarteira(JObject req)
        {
            if (!IsClient(req))
                return Falha("Client não encontrado.");

            var json = Docs.Base64Json((string)req["json"]);
            var carteira = new Carteira
            {
                IdeClient = (string)req["ideClient"],
                BankCode = (string)json["bankCode"],
                Agencia = Docs.Digits((string)json["agencia"]),
                Conta = Docs.Digits((string)json["conta"]),
                Codigo = Docs.Digits((string)json["carteira"])
            };
            if (carteira.BankCode?.Length != 3 || carteira.Agencia.Length == 0 || carteira.Conta.Length == 0 || carteira.Codigo.Length == 0)
                return Falha("Banco, agência, conta e carteira são obrigatórios.");

            var ideCarteira = ApiServer.NewId();
            _carteiras[ideCarteira] = carteira;
            return new { status = 1, ideClient = carteira.IdeClient, ideCarteira };
        }

        private object CreateBoleto(JObject req)
        {
            if (!IsClient(req))
                return Falha("Client não encontrado.");

            var json = Docs.Base64Json((string)req["json"]);
            var ideCarteira = (string)json["ideCarteira"];
            if (ideCarteira == null || !_carteiras.TryGetValue(ideCarteira, out var carteira) || carteira.IdeClient != (string)req["ideClient"])
                return Falha("Carteira não encontrada.");
            var valor = (decimal?)json["valor"] ?? 0;
            if (valor <= 0)
                return Falha("Valor inválido.");
            if (!DateTime.TryParseExact((string)json["dataVencimento"], "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var vencimento))
                return Falha("Data de vencimento inválida.");
            if (!Docs.IsCpfCnpj((string)json["cpfCnpj"]))
                return Falha("CPF/CNPJ do sacado inválido.");

            string nossoNumero;
            lock (carteira)
                nossoNumero = string.IsNullOrEmpty((string)json["nossoNumero"]) ? (++carteira.UltimoNossoNumero).ToString() : Docs.Digits((string)json["nossoNumero"]);

            var codigoBarras = CodigoBarras(carteira, nossoNumero, valor, vencimento);
            var boleto = new Boleto
            {
                IdeCarteira = ideCarteira,
                NossoNumero = nossoNumero,
                CodigoBarras = codigoBarras,
                LinhaDigitavel = LinhaDigitavel(codigoBarras),
                CpfCnpj = Docs.Digits((string)json["cpfCnpj"]),
                Valor = valor,
                Vencimento = vencimento
            };
            var ideBoleto = ApiServer.NewId();
            Boletos[ideBoleto] = boleto;
            return new { status = 1, ideCarteira, ideBoleto, nossoNumero, codigoBarras, linhaDigitavel = boleto.LinhaDigitavel };
        }

        private static string Pad(string digits, int length) => digits.PadLeft(length, '0').Substring(Math.Max(0, digits.Length - length));

        /// <summary>
        /// FEBRABAN barcode: bank, currency 9, check digit, due factor, amount in cents, and a free
        /// field of agency, wallet, our-number and account.
        /// </summary>
        private static string CodigoBarras(Carteira c, string nossoNumero, decimal valor, DateTime vencimento)
        {
            var fator = (vencimento.Date - new DateTime(1997, 10, 7)).Days;
            if (fator > 9999)
                fator = (fator - 10000) % 9000 + 1000;
            // Every bank code gets the same free field here (agency 4, wallet 2, our-number 11,
            // account 7, then a 0), whereas under the bank-slip standard each bank lays out these
            // 25 digits itself.
            var campoLivre = Pad(c.Agencia, 4) + Pad(c.Codigo, 2) + Pad(nossoNumero, 11) + Pad(c.Conta, 7) + "0";
            var semDv = c.BankCode + "9" + fator.ToString("0000") + ((long)(valor * 100)).ToString("0000000000") + campoLivre;

            var sum = 0;
            for (int i = semDv.Length - 1, w = 2; i >= 0; i--, w = w == 9 ? 2 : w + 1)
                sum += (semDv[i] - '0') * w;
            var dv = 11 - sum % 11;
            if (dv == 0 || dv >= 10)
                dv = 1;
            return semDv.Substring(0, 4) + dv + semDv.Substring(4);
        }

        private static string LinhaDigitavel(string cb)
        {
            string Mod10(string s)
            {
                var sum = 0;
                for (int i = s.Length - 1, w = 2; i >= 0; i--, w = 3 - w)
                {
                    var p = (s[i] - '0') * w;
                    sum += p / 10 + p % 10;
                }
                return s + (10 - sum % 10) % 10;
            }
            return Mod10(cb.Substring(0, 4) + cb.Substring(19, 5)) + Mod10(cb.Substring(24, 10)) + Mod10(cb.Substring(34, 10)) + cb[4] + cb.Substring(5, 14);
        }
    }
}

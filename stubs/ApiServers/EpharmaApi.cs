// Stand-in for the e-Pharma authoriser (the pharmacy benefit manager's SOAP 1.2 service with its one
// "Execute" operation, which carries the request XML as text): pharmacies, health plans with the
// medicines each covers and their discount, and the plans' benefit cards are kept in memory. The
// initialisation (0820) lists the plans; an authorisation (0100) checks the pharmacy's login, the card
// and its plan, and prices each covered medicine with the plan's discount.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Linq;

namespace ApiServers
{
    public class EpharmaApi
    {
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private static readonly XNamespace Ws = "http://webservice.epharma.com.br/";
        private static readonly XNamespace Ep = "http://xsd.epharma.com.br/autorizador";

        private static readonly string[] Ufs = "AC AL AM AP BA CE DF ES GO MA MG MS MT PA PB PE PI PR RJ RN RO RR RS SC SE SP TO".Split(' ');

        private class Plano { public string Codigo, Nome; public readonly Dictionary<string, decimal> Descontos = new Dictionary<string, decimal>(); }
        private class Cartao { public string Plano, Paciente; }

        private readonly ConcurrentDictionary<string, string> _farmacias = new ConcurrentDictionary<string, string>();
        private readonly ConcurrentDictionary<string, Plano> _planos = new ConcurrentDictionary<string, Plano>();
        private readonly ConcurrentDictionary<string, Cartao> _cartoes = new ConcurrentDictionary<string, Cartao>();
        private long _nsuHost;

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["POST WsConcentrador"] = (arg, body) => new Reply { ContentType = "application/soap+xml", Body = Execute(body) };
        }

        public void CadastrarFarmacia(string codigo, string login, string senha) => _farmacias[codigo.PadLeft(15, '0')] = login + "\n" + senha;

        /// <summary>
        /// A health plan, and a medicine (by its EAN) it covers with a discount in percent.
        /// </summary>
        public void CadastrarCobertura(string codigoPlano, string nomePlano, string ean, decimal descontoPercentual)
        {
            var plano = _planos.GetOrAdd(codigoPlano.PadLeft(12, '0'), c => new Plano { Codigo = c, Nome = nomePlano });
            lock (plano)
                plano.Descontos[ean] = descontoPercentual;
        }

        public void CadastrarCartao(string numero, string codigoPlano, string paciente) =>
            _cartoes[numero] = new Cartao { Plano = codigoPlano.PadLeft(12, '0'), Paciente = paciente };

        private string Execute(string envelope)
        {
            var soap = XDocument.Parse(envelope);
            var auth = soap.Descendants(Ws + "Autenticacao").FirstOrDefault();
            var pedido = XElement.Parse((string)soap.Descendants(Ws + "Execute").Elements(Ws + "xml").Single());

            string Campo(string nome) => (string)pedido.Element(Ep + nome) ?? "";
            var farmacia = Campo("CodigoFarmacia");
            var resposta = new XElement(Ep + "Epharma",
                new XElement(Ep + "Transacao", Campo("Transacao")),
                new XElement(Ep + "NSUPos", Campo("NSUPos")),
                new XElement(Ep + "CodigoFarmacia", farmacia));

            if (auth == null || !_farmacias.TryGetValue(farmacia.PadLeft(15, '0'), out var credencial)
                || credencial != (string)auth.Element(Ws + "nmLogin") + "\n" + (string)auth.Element(Ws + "senha"))
                Responder(resposta, "05", "Farmacia nao autorizada");
            else if (Campo("Transacao") == "0820")
                Inicializar(resposta);
            else if (Campo("Transacao") == "0100")
                Autorizar(pedido, resposta);
            else
                Responder(resposta, "12", "Transacao invalida");

            return new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                new XElement(Ws + "ExecuteResponse", new XElement(Ws + "ExecuteResult", resposta)))).ToString(SaveOptions.DisableFormatting);
        }

        private static void Responder(XElement resposta, string codigo, string mensagem)
        {
            resposta.Add(new XElement(Ep + "CodigoResposta", codigo), new XElement(Ep + "Mensagem", mensagem));
        }

        private void Inicializar(XElement resposta)
        {
            Responder(resposta, "00", "Inicializacao efetuada");
            resposta.Add(
                new XElement(Ep + "Convenios", _planos.Values.Select(p => new XElement(Ep + "Convenio",
                    new XElement(Ep + "CodigoConvenio", p.Codigo),
                    new XElement(Ep + "NomeConvenio", p.Nome),
                    new XElement(Ep + "TipoTabelaPreco", "1")))),
                new XElement(Ep + "UFS", Ufs.Select(uf => new XElement(Ep + "UF", uf))));
        }

        private void Autorizar(XElement pedido, XElement resposta)
        {
            var numeroCartao = (string)pedido.Element(Ep + "NumeroCartao");
            resposta.Add(new XElement(Ep + "NumeroCartao", numeroCartao));
            if (!_cartoes.TryGetValue(numeroCartao ?? "", out var cartao) || cartao.Plano != (string)pedido.Element(Ep + "CodigoConvenioSaude"))
            {
                Responder(resposta, "14", "Cartao invalido para o convenio");
                return;
            }

            var plano = _planos[cartao.Plano];
            var medicamentos = new List<XElement>();
            lock (plano)
            {
                foreach (var medicamento in pedido.Element(Ep + "InformacoesMedicamentos")?.Elements(Ep + "Medicamento") ?? Enumerable.Empty<XElement>())
                {
                    var ean = (string)medicamento.Element(Ep + "CodigoMedicamento");
                    var precoBase = Valor((string)medicamento.Element(Ep + "ValorPrecoBase"));
                    var coberto = plano.Descontos.TryGetValue(ean ?? "", out var desconto);
                    var item = new XElement(Ep + "Medicamento",
                        new XElement(Ep + "CodigoMedicamento", ean),
                        new XElement(Ep + "QuantidadeAprovada", coberto ? (string)medicamento.Element(Ep + "Quantidade") : "00"),
                        new XElement(Ep + "PrecoMaximoConsumidor", Numero(precoBase)));
                    if (coberto)
                        item.Add(new XElement(Ep + "PrecoVenda", Numero(Math.Round(precoBase * (100 - desconto) / 100, 2))));
                    else
                        item.Add(new XElement(Ep + "MotivoRejeicao", "Medicamento nao coberto pelo convenio"));
                    medicamentos.Add(item);
                }
            }

            if (!medicamentos.Any(m => (string)m.Element(Ep + "QuantidadeAprovada") != "00"))
            {
                Responder(resposta, "51", "Nenhum medicamento coberto pelo convenio");
                return;
            }

            Responder(resposta, "00", "Autorizacao aprovada");
            resposta.Add(
                new XElement(Ep + "NSUHost", Interlocked.Increment(ref _nsuHost).ToString("D12")),
                new XElement(Ep + "InformacoesMedicamentos", medicamentos),
                new XElement(Ep + "DadosPacientes", new XElement(Ep + "Paciente", new XElement(Ep + "Nome", cartao.Paciente))));
        }

        /// <summary>
        /// Amounts travel as digits with two implied decimals ("0002500" is 25.00).
        /// </summary>
        private static decimal Valor(string digitos) => decimal.Parse(string.IsNullOrEmpty(digitos) ? "0" : digitos, CultureInfo.InvariantCulture) / 100;

        private static string Numero(decimal valor) => ((long)Math.Round(valor * 100)).ToString("D7");
    }
}

// Stand-in for the vendor's hubdev API: CEP/CPF/CNPJ lookups answered from the data file shipped
// beside it (consultas.xml), WhatsApp instances and messages, and XML uploads to the accounting
// integration, kept in memory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace ApiServers
{
    public class HubDevApi
    {
        public class Instancia { public string CpfCnpj, Nome, Ide, Pareamento; public List<(string Numero, string Texto)> Enviados = new List<(string, string)>(); }

        public class EnvioXml { public string CpfCnpj, NameFile, Xml; public bool Processado; }

        private readonly XElement _dados;
        public ConcurrentDictionary<string, Instancia> Instancias { get; } = new ConcurrentDictionary<string, Instancia>();
        public ConcurrentDictionary<string, EnvioXml> Envios { get; } = new ConcurrentDictionary<string, EnvioXml>();

        public HubDevApi(string dataFile)
        {
            _dados = XElement.Load(dataFile);
        }

        public void Register(Dictionary<string, Func<string, string, Reply>> routes)
        {
            routes["GET cep"] = (arg, body) => Cep(arg);
            routes["GET cpf"] = (arg, body) => Cpf(arg);
            routes["GET cnpj"] = (arg, body) => Cnpj(arg);
            routes["POST WhatsCreateInstancia"] = (arg, body) => Reply.Json(CriarInstancia(ApiServer.ReadJson(body)));
            routes["POST WhatsQrCodeInstancia"] = (arg, body) => Reply.Json(QrCode(ApiServer.ReadJson(body)));
            routes["POST WhatsSendText"] = (arg, body) => Reply.Json(SendText(ApiServer.ReadJson(body)));
            routes["POST SendXML"] = (arg, body) => Reply.Json(SendXml(ApiServer.ReadJson(body)));
        }

        private static Reply Consulta(string status, XElement result = null)
            => Reply.Xml(new XElement("xml", new XElement("return", status), result == null ? null : new XElement("result", result.Elements())).ToString());

        private XElement Find(string kind, string key, string digits)
            => _dados.Elements(kind).FirstOrDefault(e => Docs.Digits((string)e.Element(key)) == digits);

        private Reply Cep(string arg)
        {
            var cep = Docs.Digits(arg);
            if (cep.Length != 8)
                return Consulta("CEP INVALIDO");
            var endereco = Find("cep", "cep", cep);
            return endereco == null ? Consulta("CEP NAO ENCONTRADO") : Consulta("OK", endereco);
        }

        /// <summary>
        /// The argument is the CPF's 11 digits followed by the birth date as ddMMyyyy.
        /// </summary>
        private Reply Cpf(string arg)
        {
            var digits = Docs.Digits(arg);
            if (digits.Length != 19 || !Docs.IsCpf(digits.Substring(0, 11)))
                return Consulta("CPF INVALIDO");
            var pessoa = Find("cpf", "numero_de_cpf", digits.Substring(0, 11));
            if (pessoa == null)
                return Consulta("CPF NAO ENCONTRADO");
            if (Docs.Digits((string)pessoa.Element("data_nascimento")) != digits.Substring(11))
                return Consulta("DATA DE NASCIMENTO DIVERGENTE");
            return Consulta("OK", pessoa);
        }

        private Reply Cnpj(string arg)
        {
            var cnpj = Docs.Digits(arg);
            if (!Docs.IsCnpj(cnpj))
                return Consulta("CNPJ INVALIDO");
            var empresa = Find("cnpj", "numero_de_inscricao", cnpj);
            return empresa == null ? Consulta("CNPJ NAO ENCONTRADO") : Consulta("OK", empresa);
        }

        private static object Falha(string erro) => new { status = false, erro };

        /// <summary>
        /// Creates the instance, or renames it when the given ide is already the company's; the
        /// ide is answered in "descricao".
        /// </summary>
        private object CriarInstancia(JObject req)
        {
            var cpfCnpj = Docs.Digits((string)req["cpfCnpj"]);
            if (!Docs.IsCpfCnpj(cpfCnpj))
                return Falha("CPF/CNPJ inválido.");

            var ide = (string)req["ide"];
            if (string.IsNullOrEmpty(ide) || !Instancias.TryGetValue(ide, out var instancia) || instancia.CpfCnpj != cpfCnpj)
                instancia = new Instancia { CpfCnpj = cpfCnpj, Ide = ApiServer.NewId() };
            instancia.Nome = (string)req["nome"];
            Instancias[instancia.Ide] = instancia;
            return new { status = true, operacao = "WhatsCreateInstancia", descricao = instancia.Ide };
        }

        /// <summary>
        /// Gives a new pairing code for the instance, as a PNG QR code in a data URL.
        /// </summary>
        private object QrCode(JObject req)
        {
            var instancia = FindInstancia((string)req["cpfCnpj"], (string)req["ide"]);
            if (instancia == null)
                return Falha("Instância não encontrada.");

            instancia.Pareamento = ApiServer.NewId();
            var png = new PngByteQRCode(new QRCodeGenerator().CreateQrCode(instancia.Pareamento, QRCodeGenerator.ECCLevel.M)).GetGraphic(4);
            var response = new
            {
                status = "QRCODE",
                message = "Leia o QR Code no WhatsApp do aparelho.",
                expiracao = DateTime.Now.AddMinutes(1).ToString("s"),
                base64 = "data:image/png;base64," + Convert.ToBase64String(png),
                ide = instancia.Ide
            };
            return new { status = true, operacao = "WhatsQrCodeInstancia", json = JsonConvert.SerializeObject(response) };
        }

        private object SendText(JObject req)
        {
            var instancia = FindInstancia((string)req["cpfCnpj"], (string)req["ideInstancia"]);
            if (instancia == null)
                return Falha("Instância não encontrada.");
            var numero = Docs.Digits((string)req["numero"]);
            if (numero.Length < 10 || numero.Length > 13)
                return Falha("Número inválido.");

            var texto = Encoding.UTF8.GetString(Convert.FromBase64String((string)req["texto"] ?? ""));
            lock (instancia)
                instancia.Enviados.Add((numero, texto));
            return new { status = true, operacao = "WhatsSendText" };
        }

        private Instancia FindInstancia(string cpfCnpj, string ide)
            => ide != null && Instancias.TryGetValue(ide, out var instancia) && instancia.CpfCnpj == Docs.Digits(cpfCnpj) ? instancia : null;

        /// <summary>
        /// An upload (gzip+base64 XML) is queued unprocessed under a new id; asking again with that
        /// id and no file processes it.
        /// </summary>
        private object SendXml(JObject req)
        {
            var cpfCnpj = Docs.Digits((string)req["cpfCnpj"]);
            if (!Docs.IsCpfCnpj(cpfCnpj))
                return Falha("CPF/CNPJ inválido.");
            if (string.IsNullOrEmpty((string)req["chaveIntegracao"]))
                return Falha("Chave de integração não informada.");

            var idSend = (string)req["idSend"];
            var file = (string)req["fileBase64"];
            if (string.IsNullOrEmpty(file))
            {
                if (idSend == null || !Envios.TryGetValue(idSend, out var envio) || envio.CpfCnpj != cpfCnpj)
                    return Falha("Envio não encontrado.");
                envio.Processado = true;
                return new { status = true, operacao = "SendXML", idSendXML = idSend, isProcessado = envio.Processado };
            }

            var xml = Docs.UnzipFromBase64(file);
            try { XDocument.Parse(xml); }
            catch (Exception ex) { return Falha("XML inválido: " + ex.Message); }

            var id = ApiServer.NewId();
            Envios[id] = new EnvioXml { CpfCnpj = cpfCnpj, NameFile = (string)req["nameFile"], Xml = xml };
            return new { status = true, operacao = "SendXML", idSendXML = id, isProcessado = false };
        }
    }
}

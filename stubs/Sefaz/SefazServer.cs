// Stand-in for the SEFAZ NF-e web services (layout 4.00): a SOAP 1.2 server on localhost that
// checks each message's schema and signature, keeps what it authorises and answers as SEFAZ does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;

namespace Sefaz
{
    public class SefazServer : IDisposable
    {
        private static readonly XNamespace Nfe = "http://www.portalfiscal.inf.br/nfe";
        private static readonly XNamespace Soap = "http://www.w3.org/2003/05/soap-envelope";
        private const string VerAplic = "SEFAZ-LOCAL-4.00";

        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, XmlSchemaSet> schemas = new Dictionary<string, XmlSchemaSet>();
        private readonly object sync = new object();
        private long sequencia;

        /// <summary>Authorised documents by access key: the NFe, its protocol and, once cancelled, the event.</summary>
        public Dictionary<string, Documento> Documentos { get; } = new Dictionary<string, Documento>();

        /// <summary>Receipts of asynchronous batches: the protocols the batch gave.</summary>
        private readonly Dictionary<string, List<XElement>> recibos = new Dictionary<string, List<XElement>>();

        /// <summary>Voided ranges: (CNPJ, model, series) and the numbers.</summary>
        private readonly List<(string chave, int ini, int fin)> inutilizadas = new List<(string, int, int)>();

        public string Url { get; }

        public SefazServer(int porta)
        {
            Url = $"http://127.0.0.1:{porta}/";
            LoadSchemas();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        public class Documento
        {
            public XElement NFe;
            public XElement ProtNFe;
            public XElement ProcEvento;
        }

        private void LoadSchemas()
        {
            var dir = Path.Combine(Path.GetTempPath(), "sefaz-xsd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var assembly = typeof(SefazServer).Assembly;
            foreach (var name in assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xsd")))
            {
                using (var stream = assembly.GetManifestResourceStream(name))
                using (var file = File.Create(Path.Combine(dir, name.Substring("Sefaz.XSDs.".Length))))
                    stream.CopyTo(file);
            }
            foreach (var (root, xsd) in new[] { ("consStatServ", "consStatServ_v4.00.xsd"), ("enviNFe", "enviNFe_v4.00.xsd"), ("consReciNFe", "consReciNFe_v4.00.xsd"),
                         ("consSitNFe", "consSitNFe_v4.00.xsd"), ("inutNFe", "inutNFe_v4.00.xsd"), ("envEvento", "envEventoCancNFe_v1.00.xsd") })
            {
                var set = new XmlSchemaSet { XmlResolver = new XmlUrlResolver() };
                set.Add(null, Path.Combine(dir, xsd));
                set.Compile();
                schemas[root] = set;
            }
        }

        private void Loop()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string resposta;
            try
            {
                // A GET (the "?wsdl" the clients probe before calling) gets the service's description.
                if (context.Request.HttpMethod == "GET")
                {
                    XNamespace wsdl = "http://schemas.xmlsoap.org/wsdl/";
                    var servico = context.Request.Url.Segments.Last();
                    // The description holds only the root and the service name, unlike the WSDL
                    // that SEFAZ serves, which also declares the types, messages, port type and
                    // SOAP binding of the operation.
                    Responder(context, 200, "text/xml; charset=utf-8", new XDocument(new XElement(wsdl + "definitions",
                        new XAttribute("targetNamespace", "http://www.portalfiscal.inf.br/nfe/wsdl/" + servico),
                        new XElement(wsdl + "service", new XAttribute("name", servico)))).ToString(SaveOptions.DisableFormatting));
                    return;
                }
                var envelope = XDocument.Load(context.Request.InputStream);
                var mensagem = envelope.Descendants().First(e => e.Name.Namespace == Nfe);
                XElement retorno;
                lock (sync)
                    retorno = Processar(mensagem);
                resposta = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(XName.Get("nfeResultMsg", mensagem.Parent.Name.NamespaceName), retorno)))).ToString(SaveOptions.DisableFormatting);
                context.Response.StatusCode = 200;
            }
            catch (Exception ex)
            {
                resposta = new XDocument(new XElement(Soap + "Envelope", new XElement(Soap + "Body",
                    new XElement(Soap + "Fault", new XElement(Soap + "Reason", ex.Message))))).ToString();
                context.Response.StatusCode = 500;
            }
            Responder(context, context.Response.StatusCode, "application/soap+xml; charset=utf-8", resposta);
        }

        private static void Responder(HttpListenerContext context, int status, string tipo, string resposta)
        {
            var bytes = new UTF8Encoding(false).GetBytes(resposta);
            context.Response.StatusCode = status;
            context.Response.ContentType = tipo;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }

        private XElement Processar(XElement mensagem)
        {
            var nome = mensagem.Name.LocalName;
            // The tpAmb in the message is echoed back as given, unlike SEFAZ, which rejects a
            // message whose environment differs from that of the endpoint receiving it.
            var tpAmb = (string)mensagem.Descendants(Nfe + "tpAmb").FirstOrDefault() ?? "2";
            if (!schemas.TryGetValue(nome, out var set))
                throw new Exception($"Serviço não atendido: {nome}.");

            var erroSchema = ValidarSchema(mensagem, set);
            switch (nome)
            {
                case "consStatServ":
                    // The status service always answers 107 when the schema passes, unlike SEFAZ,
                    // which can also report the service as stopped or unavailable.
                    return erroSchema != null
                        ? Ret("retConsStatServ", tpAmb, 215, "Rejeicao: Falha no schema XML", (string)mensagem.Element(Nfe + "cUF"))
                        : Ret("retConsStatServ", tpAmb, 107, "Servico em Operacao", (string)mensagem.Element(Nfe + "cUF"), new XElement(Nfe + "tMed", 1));
                case "enviNFe":
                    return Autorizar(mensagem, erroSchema);
                case "consReciNFe":
                    return ConsultarRecibo(mensagem, tpAmb, erroSchema);
                case "consSitNFe":
                    return ConsultarSituacao(mensagem, tpAmb, erroSchema);
                case "inutNFe":
                    return Inutilizar(mensagem, tpAmb, erroSchema);
                default:
                    return RegistrarEvento(mensagem, tpAmb, erroSchema);
            }
        }

        private static string ValidarSchema(XElement mensagem, XmlSchemaSet set)
        {
            string erro = null;
            new XDocument(mensagem).Validate(set, (s, e) => { if (e.Severity == XmlSeverityType.Error && erro == null) erro = e.Message; });
            return erro;
        }

        /// <summary>Checks the enveloped signature of the element whose Id the reference names.</summary>
        private static bool AssinaturaValida(XElement documento)
        {
            var doc = new XmlDocument { PreserveWhitespace = true };
            doc.LoadXml(documento.ToString(SaveOptions.DisableFormatting));
            var assinatura = doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl);
            if (assinatura.Count != 1)
                return false;
            var signedXml = new SignedXml(doc);
            signedXml.LoadXml((XmlElement)assinatura[0]);
            var id = signedXml.SignedInfo.References.Cast<Reference>().Single().Uri.TrimStart('#');
            var assinado = doc.SelectSingleNode($"//*[@Id='{id}']");
            // CheckSignature with no arguments verifies against the key carried in the signature
            // itself, so any certificate is accepted, unlike SEFAZ, which requires an ICP-Brasil
            // certificate whose CNPJ base matches the issuer's.
            return assinado != null && assinado.ParentNode == doc.DocumentElement && signedXml.CheckSignature();
        }

        private XElement Ret(string nome, string tpAmb, int cStat, string xMotivo, string cUF, params object[] resto)
        {
            return new XElement(Nfe + nome, new XAttribute("versao", "4.00"),
                new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo),
                new XElement(Nfe + "cUF", cUF), new XElement(Nfe + "dhRecbto", Agora()), resto);
        }

        private static string Agora() => DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

        /// <summary>
        /// Protocol number: type of authoriser (1), cUF, two-digit year, ten-digit sequence.
        /// </summary>
        private string NovoProtocolo(string cUF) => "1" + cUF + DateTime.Now.ToString("yy") + (++sequencia).ToString("D10");

        private static bool ChaveValida(string chave)
        {
            if (chave == null || chave.Length != 44 || !chave.All(char.IsDigit))
                return false;
            int soma = 0, peso = 2;
            for (var i = 42; i >= 0; i--)
            {
                soma += (chave[i] - '0') * peso;
                peso = peso == 9 ? 2 : peso + 1;
            }
            var dv = 11 - soma % 11;
            return (dv >= 10 ? 0 : dv) == chave[43] - '0';
        }

        private XElement Autorizar(XElement enviNFe, string erroSchema)
        {
            var nfes = enviNFe.Elements(Nfe + "NFe").ToList();
            var ide = nfes.FirstOrDefault()?.Element(Nfe + "infNFe")?.Element(Nfe + "ide");
            var tpAmb = (string)ide?.Element(Nfe + "tpAmb") ?? "2";
            var cUF = (string)ide?.Element(Nfe + "cUF") ?? "91";
            if (erroSchema != null)
                return Ret("retEnviNFe", tpAmb, 225, "Rejeicao: Falha no Schema XML do lote de NFe", cUF);

            var protocolos = nfes.Select(nfe => Protocolar(nfe, tpAmb)).ToList();
            // A synchronous batch with several NF-e is protocolled item by item here, unlike
            // SEFAZ, which accepts synchronous processing only for a batch of a single NF-e and
            // rejects larger ones.
            if ((string)enviNFe.Element(Nfe + "indSinc") == "1")
                return Ret("retEnviNFe", tpAmb, 104, "Lote processado", cUF, protocolos);

            var nRec = cUF + "1" + (++sequencia).ToString("D13");
            recibos[nRec] = protocolos;
            return Ret("retEnviNFe", tpAmb, 103, "Lote recebido com sucesso", cUF,
                new XElement(Nfe + "infRec", new XElement(Nfe + "nRec", nRec), new XElement(Nfe + "tMed", 1)));
        }

        private XElement Protocolar(XElement nfe, string tpAmb)
        {
            var infNFe = nfe.Element(Nfe + "infNFe");
            var id = (string)infNFe.Attribute("Id") ?? "";
            var chave = id.Length > 3 ? id.Substring(3) : id;
            var cUF = (string)infNFe.Element(Nfe + "ide").Element(Nfe + "cUF");

            int cStat; string xMotivo; string nProt = null;
            // Only the signature, the check digit of the key and duplicates are checked, unlike
            // SEFAZ, which also applies its business rules to the note (issuer registration,
            // dates, totals, taxes) and rejects with other codes.
            if (!AssinaturaValida(nfe)) { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (!ChaveValida(chave)) { cStat = 502; xMotivo = "Rejeicao: Erro na Chave de Acesso - Campo Id nao corresponde a concatenacao dos campos correspondentes"; }
            else if (Documentos.TryGetValue(chave, out var existente))
            {
                cStat = 204;
                xMotivo = $"Rejeicao: Duplicidade de NF-e [nProt:{(string)existente.ProtNFe.Descendants(Nfe + "nProt").First()}]";
            }
            else { cStat = 100; xMotivo = "Autorizado o uso da NF-e"; nProt = NovoProtocolo(cUF); }

            var prot = new XElement(Nfe + "protNFe", new XAttribute("versao", "4.00"),
                new XElement(Nfe + "infProt",
                    new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "chNFe", chave), new XElement(Nfe + "dhRecbto", Agora()),
                    nProt == null ? null : new XElement(Nfe + "nProt", nProt),
                    nProt == null ? null : new XElement(Nfe + "digVal", nfe.Descendants(XName.Get("DigestValue", SignedXml.XmlDsigNamespaceUrl)).First().Value),
                    new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo)));
            if (cStat == 100)
                Documentos[chave] = new Documento { NFe = nfe, ProtNFe = prot };
            return prot;
        }

        private XElement ConsultarRecibo(XElement consReciNFe, string tpAmb, string erroSchema)
        {
            var nRec = (string)consReciNFe.Element(Nfe + "nRec");
            if (erroSchema != null)
                return Ret("retConsReciNFe", tpAmb, 215, "Rejeicao: Falha no schema XML", "91");
            if (!recibos.TryGetValue(nRec, out var protocolos))
                return RetRecibo(tpAmb, nRec, 106, "Lote nao localizado", "91");
            // The batch was already processed when it was received, so a known receipt always
            // gives 104 with its protocols, unlike SEFAZ, which can still answer that the batch is
            // in processing.
            return RetRecibo(tpAmb, nRec, 104, "Lote processado", nRec.Substring(0, 2), protocolos.ToArray());
        }

        private XElement RetRecibo(string tpAmb, string nRec, int cStat, string xMotivo, string cUF, params object[] resto)
        {
            return new XElement(Nfe + "retConsReciNFe", new XAttribute("versao", "4.00"),
                new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic), new XElement(Nfe + "nRec", nRec),
                new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo), new XElement(Nfe + "cUF", cUF),
                new XElement(Nfe + "dhRecbto", Agora()), resto);
        }

        private XElement ConsultarSituacao(XElement consSitNFe, string tpAmb, string erroSchema)
        {
            var chave = (string)consSitNFe.Element(Nfe + "chNFe");
            var cUF = chave?.Length >= 2 ? chave.Substring(0, 2) : "91";
            if (erroSchema != null)
                return Ret("retConsSitNFe", tpAmb, 215, "Rejeicao: Falha no schema XML", cUF);
            if (!Documentos.TryGetValue(chave, out var doc))
                return Ret("retConsSitNFe", tpAmb, 217, "Rejeicao: NF-e nao consta na base de dados da SEFAZ", cUF, new XElement(Nfe + "chNFe", chave));
            if (doc.ProcEvento != null)
                return Ret("retConsSitNFe", tpAmb, 101, "Cancelamento de NF-e homologado", cUF, new XElement(Nfe + "chNFe", chave), doc.ProtNFe, doc.ProcEvento);
            return Ret("retConsSitNFe", tpAmb, 100, "Autorizado o uso da NF-e", cUF, new XElement(Nfe + "chNFe", chave), doc.ProtNFe);
        }

        private XElement Inutilizar(XElement inutNFe, string tpAmb, string erroSchema)
        {
            var inf = inutNFe.Element(Nfe + "infInut");
            var cUF = (string)inf?.Element(Nfe + "cUF") ?? "91";
            int cStat; string xMotivo; string nProt = null;
            var cnpj = (string)inf?.Element(Nfe + "CNPJ");
            var mod = (string)inf?.Element(Nfe + "mod");
            var serie = (string)inf?.Element(Nfe + "serie");
            int.TryParse((string)inf?.Element(Nfe + "nNFIni"), out var ini);
            int.TryParse((string)inf?.Element(Nfe + "nNFFin"), out var fin);
            var faixa = cnpj + "|" + mod + "|" + serie;

            if (erroSchema != null) { cStat = 215; xMotivo = "Rejeicao: Falha no schema XML"; }
            else if (!AssinaturaValida(inutNFe)) { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (fin < ini) { cStat = 220; xMotivo = "Rejeicao: Numero inicial maior que numero final"; }
            else if (inutilizadas.Any(i => i.chave == faixa && i.ini <= fin && ini <= i.fin)) { cStat = 256; xMotivo = "Rejeicao: Uma NF-e da faixa ja esta inutilizada na Base de dados da SEFAZ"; }
            else if (Documentos.Keys.Any(k => k.Substring(6, 14) == cnpj && k.Substring(20, 2) == mod && int.Parse(k.Substring(22, 3)) == int.Parse(serie)
                                            && int.Parse(k.Substring(25, 9)) >= ini && int.Parse(k.Substring(25, 9)) <= fin))
            { cStat = 241; xMotivo = "Rejeicao: Um numero da faixa ja foi utilizado"; }
            else
            {
                cStat = 102; xMotivo = "Inutilizacao de numero homologado"; nProt = NovoProtocolo(cUF);
                inutilizadas.Add((faixa, ini, fin));
            }

            return new XElement(Nfe + "retInutNFe", new XAttribute("versao", "4.00"),
                new XElement(Nfe + "infInut",
                    new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo), new XElement(Nfe + "cUF", cUF),
                    inf?.Element(Nfe + "ano") == null ? null : new XElement(Nfe + "ano", (string)inf.Element(Nfe + "ano")),
                    new XElement(Nfe + "CNPJ", cnpj), new XElement(Nfe + "mod", mod), new XElement(Nfe + "serie", serie),
                    new XElement(Nfe + "nNFIni", ini), new XElement(Nfe + "nNFFin", fin),
                    new XElement(Nfe + "dhRecbto", Agora()), nProt == null ? null : new XElement(Nfe + "nProt", nProt)));
        }

        private XElement RegistrarEvento(XElement envEvento, string tpAmb, string erroSchema)
        {
            var idLote = (string)envEvento.Element(Nfe + "idLote");
            XElement Lote(int cStat, string xMotivo, params object[] eventos) => new XElement(Nfe + "retEnvEvento", new XAttribute("versao", "1.00"),
                new XElement(Nfe + "idLote", idLote), new XElement(Nfe + "tpAmb", tpAmb), new XElement(Nfe + "verAplic", VerAplic),
                new XElement(Nfe + "cOrgao", (string)envEvento.Descendants(Nfe + "cOrgao").FirstOrDefault() ?? "91"),
                new XElement(Nfe + "cStat", cStat), new XElement(Nfe + "xMotivo", xMotivo), eventos);
            if (erroSchema != null)
                return Lote(215, "Rejeicao: Falha no schema XML");

            var retornos = envEvento.Elements(Nfe + "evento").Select(RegistrarEvento).ToArray();
            return Lote(128, "Lote de Evento Processado", retornos);
        }

        private XElement RegistrarEvento(XElement evento)
        {
            var inf = evento.Element(Nfe + "infEvento");
            var chave = (string)inf.Element(Nfe + "chNFe");
            var tpEvento = (string)inf.Element(Nfe + "tpEvento");
            int cStat; string xMotivo; string nProt = null;
            Documentos.TryGetValue(chave, out var doc);

            // Only cancellation (110111) is registered, and with no time limit, unlike SEFAZ,
            // which also registers other events such as the correction letter and rejects a
            // cancellation sent after the legal deadline.
            if (!AssinaturaValida(evento)) { cStat = 297; xMotivo = "Rejeicao: Assinatura difere do calculado"; }
            else if (tpEvento != "110111") { cStat = 491; xMotivo = "Rejeicao: O tpEvento informado invalido"; }
            else if (doc == null) { cStat = 217; xMotivo = "Rejeicao: NF-e nao consta na base de dados da SEFAZ"; }
            else if (doc.ProcEvento != null) { cStat = 573; xMotivo = "Rejeicao: Duplicidade de Evento"; }
            else if ((string)inf.Descendants(Nfe + "nProt").FirstOrDefault() != (string)doc.ProtNFe.Descendants(Nfe + "nProt").First())
            { cStat = 222; xMotivo = "Rejeicao: Protocolo de Autorizacao de Uso difere do cadastrado"; }
            else { cStat = 135; xMotivo = "Evento registrado e vinculado a NF-e"; nProt = NovoProtocolo(chave.Substring(0, 2)); }

            var retEvento = new XElement(Nfe + "retEvento", new XAttribute("versao", "1.00"),
                new XElement(Nfe + "infEvento",
                    new XElement(Nfe + "tpAmb", (string)inf.Element(Nfe + "tpAmb")), new XElement(Nfe + "verAplic", VerAplic),
                    new XElement(Nfe + "cOrgao", (string)inf.Element(Nfe + "cOrgao")), new XElement(Nfe + "cStat", cStat),
                    new XElement(Nfe + "xMotivo", xMotivo), new XElement(Nfe + "chNFe", chave), new XElement(Nfe + "tpEvento", tpEvento),
                    new XElement(Nfe + "xEvento", "Cancelamento registrado"), new XElement(Nfe + "nSeqEvento", (string)inf.Element(Nfe + "nSeqEvento")),
                    new XElement(Nfe + "dhRegEvento", Agora()), nProt == null ? null : new XElement(Nfe + "nProt", nProt)));
            if (cStat == 135)
                doc.ProcEvento = new XElement(Nfe + "procEventoNFe", new XAttribute("versao", "1.00"), evento, retEvento);
            return retEvento;
        }
    }
}

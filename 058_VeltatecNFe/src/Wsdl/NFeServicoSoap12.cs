/*
 * Posts one XML message to a SOAP 1.2 endpoint and returns the XML message found in the reply.
 * Execute and ExecuteAsync share one path. CreateEnvelope wraps the message in Envelope/Body
 * through the overridable CreateBody, and CreateRequest builds a POST with the action, timeout and
 * client certificate. ReadResponse then parses the reply and passes it to the overridable
 * ReadResult, which descends to the first element in the NF-e namespace. Subclasses supply
 * WsdlNamespace and may replace body or result handling. The endpoint is fixed once at
 * construction through GetUrl.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.Wsdl
{
    /// <summary>
    /// SOAP 1.2 client of one SEFAZ service: posts the envelope with the client certificate and
    /// reads the message out of the reply body.
    /// </summary>
    public abstract class NFeServicoSoap12 : INFeServico
    {
        /// <summary>
        /// App setting (or environment variable) with the base address (scheme, host, port) that
        /// replaces the address of every SEFAZ URL, keeping its path; unset, the URL table is used
        /// as it is.
        /// </summary>
        public const string SefazUrlSetting = "Veltatec.NFe.SefazUrl";

        /// <summary>
        /// The SOAP 1.2 envelope namespace is used both to build the envelope and to find Body in
        /// the reply.
        /// </summary>
        private const string SoapNs = "http://www.w3.org/2003/05/soap-envelope";

        protected NFeServicoSoap12(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
        {
            // The override setting is read once here, so changing it later has no effect on
            // services already constructed.
            Url = GetUrl(url);
            Metodo = metodo;
            Estado = estado;
            Versao = versao;
            Certificado = certificado;
            Timeout = timeout;
        }

        public string Url { get; }
        public string Metodo { get; }
        public Estado Estado { get; }
        public VersaoServico Versao { get; }
        public X509Certificate2 Certificado { get; }
        public int Timeout { get; }

        /// <summary>
        /// Namespace of the service's WSDL, as http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4.
        /// </summary>
        protected abstract string WsdlNamespace { get; }

        internal static string GetUrl(string url)
        {
            // The app setting wins over the environment variable; the environment variable is
            // consulted only when the app setting is absent.
            var servidor = ConfigurationManager.AppSettings[SefazUrlSetting] ?? Environment.GetEnvironmentVariable(SefazUrlSetting);
            // With no override, or with no URL, the table URL is returned unchanged.
            if (string.IsNullOrEmpty(servidor) || string.IsNullOrEmpty(url))
                return url;

            return new Uri(new Uri(servidor), new Uri(url).PathAndQuery).ToString();
        }

        /// <summary>
        /// The body content: nfeDadosMsg in the WSDL namespace holding the message.
        /// </summary>
        protected virtual XmlElement CreateBody(XmlDocument envelope, XmlNode nfeDadosMsg)
        {
            var dados = envelope.CreateElement("nfeDadosMsg", WsdlNamespace);
            // GetElement takes the document element of an XmlDocument, or otherwise the first
            // child element. If nfeDadosMsg is itself the message element, only its first child is
            // sent. ImportNode is required because the node belongs to another document.
            dados.AppendChild(envelope.ImportNode(GetElement(nfeDadosMsg), true));
            return dados;
        }

        /// <summary>
        /// The message inside the reply body (inside nfeResultMsg or the method's Result element).
        /// </summary>
        protected virtual XmlNode ReadResult(XmlDocument reply)
        {
            // Body is matched only in the SOAP 1.2 namespace, so a reply in another envelope
            // namespace ends in the exception below.
            var body = reply.GetElementsByTagName("Body", SoapNs);
            if (body.Count == 0)
                throw new Exception("Resposta do webservice sem SOAP Body.");

            XmlNode node = GetElement(body[0]);
            // Descends through the WSDL wrapper elements down to the first element of the NF-e
            // namespace.
            while (node != null && node.NamespaceURI != "http://www.portalfiscal.inf.br/nfe")
            {
                // Fault is matched by local name only, so a Fault met anywhere on the descent is
                // reported with its text.
                if (node.LocalName == "Fault")
                    throw new Exception("SOAP Fault: " + node.InnerText);
                node = GetElement(node);
            }

            if (node == null)
                throw new Exception("Resposta do webservice sem retorno.");

            var result = new XmlDocument();
            // Reloading the node into a fresh document detaches it from the envelope. The caller
            // then receives a root element whose OwnerDocument holds only the message.
            result.LoadXml(node.OuterXml);
            return result.DocumentElement;
        }

        private static XmlElement GetElement(XmlNode node)
        {
            if (node is XmlDocument doc)
                return doc.DocumentElement;
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlElement element)
                    return element;
            }
            return null;
        }

        private byte[] CreateEnvelope(XmlNode nfeDadosMsg)
        {
            var envelope = new XmlDocument();
            envelope.AppendChild(envelope.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = envelope.CreateElement("soap12", "Envelope", SoapNs);
            envelope.AppendChild(root);
            var body = envelope.CreateElement("soap12", "Body", SoapNs);
            root.AppendChild(body);
            body.AppendChild(CreateBody(envelope, nfeDadosMsg));
            // UTF8Encoding(false) writes no BOM, and the byte count from this array becomes the
            // Content-Length, so both must come from the same encoding.
            return new UTF8Encoding(false).GetBytes(envelope.OuterXml);
        }

        private HttpWebRequest CreateRequest(int length)
        {
            // The TLS flags are OR-ed into the process-wide setting, which keeps existing flags
            // and affects every later request in the process.
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            var request = (HttpWebRequest)WebRequest.Create(Url);
            request.Method = "POST";
            // SOAP 1.2 carries the action as a content-type parameter, built here as
            // WsdlNamespace, a slash, then Metodo.
            request.ContentType = $"application/soap+xml; charset=utf-8; action=\"{WsdlNamespace}/{Metodo}\"";
            request.ContentLength = length;
            request.Timeout = Timeout;
            // The same Timeout, in milliseconds, bounds getting the response and each read or
            // write on the streams.
            request.ReadWriteTimeout = Timeout;
            // Without a certificate, the request goes out with no client certificate.
            if (Certificado != null)
                request.ClientCertificates.Add(Certificado);
            return request;
        }

        private XmlNode ReadResponse(WebResponse response)
        {
            // The response is disposed even when parsing or ReadResult throws.
            using (response)
            using (var stream = response.GetResponseStream())
            {
                var reply = new XmlDocument();
                reply.Load(stream);
                return ReadResult(reply);
            }
        }

        public XmlNode Execute(XmlNode nfeDadosMsg)
        {
            var envelope = CreateEnvelope(nfeDadosMsg);
            var request = CreateRequest(envelope.Length);
            using (var stream = request.GetRequestStream())
            {
                stream.Write(envelope, 0, envelope.Length);
            }
            // GetResponse throws WebException on error HTTP statuses, so a fault sent with such a
            // status surfaces there rather than through ReadResult.
            return ReadResponse(request.GetResponse());
        }

        public async Task<XmlNode> ExecuteAsync(XmlNode nfeDadosMsg, CancellationToken cancellationToken = default)
        {
            var envelope = CreateEnvelope(nfeDadosMsg);
            var request = CreateRequest(envelope.Length);
            // The two awaited calls below take no token, so cancellation works by aborting the
            // request, which makes a pending await fail. Disposing the registration stops a late
            // Abort once the call has finished.
            using (cancellationToken.Register(request.Abort))
            {
                using (var stream = await request.GetRequestStreamAsync().ConfigureAwait(false))
                {
                    await stream.WriteAsync(envelope, 0, envelope.Length, cancellationToken).ConfigureAwait(false);
                }
                // The reply body is read and parsed synchronously once the response headers have
                // arrived.
                return ReadResponse(await request.GetResponseAsync().ConfigureAwait(false));
            }
        }
    }
}

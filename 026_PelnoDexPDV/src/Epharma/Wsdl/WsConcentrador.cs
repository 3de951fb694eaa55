/*
 * SOAP client proxy for the web service's single Execute operation, which sends an XML string and
 * returns the reply as an XmlNode. The Autenticacao object given to the constructor travels as a
 * SOAP header on every Execute call. SOAP, network and other failures are rethrown with a message
 * that adds the service URL to the original messages.
 */
using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Wsdl
{
    [WebServiceBindingAttribute(Name = "WsConcentradorSoap", Namespace = "http://webservice.epharma.com.br/")]
    public class EpharmaServico : SoapHttpClientProtocol, IEpharmaServico
    {
        public EpharmaServico(string url, Autenticacao autenticacao)
        {
            // Requests go out as SOAP 1.2 messages.
            this.SoapVersion = SoapProtocolVersion.Soap12;
            this.Url = url;
            this.Autenticacao = autenticacao;
        }

        public Autenticacao Autenticacao { get; set; }

        /// <summary>
        /// The header attribute names the Autenticacao property, so whatever that property holds at
        /// call time is sent as the request header.
        /// </summary>
        [SoapHeaderAttribute("Autenticacao")]
        [SoapDocumentMethodAttribute("http://webservice.epharma.com.br/Execute", RequestNamespace = "http://webservice.epharma.com.br/", ResponseNamespace = "http://webservice.epharma.com.br/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlNode Execute(string xml)
        {
            try
            {
                // Invoke finds this method's SOAP attributes by the name "Execute", so that string
                // must match the method name.
                object[] results = this.Invoke("Execute", new object[] {
                        xml});
                return ((System.Xml.XmlNode)(results[0]));
            }
            catch (SoapException ex)
            {
                // Keeps the original SOAP fault code and passes the caught exception on as the
                // inner exception.
                throw new SoapException(getMessageException(ex), ex.Code, ex);
            }
            catch (System.Net.WebException ex)
            {
                // Keeps the original status and response so callers can still inspect the HTTP
                // failure.
                throw new System.Net.WebException(getMessageException(ex), ex, ex.Status, ex.Response);
            }
            catch (Exception ex)
            {
                throw new Exception(getMessageException(ex));
            }
        }

        internal static string NewLine(int total = 1)
        {
            return Veltatec.Base.Utils.StringUtils.NewLine(total);
        }

        private string getMessageException(Exception ex)
        {
            return $"Falha ao consumir webservice.{NewLine()}" +
                   $"{Veltatec.Base.Utils.ExceptionUtils.GetMessages(ex)}{NewLine(2)}" +
                   $"URL:{NewLine()}" +
                   $"{Url}";
        }
    }

    /// <summary>
    /// Credentials header; each public field is serialized as a child element with the field's own
    /// name.
    /// </summary>
    public class Autenticacao : SoapHeader
    {
        public string nmLogin;

        public string senha;

        public string nmServico;

        public string versao;
    }
}

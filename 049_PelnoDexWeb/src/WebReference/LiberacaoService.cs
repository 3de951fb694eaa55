using System;
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace PelnoDex.Web.WebReference
{
    /// <summary>
    /// Client of the release service (LiberacaoService.asmx): asks whether a contract period may be
    /// released, sending the user credentials in a SOAP header.
    /// </summary>
    [WebServiceBinding(Name = "LiberacaoServiceSoap", Namespace = "http://tempuri.org/")]
    public class LiberacaoService : SoapHttpClientProtocol
    {
        public UserCredentials UserCredentialsValue { get; set; }

        [SoapHeader("UserCredentialsValue")]
        [SoapDocumentMethod("http://tempuri.org/IsLiberado", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/",
            Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public WsResult IsLiberado(byte[] request)
        {
            return (WsResult)Invoke("IsLiberado", new object[] { request })[0];
        }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    [XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
    public class UserCredentials : SoapHeader
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    [XmlType(Namespace = "http://tempuri.org/")]
    public class WsResult
    {
        public object Result { get; set; }

        public int Count { get; set; }

        public string Erro { get; set; }
    }

    /// <summary>
    /// The end of an asynchronous IsLiberado call (the event IsLiberadoCompletedEventHandler reports).
    /// </summary>
    public class IsLiberadoCompletedEventArgs : AsyncCompletedEventArgs
    {
        public IsLiberadoCompletedEventArgs(Exception exception, bool cancelled, object userState)
            : base(exception, cancelled, userState)
        {
        }
    }
}

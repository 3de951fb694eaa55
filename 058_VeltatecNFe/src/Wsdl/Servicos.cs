/*
 * Defines one SOAP 1.2 client class per NF-e web service. Each class is a thin subclass of
 * NFeServicoSoap12 that forwards url, method name, state, version, certificate and timeout
 * unchanged to the base constructor. The only other thing each one supplies is its WSDL namespace
 * string. The distribution-of-DF-e client is the only one that changes the message layout: it
 * overrides CreateBody to wrap the base body in an element named after the method.
 */
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.Wsdl.Servicos.Status
{
    /// <summary>
    /// NFeStatusServico4: consulta do status do serviço.
    /// </summary>
    public class NFeStatusServico4 : NFeServicoSoap12
    {
        /// <summary>
        /// Every argument goes straight to the base constructor, and the other subclasses repeat
        /// this exact pattern, so the request behaviour itself lives in NFeServicoSoap12.
        /// </summary>
        public NFeStatusServico4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        /// <summary>
        /// Apart from the class itself, this namespace string is the only thing that sets each
        /// service apart here.
        /// </summary>
        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeStatusServico4";
    }
}

namespace Veltatec.NFe.Wsdl.Servicos.Autorizacao
{
    /// <summary>
    /// NFeAutorizacao4: envio do lote de NF-e.
    /// </summary>
    public class NFeAutorizacao4 : NFeServicoSoap12
    {
        public NFeAutorizacao4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeAutorizacao4";
    }

    /// <summary>
    /// NFeRetAutorizacao4: consulta do recibo do lote.
    /// </summary>
    public class NFeRetAutorizacao4 : NFeServicoSoap12
    {
        public NFeRetAutorizacao4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRetAutorizacao4";
    }
}

namespace Veltatec.NFe.Wsdl.Servicos.ConsultaProtocolo
{
    /// <summary>
    /// NFeConsultaProtocolo4: consulta da situação da NF-e.
    /// </summary>
    public class NFeConsultaProtocolo4 : NFeServicoSoap12
    {
        public NFeConsultaProtocolo4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeConsultaProtocolo4";
    }
}

namespace Veltatec.NFe.Wsdl.Servicos.Inutilizacao
{
    /// <summary>
    /// NFeInutilizacao4: inutilização de faixa de numeração.
    /// </summary>
    public class NFeInutilizacao4 : NFeServicoSoap12
    {
        public NFeInutilizacao4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeInutilizacao4";
    }
}

namespace Veltatec.NFe.Wsdl.Servicos.Recepcao
{
    /// <summary>
    /// NFeRecepcaoEvento4: recepção de eventos (cancelamento, carta de correção, manifestação).
    /// </summary>
    public class NFeRecepcaoEvento4 : NFeServicoSoap12
    {
        public NFeRecepcaoEvento4(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeRecepcaoEvento4";
    }
}

namespace Veltatec.NFe.Wsdl.Servicos.DistribuicaoDFe
{
    /// <summary>
    /// NFeDistribuicaoDFe: distribuição de DF-e de interesse; the message goes inside the method
    /// element (nfeDistDFeInteresse/nfeDadosMsg).
    /// </summary>
    public class NFeDistribuicaoDFe : NFeServicoSoap12
    {
        public NFeDistribuicaoDFe(string url, string metodo, Estado estado, VersaoServico versao, X509Certificate2 certificado, int timeout)
            : base(url, metodo, estado, versao, certificado, timeout) { }

        protected override string WsdlNamespace => "http://www.portalfiscal.inf.br/nfe/wsdl/NFeDistribuicaoDFe";

        /// <summary>
        /// Builds the base body around nfeDadosMsg first and then nests it inside a method element,
        /// so the message sits one level deeper than in the other services.
        /// </summary>
        protected override XmlElement CreateBody(XmlDocument envelope, XmlNode nfeDadosMsg)
        {
            // The element is named by Metodo and placed in this class's WsdlNamespace, so both
            // have to match what the service expects.
            var metodo = envelope.CreateElement(Metodo, WsdlNamespace);
            // base.CreateBody is called rather than CreateBody, because calling the override here
            // would recurse without end.
            metodo.AppendChild(base.CreateBody(envelope, nfeDadosMsg));
            return metodo;
        }
    }
}

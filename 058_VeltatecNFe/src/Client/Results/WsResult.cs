using Veltatec.NFe.Model.Servicos;
using Veltatec.NFe.Model.Servicos.Consulta;
using Veltatec.NFe.Model.Servicos.DistribuicaoDFe;
using Veltatec.NFe.Model.Servicos.Evento;
using Veltatec.NFe.Model.Servicos.Inutilizacao;
using Veltatec.NFe.Model.Servicos.Recepcao.Retorno;
using Veltatec.NFe.Model.Servicos.Status;
using System.Xml;

namespace Veltatec.NFe.Client.Results
{
    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetConsReciNFe : WsRetGenerico<RetConsReciNFe>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetConsReciNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetConsReciNFe retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }

    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetConsSitNFe : WsRetGenerico<RetConsSitNFe>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetConsSitNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetConsSitNFe retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }

    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetConsStatServ : WsRetGenerico<RetConsStatServ>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetConsStatServ(XmlNode xmlRequest, XmlNode xmlResponse, RetConsStatServ retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }
    
    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetEnvEvento : WsRetGenerico<RetEnvEvento>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetEnvEvento(XmlNode xmlRequest, XmlNode xmlResponse, RetEnvEvento retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }

    }

    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetEnviNFe : WsRetGenerico<IRetEnviNFe>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetEnviNFe(XmlNode xmlRequest, XmlNode xmlResponse, IRetEnviNFe retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }

    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetGenerico<T> where T : IRetornoServico
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetGenerico(XmlNode xmlRequest, XmlNode xmlResponse, T retornoServico)
        {
            // The nodes are stored as passed in, not cloned, so later edits to them show through
            // this wrapper.
            this.XmlRequest = xmlRequest;
            this.XmlResponse = xmlResponse;
            this.RetornoServico = retornoServico;
        }

        /// <summary>
        /// The public setter lets the parsed reply be replaced after construction. The XML setters
        /// are settable only by subclasses.
        /// </summary>
        public T RetornoServico { get; set; }

        /// <summary>
        /// Xml da solicitação
        /// </summary>
        public XmlNode XmlRequest { get; protected set; }

        public XmlNode XmlResponse { get; protected set; }
    }

    /// <summary>
    /// Like its siblings, this subclass only fixes T. All storage and behaviour live in
    /// WsRetGenerico.
    /// </summary>
    public class WsRetInutNFe : WsRetGenerico<RetInutNFe>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetInutNFe(XmlNode xmlRequest, XmlNode xmlResponse, RetInutNFe retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }

    /// <summary>
    /// Classe que representa um objeto que encapsula a comunicação com WebService
    /// </summary>
    public class WsRetDistDFeInt : WsRetGenerico<RetDistDFeInt>
    {
        /// <summary>
        /// Construtor
        /// </summary>
        public WsRetDistDFeInt(XmlNode xmlRequest, XmlNode xmlResponse, RetDistDFeInt retornoServico)
            : base(xmlRequest, xmlResponse, retornoServico) { }
    }
}

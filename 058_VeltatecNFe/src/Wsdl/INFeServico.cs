using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace Veltatec.NFe.Wsdl
{
    /// <summary>
    /// A SEFAZ web service of layout 4.00: sends nfeDadosMsg and returns the reply element.
    /// </summary>
    public interface INFeServico
    {
        string Url { get; }

        XmlNode Execute(XmlNode nfeDadosMsg);

        Task<XmlNode> ExecuteAsync(XmlNode nfeDadosMsg, CancellationToken cancellationToken = default);
    }
}

using System.Xml;
using Veltatec.NFe.Model;
using Veltatec.NFe.Model.Enums;

namespace Veltatec.NFe.Business.Service.WsResults
{
    /// <summary>
    /// WsRetGenerico is meant to be extended
    /// </summary>
    public class WsRetGenerico
    {
        /// <summary>
        /// Protected setters let only derived results fill the raw XML nodes.
        /// </summary>
        public XmlNode XmlRequest { get; protected set; }

        public XmlNode XmlResponse { get; protected set; }
    }
}

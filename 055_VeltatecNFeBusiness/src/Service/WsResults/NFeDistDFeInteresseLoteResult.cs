/*
 * Carries one entry from a distribution query: access key, NSU, emission and receipt times, total
 * value, name and the XML.
 */
using System;

namespace Veltatec.NFe.Business.Service.WsResults
{
    public class NFeDistDFeInteresseLoteResult
    {
        public string chNFe { get; set; }

        public string NSU { get; set; }

        public DateTime? dhEmi { get; set; }

        public DateTime? dhRecbto { get; set; }

        public decimal vNF { get; set; }

        public string xNome { get; set; }

        public string XmlNfe { get; set; }

        public override string ToString()
        {
            // Falls back to the type name while NSU is null.
            return NSU ?? base.ToString();
        }
    }
}

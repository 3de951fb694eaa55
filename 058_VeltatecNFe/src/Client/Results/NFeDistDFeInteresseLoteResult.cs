/*
 * Carries one summarized document entry as settable fields. ToString shows NSU, or the type name
 * when NSU is null.
 */
using System;

namespace Veltatec.NFe.Client.Results
{
    public class NFeDistDFeInteresseLoteResult
    {
        public string chNFe { get; set; }
        public string NSU { get; set; }
        public DateTime? dhEmi { get; set; }
        public DateTime? dhRecbto { get; set; }
        public decimal vNF { get; set; }
        public string xNome { get; set; }
        public override string ToString()
        {
            return this.NSU ?? base.ToString();
        }
    }
}

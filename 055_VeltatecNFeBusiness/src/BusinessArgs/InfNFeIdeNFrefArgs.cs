/*
 * One referenced document; the collection helpers set exactly one of the three properties per
 * entry.
 */
using Veltatec.NFe.Model.Enums;
using Veltatec.NFe.Model.InfNFe.Identificacao;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeIdeNFrefArgs
    {
        public string RefNFe { get; set; }
        public refECF RefECF { get; set; }
        public refNF RefNF { get; set; }
    }
}

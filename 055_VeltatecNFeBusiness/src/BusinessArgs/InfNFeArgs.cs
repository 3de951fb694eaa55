/*
 * Groups the invoice sections (identification, issuer, recipient, items, totals, transport,
 * billing, payment, additional info, purchase and authorized-XML list) on top of the shared
 * InfArgs settings.
 */
using Veltatec.NFe.Model.InfNFe;
using System.Collections.Generic;

namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeArgs : InfArgs
    {
        public InfNFeIdeArgs Ide { get; set; }
        public InfNFeEmitArgs Emit { get; set; }
        public InfNFeDestArgs Dest { get; set; }
        public IList<InfNFeDetArgs> Det { get; set; }
        public InfNFeTotalArgs Total { get; set; }
        public InfNFeTranspArgs Transp { get; set; }
        public InfNFeCobrArgs Cobr { get; set; }
        public InfNFePagArgs Pag { get; set; }
        public InfNFeInfAdicArgs InfAdic { get; set; }
        public InfNFeCompraArgs Compra { get; set; }
        public List<autXML> AutXML { get; set; }

        /// <summary>
        /// Only AutXML is created here, so it starts empty and is never null; every other section
        /// stays null until a caller assigns it.
        /// </summary>
        public InfNFeArgs()
        {
            this.AutXML = new List<autXML>();
        }
    }
}

/*
 * An empty EventArgs subclass that signals a sale subtotal without carrying data.
 */
using System;

namespace PelnoDex.PDV.BusinessArgs
{
    public class EfetuaSubTotalVendaBusinessArgs : EventArgs
    {
        public EfetuaSubTotalVendaBusinessArgs() 
        {}
    }
}

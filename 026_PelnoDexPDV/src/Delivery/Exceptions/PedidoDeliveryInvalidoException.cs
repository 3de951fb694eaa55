using System;

namespace PelnoDex.PDV.Delivery.Exceptions
{
    /// <summary>
    /// A delivery order that cannot be recorded as accepted (no items, or not stored).
    /// </summary>
    public class PedidoDeliveryInvalidoException : InvalidOperationException
    {
        public PedidoDeliveryInvalidoException(string message) : base(message)
        {
        }
    }
}

using PelnoDex.PDV.Delivery.Enums;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Delivery.Arguments
{
    /// <summary>
    /// The delivery panel's search filters after one of them changed.
    /// </summary>
    public class DeliveryFiltrosPesquisaChangedEventArgs : EventArgs
    {
        public bool IsConsultaAutomatica { get; set; }
        public bool IsSomenteDataAtual { get; set; }
        public IList<string> CheckedStatus { get; set; }
        public IList<string> CheckedTipos { get; set; }
        public DeliveryFiltrosPesquisaTipo Tipo { get; set; }
    }
}

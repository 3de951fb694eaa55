using System;

namespace PelnoDex.PDV.Gui.Panels
{
    // EventArgs personalizado para carregar o estado true/false
    public class FavoritosChangedEventArgs : EventArgs
    {
        /// <summary>
        /// True when favorites were switched on, false when switched off.
        /// </summary>
        public bool IsFavoritos { get; set; }
    }
}

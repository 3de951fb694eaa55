/*
 * Event data carrying an item Id and its new Favorito flag.
 */
using System;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public class FavoritoEventArgs : EventArgs
    {
        public double Id { get; set; }
        public bool Favorito { get; set; }
    }
}

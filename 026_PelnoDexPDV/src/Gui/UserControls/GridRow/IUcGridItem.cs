/*
 * Contract for a grid row: a selection flag plus click, key-down and select events.
 */
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Gui.UserControls.GridRow
{
    public interface IUcGridItem
    {
        bool IsSelected { get; set; }

        event EventHandler<EventArgs> Click;

        event KeyEventHandler KeyDown;

        event EventHandler<EventArgs> Select;
    }
}

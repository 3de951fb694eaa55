/*
 * Carries a grid resize's PDataGridViewResizeState to the handlers of its event.
 */
using System;
using Veltatec.Win.UI.Enums;

namespace Veltatec.Win.UI.Args
{
    public class PDataGridViewResizeEventArgs : EventArgs
    {
        public PDataGridViewResizeState State { get; set; }
    }
}

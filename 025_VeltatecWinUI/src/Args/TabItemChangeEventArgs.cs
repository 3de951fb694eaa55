using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Tab about to be shown; Cancelled keeps the current one.
    /// </summary>
    public class TabItemChangeEventArgs : EventArgs
    {
        public TabItemChangeEventArgs(int tabIndex)
        {
            TabIndex = tabIndex;
        }

        public int TabIndex { get; }
        public bool Cancelled { get; set; }
    }
}

using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Page asked for by the pagination bar: the number of records before it.
    /// </summary>
    public class PDataGridViewPaginationEventArgs : EventArgs
    {
        public int Skip { get; set; }
    }
}

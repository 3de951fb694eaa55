using System;

namespace Veltatec.Win.UI.Args
{
    /// <summary>
    /// Sort asked for by a header click; a handler that sets DataSource gives the sorted rows.
    /// </summary>
    public class PDataGridViewOrdinateEventArgs : EventArgs
    {
        public bool IsAscending { get; set; }
        public string DataPropertyName { get; set; }
        public object DataSource { get; set; }
    }
}

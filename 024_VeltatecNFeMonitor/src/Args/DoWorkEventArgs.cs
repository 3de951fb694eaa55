/*
 * Event data for one task pass; handlers set Total, which is logged afterwards.
 */
using System;

namespace Veltatec.NFe.Monitor.Args
{
    public class DoWorkEventArgs : EventArgs
    {
        public int Total { get; set; }
    }
}

/*
 * Pairs a column attribute with its access path, both as one string and as ordered segments.
 */
using System.Collections.Generic;
using Veltatec.Data.Framework.Attributes;

namespace Veltatec.Data.Framework.SqlCommand
{
    public class ColumnAccessPath
    {
        public string AccessPath { get; set; }

        public List<string> AccessPathSequential { get; set; }

        public ColumnAttribute Column { get; set; }
    } /* End Class */
}

/*
 * Holds one index's metadata and turns it into a table-and-index dictionary key and an IndexChave
 * string that also carries the unique, primary-key and clustered flags.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using System;

namespace Veltatec.Data.Framework.Models
{
    public class IndexMetadata
    {
        public string TableName { get; set; }
        public string IndexName { get; set; }
        public bool IsUnique { get; set; }
        public bool IsPrimaryKey { get; set; }
        public bool IsClustered { get; set; }
        public string IndexChave { get; set; }
        public string Script { get; set; }
        public string IndexDictKey
        {
            get
            {
                // For example, table "Orders" and index "ix_date" give "ORDERS|IX_DATE". A null
                // name throws here.
                return this.TableName.ToUpper() + "|" + this.IndexName.ToUpper();
            }
        }

        public string FillIndexChave()
        {
            string sep = "|";
            // Table and index names come first, upper-cased, followed by the ToInteger form of
            // IsUnique, IsPrimaryKey and IsClustered, all joined by "|". The result is stored and
            // also returned.
            this.IndexChave = string.Format("{0}{1}{2}{3}{4:0}{5}{6:0}{7}{8:0}",
                this.TableName.ToUpper(), sep, this.IndexName.ToUpper(), sep, this.IsUnique.ToInteger(), sep, this.IsPrimaryKey.ToInteger(), sep, this.IsClustered.ToInteger());
            return this.IndexChave;
        }
    }
}

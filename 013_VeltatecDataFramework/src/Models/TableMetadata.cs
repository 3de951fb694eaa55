/*
 * Holds a table's name and script, and derives an upper-cased key from the name.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Util;
using System;

namespace Veltatec.Data.Framework.Models
{
    public class TableMetadata
    {
        public string TableName { get; set; }
        public string TableChave { get; set; }
        public string Script { get; set; }
        public string IndexDictKey
        {
            get
            {
                // A null TableName gives "" here instead of throwing.
                return this.TableName?.ToUpper() ?? "";
            }
        }

        public string FillTableChave()
        {

            // TableChave is the same value as IndexDictKey: the upper-cased name, or "".
            this.TableChave = this.TableName?.ToUpper() ?? "";
            return this.TableChave;
        }
    }
}

using System.Data.Common;
using System.Data.SqlTypes;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Entity;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Exception;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.Model;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Dialect
{
    /// <summary>
    /// Uses the base Dialect with no overrides; criteria expressions render their column and alias
    /// text through it whatever the target database.
    /// </summary>
    public class UniversalDialect : Dialect
    {
    }
}

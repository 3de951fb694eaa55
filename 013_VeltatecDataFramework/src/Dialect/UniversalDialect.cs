/*
 * A dialect that builds no queries of its own: its select, paging, full-query and count overrides
 * all throw NotSupportedException whatever their arguments. It can therefore serve only through
 * members it inherits from Dialect, such as GetColumnQuoted, which AbstractExpression calls on
 * ConfigurationEnvironment.UniversalDialect when rendering criteria. Any whole query has to be
 * built by the configuration's dialect.
 */
using System;
using System.Data.Common;
using System.Data.SqlTypes;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Cfg;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Data;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;

namespace Veltatec.Data.Framework.Dialect
{
    public class UniversalDialect : Dialect
    {
        public override string SelectStructure(QueryCommand query, int? maxRows = null)
            => throw new NotSupportedException("UniversalDialect only renders criteria text; queries are built by the configuration's dialect.");

        public override string PagingQueryStructure(QueryCommand queryCommand, string selectStructure)
            => throw new NotSupportedException("UniversalDialect only renders criteria text; queries are built by the configuration's dialect.");

        public override string QueryStructure(QueryCommand queryCommand)
            => throw new NotSupportedException("UniversalDialect only renders criteria text; queries are built by the configuration's dialect.");

        public override string CountCommand(QueryCommand queryCommand)
            => throw new NotSupportedException("UniversalDialect only renders criteria text; queries are built by the configuration's dialect.");
    }
}

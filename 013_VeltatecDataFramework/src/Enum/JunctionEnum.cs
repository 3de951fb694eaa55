/*
 * Two junctions, each with its keyword as Description. Unlike CriteriaOperation, the keywords have
 * no padding spaces.
 */
using System;
using System.ComponentModel;

namespace Veltatec.Data.Framework.Enum
{
    public enum JunctionEnum { [Description("AND")]AND, [Description("OR")]OR };
}

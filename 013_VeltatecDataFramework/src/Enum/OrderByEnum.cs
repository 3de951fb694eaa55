/*
 * Sort directions: ASC is 0, the default, and DESC is 1.
 */
using System;

namespace Veltatec.Data.Framework.Enum
{
    public enum OrderByEnum { ASC, DESC };
} 

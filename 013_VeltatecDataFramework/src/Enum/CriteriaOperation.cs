/*
 * Lists criteria operations. Each carries its SQL text in a Description, padded with a space on
 * both sides, so texts can be joined to operands without adding spaces.
 */
using System;
using System.ComponentModel;

namespace Veltatec.Data.Framework.Enum
{
    public enum CriteriaOperation
    {
        [Description(" AND ")] AND, 
        [Description(" OR ")] OR, 
        /// <summary>
        /// IS NULL is a complete condition and has no right-hand operand.
        /// </summary>
        [Description(" IS NULL ")] IS_NULL, 
        [Description(" NOT ")] NOT,
        [Description(" = ")] EQUAL,
        [Description(" != ")] NOT_EQUAL, 
        [Description(" > ")] GREATER, 
        [Description(" < ")] LESS, 
        [Description(" >= ")]GREATER_EQUAL, 
        [Description(" <= ")]LESS_EQUAL, 
        [Description(" LIKE ")]LIKE, 
        [Description(" NOT LIKE ")] NOT_LIKE, 
        [Description(" IS ")] IS, 
        [Description(" IS NOT ")] IS_NOT, 
        [Description(" IN ")]IN, 
        [Description(" NOT IN ")]NOT_IN, 
        /// <summary>
        /// The text is only the keyword. The AND between the two bounds is not part of it.
        /// </summary>
        [Description(" BETWEEN ")]BETWEEN
    }
}

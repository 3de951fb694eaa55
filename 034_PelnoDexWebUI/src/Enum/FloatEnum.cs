/*
 * Each member's Description holds its lowercase CSS float keyword, which ImageRenderer reads
 * through EnumUtils.Description.
 */
using System;
using System.ComponentModel;

namespace PelnoDex.Web.UI.Enum
{
    public enum FloatEnum
    {
        [Description("left")]
        Left, 
        [Description("right")]
        Right,
        [Description("both")]
        Both,
        [Description("none")]
        None
    }
}

/*
 * Marker attribute with no data. OperatorEnum tags its four LIKE members with it.
 */
using System;
namespace Veltatec.Data.Framework.Attributes
{
    public class IsLikeAttribute : Attribute
    {
        public IsLikeAttribute() { }
    }
}

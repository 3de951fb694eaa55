/*
 * Six filter kinds. ByDataType is value 0, so it is the default.
 */
namespace Veltatec.Data.Framework.Filtering
{
    public enum FilterTypeEnum
    {
       ByDataType,
       IsNull,
       IsEnumNotAll,
       CheckBox,
       Select,
       SelectRequired
    }
}

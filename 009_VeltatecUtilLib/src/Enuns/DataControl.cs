/*
 * Lists five named field-control options, from Default to DisplayNotNull.
 */
namespace Veltatec.Util.Lib.Enuns
{
    public enum DataControl
    {
        Default,
        NotNull,
        RequestFocus,
        Display,
        DisplayNotNull
    }
}

namespace Veltatec.Base.Enums
{
    /// <summary>
    /// Default is the zero value, so unset fields get it.
    /// </summary>
    public enum DataControl
    {
        Default,
        NotNull,
        RequestFocus,
        Display,
        DisplayNotNull
    }
}

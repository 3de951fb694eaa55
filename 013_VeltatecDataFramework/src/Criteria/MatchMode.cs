namespace Veltatec.Data.Framework.Criteria
{
    /// <summary>
    /// Where the LIKE pattern may match: Exact keeps the value as given, Start appends "%", End
    /// prepends it and Anywhere wraps the value in "%".
    /// </summary>
    public enum MatchMode
    {
        Exact,
        Start,
        End,
        Anywhere
    }
}

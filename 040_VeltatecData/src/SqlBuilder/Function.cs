namespace Veltatec.Data.SqlBuilder
{
    /// <summary>
    /// Scalar functions of the SQL builder. IsNull and its spellings take the second argument when
    /// the first is null; Round and RoundEx round the first argument to the places of the second;
    /// Floor takes the first argument only.
    /// </summary>
    public enum Function
    {
        IsNull,
        Coalesce,
        Round,
        Floor,

        ISNULL = IsNull,
        IfNull = IsNull,
        IFNull = IsNull,
        NVL = IsNull,
        Nvl = IsNull,
        FNULL = IsNull,
        COALESCE = Coalesce,
        RoundEx = Round,
    }
}

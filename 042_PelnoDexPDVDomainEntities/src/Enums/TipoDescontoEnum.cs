namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Kind of discount listed by the view of discounted sale items.
    /// </summary>
    public enum TipoDescontoEnum
    {
    }
}

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Discount or surcharge on the subtotal.
    /// </summary>
    public enum VendaSubtotalizacaoTipoEnum
    {
        Desconto,
        Acrescimo
    }
}

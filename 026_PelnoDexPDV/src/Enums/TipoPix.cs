namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Pix charge: static key or dynamic QR code.
    /// </summary>
    public enum TipoPix
    {
        Estatico,
        Dinamico
    }
}

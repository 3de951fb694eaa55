namespace Veltatec.Api.Pix.Client.Results
{
    /// <summary>
    /// GerarCobranca checks that QrCode is non-empty; IdePix is passed through as returned.
    /// </summary>
    public class GeraCobrancaResult
    {
        public string IdePix { get; set; }
        public string QrCode { get; set; }
    }
}

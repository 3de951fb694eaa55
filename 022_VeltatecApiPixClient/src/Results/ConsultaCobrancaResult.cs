/*
 * ValorPago 0 means no payment reported yet, and the poller keeps waiting until it is positive.
 */
namespace Veltatec.Api.Pix.Client.Results
{
    public class ConsultaCobrancaResult
    {
        public string EndToEndId { get; set; }
        public decimal ValorPago { get; set; }
    }
}

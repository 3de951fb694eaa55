/*
 * Holds the values RegistrarBoleto copies from a successful registration reply, giving callers
 * identifiers, barcode, digitable line and PIX data without the raw response model.
 */
namespace Veltatec.Api.Boleto.Client.Results
{
    public class RegistraBoletoResult
    {
        public string IdeCarteira { get; set; }
        public string IdeBoleto { get; set; }
        public string NossoNumero { get; set; }
        public string CodigoBarras { get; set; }
        public string LinhaDigitavel { get; set; }
        public string QrCode { get; set; }
        public string CopiaCola { get; set; }

        public RegistraBoletoResult()
        {
        }
    }
}

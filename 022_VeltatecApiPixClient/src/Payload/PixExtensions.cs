using System.Linq;
using Veltatec.Pix.Models.CobrancaModels;
using Veltatec.Pix.Models.PayloadModels;

namespace Veltatec.Pix.Extensions
{
    /// <summary>
    /// A charge turned into its QR code payload, and Pix keys reduced to the form the payload
    /// carries (CPF/CNPJ digits, phone as + and digits).
    /// </summary>
    public static class PixExtensions
    {
        public static Payload ToPayload(this Cobranca cobranca, Merchant merchant) => new Payload(cobranca, merchant);

        public static string CleanCpfCnpj(this string value) =>
            new string((value ?? string.Empty).Where(char.IsDigit).ToArray());

        public static string CleanPhone(this string value) =>
            new string((value ?? string.Empty).Where(c => char.IsDigit(c) || c == '+').ToArray());
    }
}

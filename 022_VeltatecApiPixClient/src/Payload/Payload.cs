/*
 * Builds the Pix copy-and-paste text for one charge and merchant. GenerateStringToQrCode writes
 * the fields in a fixed order through Campo, and trims, shortens and strips accents from the
 * merchant texts. It then appends the checksum field's id and length, and finally the CRC of
 * everything before it. Optional fields are left out rather than written empty.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Veltatec.Pix.Models.CobrancaModels;

namespace Veltatec.Pix.Models.PayloadModels
{
    /// <summary>
    /// The "copy and paste" text of a static Pix QR code (BR Code): EMV fields as id, two-digit
    /// length and value, closed by the CRC16-CCITT of the whole text.
    /// </summary>
    public class Payload
    {
        private const string GUI_PIX = "br.gov.bcb.pix";

        public Payload(Cobranca cobranca, Merchant merchant)
        {
            Cobranca = cobranca;
            Merchant = merchant;
        }

        public Cobranca Cobranca { get; }
        public Merchant Merchant { get; }

        public string GenerateStringToQrCode()
        {
            var contaRecebedor = Campo("00", GUI_PIX) + Campo("01", Cobranca.Chave);
            if (!string.IsNullOrEmpty(Cobranca.SolicitacaoPagador))
            {
                // The merchant account field holds at most 99 characters in all.
                var espaco = 99 - contaRecebedor.Length - 4;
                contaRecebedor += Campo("02", Limitar(Cobranca.SolicitacaoPagador, espaco));
            }

            var texto = new StringBuilder()
                .Append(Campo("00", "01"))
                .Append(Campo("26", contaRecebedor))
                .Append(Campo("52", "0000"))
                .Append(Campo("53", "986"));

            if (Cobranca.Valor > 0)
            {
                // Written only for a positive value, always with a dot and two decimals: 12.5
                // gives "540512.50".
                texto.Append(Campo("54", Cobranca.Valor.ToString("0.00", CultureInfo.InvariantCulture)));
            }

            texto.Append(Campo("58", "BR"))
                .Append(Campo("59", Limitar(SemAcentos(Merchant.Nome), 25)))
                .Append(Campo("60", Limitar(SemAcentos(Merchant.Cidade), 15)));

            // Keeps digits only, so "12345-678" becomes "12345678"; a null CEP, or one with no
            // digits, leaves the field out.
            var cep = new string((Merchant.Cep ?? string.Empty).Where(char.IsDigit).ToArray());
            if (cep.Length > 0)
            {
                texto.Append(Campo("61", cep));
            }

            // Nested fields: the inner text is "0503***" and the outer one "62070503***". "6304"
            // is part of the CRC input.
            texto.Append(Campo("62", Campo("05", "***")))
                .Append("6304");

            return texto + Crc16(texto.ToString()).ToString("X4");
        }

        /// <summary>
        /// The length is the value's character count as two digits: Campo("58", "BR") gives
        /// "5802BR".
        /// </summary>
        private static string Campo(string id, string valor) => id + valor.Length.ToString("00") + valor;

        private static string Limitar(string valor, int tamanho)
        {
            // Trims before cutting, so Limitar(" abc ", 2) is "ab", and null yields an empty
            // string.
            valor = (valor ?? string.Empty).Trim();
            return valor.Length > tamanho ? valor.Substring(0, tamanho) : valor;
        }

        private static string SemAcentos(string valor)
        {
            // Decomposes accented letters and drops the combining marks, so "São" becomes "Sao".
            var decomposto = (valor ?? string.Empty).Normalize(NormalizationForm.FormD);
            return new string(decomposto.Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark).ToArray());
        }

        /// <summary>
        /// CRC16-CCITT: polynomial 0x1021, initial value 0xFFFF.
        /// </summary>
        private static ushort Crc16(string texto)
        {
            ushort crc = 0xFFFF;
            foreach (var b in Encoding.UTF8.GetBytes(texto))
            {
                crc ^= (ushort)(b << 8);
                for (var i = 0; i < 8; i++)
                {
                    // The ushort cast drops the bit shifted past sixteen.
                    crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
                }
            }
            return crc;
        }
    }
}

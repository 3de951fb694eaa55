/*
 * Turns the raw text held by an ACBrLCB barcode reader into a complete code, optionally checking
 * it as a GTIN/EAN. It can also push that code into a control as if the user had typed it and
 * pressed Enter. Reads that arrive in pieces are joined in the static buffer ultimaLeitura until a
 * piece carries a line or tab separator. That buffer is shared by all callers and is emptied when
 * a code is returned or rejected.
 */
using ACBrFramework.LCB;
using Veltatec.Base.Utils;
using Veltatec.Base.Validators;
using System;
using System.Windows.Forms;

namespace PelnoDex.PDV.Helpers
{
    public static class LeitorSerialHelper
    {
        /// <summary>
        /// Keeps pieces that had no separator between calls. Because it is static, one buffer
        /// serves every reader and control.
        /// </summary>
        private static string ultimaLeitura = string.Empty;

        /// <summary>
        /// Returns without touching the control when no complete code is ready. Otherwise it fills
        /// and focuses the control and raises the handler with a '\r' key press, so the form's
        /// usual Enter handling runs. Validation exceptions from GetLeitura reach the caller.
        /// </summary>
        public static void GetLeituraWithKeyPressEvent(ACBrLCB acbrLcb, Control control, KeyPressEventHandler keyPressEvent, bool isValidaEan)
        {
            var leitura = GetLeitura(acbrLcb, isValidaEan);
            if (string.IsNullOrEmpty(leitura))
                return;

            control.Text = leitura;
            control.Focus();

            keyPressEvent?.Invoke(control, new KeyPressEventArgs('\r'));
        }

        /// <summary>
        /// Same flow as the key-press variant, but it raises a KeyDown handler with Keys.Enter.
        /// </summary>
        public static void GetLeituraWithKeyDownEvent(ACBrLCB acbrLcb, Control control, KeyEventHandler keyDownEvent, bool isValidaEan)
        {
            var leitura = GetLeitura(acbrLcb, isValidaEan);
            if (string.IsNullOrEmpty(leitura))
                return;

            control.Text = leitura;
            control.Focus();

            keyDownEvent?.Invoke(control, new KeyEventArgs(Keys.Enter));
        }

        public static string GetLeitura(ACBrLCB acbrLcb, bool isValidaEan)
        {
            if (acbrLcb.UltimaLeitura.Length == 0)
                return string.Empty;

            var ultimaLeituraSeparador = string.Empty;
            var ultimaLeituraLcb = acbrLcb.UltimaLeitura;
            // The first match in this order wins, so "\r\n" is found before a lone "\r" or "\n",
            // and only that separator is removed. Example: "123\r\n" gives separator "\r\n" and
            // the piece "123".
            if (ultimaLeituraLcb.Contains("\r\n"))
                ultimaLeituraSeparador = "\r\n";
            else if (ultimaLeituraLcb.Contains("\n\r"))
                ultimaLeituraSeparador = "\n\r";
            else if (ultimaLeituraLcb.Contains("\r"))
                ultimaLeituraSeparador = "\r";
            else if (ultimaLeituraLcb.Contains("\n"))
                ultimaLeituraSeparador = "\n";
            else if (ultimaLeituraLcb.Contains("\t"))
                ultimaLeituraSeparador = "\t";

            if (ultimaLeituraSeparador.Length == 0)
            {
                ultimaLeitura += ultimaLeituraLcb;
                // With validation on, a piece without a separator throws when the buffer so far is
                // longer than any EAN (14 digits). The buffer is cleared first, so the next read
                // starts empty.
                if (isValidaEan && ultimaLeitura.Length > 14)
                {
                    var ultimaLeituraBkp = ultimaLeitura;
                    ultimaLeitura = string.Empty;

                    throw new InvalidOperationException($"GTIN/EAN '{ultimaLeituraBkp}' com tamanho ({ultimaLeituraBkp.Length}) inválido.");
                }

                return string.Empty;
            }

            // Both the returned value and the buffer become the buffer plus this piece with its
            // separator stripped. The finally block below then empties the buffer whether
            // validation passes or throws.
            var leituraSerial = ultimaLeitura = ultimaLeitura + ultimaLeituraLcb.Replace(ultimaLeituraSeparador, "");

            try
            {
                // A failed length or check-digit test throws InvalidOperationException, so the
                // caller gets no code back.
                if (isValidaEan)
                {
                    if (!EanUtils.IsEanLength(ultimaLeitura))
                        throw new InvalidOperationException($"GTIN/EAN '{ultimaLeitura}' com tamanho ({ultimaLeitura.Length}) inválido.");

                    if (!ValidatorHelper.ValidarEan(ultimaLeitura))
                        throw new InvalidOperationException($"GTIN/EAN '{ultimaLeitura}' inválido.");
                }
            }
            finally
            {
                ultimaLeitura = string.Empty;
            }

            return leituraSerial;
        }
    }
}

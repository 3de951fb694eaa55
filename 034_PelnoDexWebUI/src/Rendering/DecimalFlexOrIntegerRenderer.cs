/*
 * Chooses a number format per value: whole decimals render with no decimal places, fractional ones
 * with a minimum and maximum count of decimals, and the result goes through TextRenderer.
 */
using System;
using System.Text;

namespace PelnoDex.Web.UI.Rendering
{
    public class DecimalFlexOrIntegerRenderer : TextRenderer
    {
        private int CasasDecimaisMinimo { get; set; }
        private int CasasDecimais { get; set; }
        
        public DecimalFlexOrIntegerRenderer(int casasDecimalMinimo = 2, int casasDecimal = 10)
        {
            CasasDecimaisMinimo = casasDecimalMinimo;
            CasasDecimais = casasDecimal;
        }

        public override String Renderize(Object obj)
        {
            // The unboxing cast throws unless obj is a boxed decimal; null renders as empty text.
            if (obj == null)
            {
                return string.Empty;
            }
            decimal valorDecimal = (decimal)obj;

            // Any fractional part puts the value above its floor, negatives included: -1.5 is
            // above -2. With defaults, 2.5 builds 0.00######## (two zeros, eight hashes) and 3.0
            // uses 0.
            if (valorDecimal > Math.Floor(valorDecimal))
            {
                StringBuilder format = new StringBuilder();
                format.Append(string.Format("0.{0}{1}", new string('0', CasasDecimaisMinimo), new string('#', CasasDecimais - CasasDecimaisMinimo)));
                // Format is overwritten on every call and stays set afterwards.
                Format = format.ToString();
            }
            else
            {
                Format = "0";
            }

            return base.Renderize(valorDecimal);
        }

        public override String ClientRendererFunction()
        {
            return "rendererDecimalFlexOrInteger";
        }
    }
}

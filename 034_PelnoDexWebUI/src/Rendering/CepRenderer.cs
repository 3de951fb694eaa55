/*
 * Strips a value down to its digits and applies FormatCep when exactly eight remain; other lengths
 * come back as bare digits, and null as null.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class CepRenderer : Renderer
    {
        public override string Renderize(object obj)
        {
            if (obj == null)
                return null;

            string stringFinal = StringUtils.OnlyNumericChars(obj.FormatString());
            if (stringFinal.Length == 8)
            {
                return stringFinal.FormatCep();
            }
            return stringFinal;
        }

        public CepRenderer() : base(null)
        {
        }
    }
}

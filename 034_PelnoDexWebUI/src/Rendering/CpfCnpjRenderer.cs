/*
 * Keeps only a value's digits and passes them to FormatCpfCnpj when there are 11 or 14; otherwise
 * returns the digits, or null for null.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class CpfCnpjRenderer : TextRenderer
    {
        public override string Renderize(object obj)
        {
            if (obj == null)
                return null;

            string stringFinal = StringUtils.OnlyNumericChars(obj.FormatString());
            if (stringFinal.Length.In(11, 14))
            {
                return stringFinal.FormatCpfCnpj();
            }

            return stringFinal;
        }
    }

}

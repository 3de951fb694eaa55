/*
 * Formats a phone number on the server: its digits are extracted, parsed as a long, laid out with
 * a mask chosen by the digit count, and then escaped for JavaScript. Null or empty input gives
 * null, which Encapsulate turns into ''.
 */
using System;
using System.Globalization;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class PhoneRenderer : Renderer
    {
        public PhoneRenderer()
        {
            Format = "(00) 0000-00000";
        }

        public override string Renderize(object obj)
        {
            if (obj == null || Convert.ToString(obj) == "")
            {
                return null;
            }
            else 
            {
                Format = "(00) 0000-0000";
                // More than 10 digits picks the mask with a five-digit prefix: "11987654321"
                // becomes "(11) 98765-4321", while "1134567890" gives "(11) 3456-7890".
                if (StringUtils.OnlyNumericChars(obj.ToString()).Length > 10)
                {
                    Format = "(00) 00000-0000";
                }

                long valor = Convert.ToInt64(StringUtils.OnlyNumericChars(obj.ToString()));

                string resultado = Format == null ? "{0}" : string.Format(CultureInfo.CurrentCulture, "{{0:{0}}}", Format);
                string returned = JavaScriptUtils.EscapeString(string.Format(CultureInfo.CurrentCulture, resultado, valor));
                return returned;
            }
        }

        public override string Encapsulate(object obj)
        {
            return string.Format("'{0}'", Renderize(obj));
        }
    }
}

/*
 * Turns a byte count into readable size text: the value becomes a string, is cut to its digits, is
 * parsed as a long, and is then passed to BytesToString.
 */
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class FileSizeRenderer : TextRenderer
    {
        public override string Renderize(object obj)
        {
            return StringUtils.BytesToString(ConvertibleUtils.ToLong(StringUtils.OnlyNumericChars(FormaterUtils.FormatString(obj))));
        }
    }
}

/*
 * Contract for an input control that exposes state colors, border styling, a text length limit, a
 * required flag and a read-only validation error.
 */
using System.Drawing;

namespace Veltatec.Util.Lib.Windows.Controls
{
    public interface IInputBox
    {
        Color ColorEnabled { get; set; }
        Color ColorFocused { get; set; }
        Color ColorError { get; set; }
        Color BorderColor { get; set; }
        int BorderWidth { get; set; }
        int TextMaxLength { get; set; }
        bool IsRequired { get; set; }
        string ValidationError { get; }
    }
}

/*
 * Renders enum values by their description from EnumUtils, falling back to the value's own text
 * when that description is null; other values become plain text, with null giving an empty string.
 */
using System;
using Veltatec.Base.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderer para enums.
    /// </summary>
    public class EnumRenderer : TextRenderer
    {
        #region Métodos

        /// <summary>
        ///     <see cref="Renderer" />
        /// </summary>
        public override string Renderize(object obj)
        {
            var enm = obj as System.Enum;
            if (enm != null)
            {
                var text = EnumUtils.Description(enm);
                return string.Format(@"{0}", text ?? obj);
            }

            return Convert.ToString(obj);
        }

        #endregion
    }
}

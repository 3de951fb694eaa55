/*
 * Renders a value as lowercase text, optionally through Format, so a boolean true becomes true
 * rather than True.
 */
using System;
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderer para boolean com caixa
    /// </summary>
    public class CheckRenderer : Renderer
    {
        #region Construtores

        /// <summary>
        ///     Construtor.
        /// </summary>
        public CheckRenderer()
            : base(null)
        {
        }
        
        #endregion
        #region Métodos

        /// <summary>
        ///     <see cref="Renderer" />
        /// </summary>
        public override String Renderize(Object obj)
        {
            // A set Format is embedded as a composite format item, so Format N2 yields {0:N2}; the
            // doubled braces keep the outer braces literal.
            string format = (Format == null) ? "{0}" : string.Format(CultureInfo.CurrentCulture, "{{0:{0}}}", Format);

            // A null obj formats as an empty string before lowercasing.
            return string.Format(CultureInfo.CurrentCulture, format, obj).ToLower();
        }

        public override string Encapsulate(object obj)
        {
            return string.Format(@"{0}", Renderize(obj));
        }
        #endregion
    }
}

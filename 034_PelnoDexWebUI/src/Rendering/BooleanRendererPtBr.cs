/*
 * Renders a value as the Portuguese word Sim or Não wrapped in single quotes, and names
 * rendererCheck as the client-side counterpart.
 */
using System;
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Renderer para boolean com caixa
    /// </summary>
    public class BooleanRendererPtBr : Renderer
    {
        #region Construtores

        /// <summary>
        ///     Construtor.
        /// </summary>
        public BooleanRendererPtBr()
            : base(null)
        {
        }
        
        #endregion
        #region Métodos
        
        /// <summary>
        ///     <see cref="Renderer" />
        /// </summary>
        public override string Renderize(object obj)
        {
            string format = (Format == null) ? "'{0}'" : string.Format(CultureInfo.CurrentCulture, "'{{0:{0}}}'", Format);

            // Convert.ToBoolean turns null into false, so a missing value renders as 'Não'; a
            // string that is neither true nor false throws FormatException.
            bool value = Convert.ToBoolean(obj);
            return string.Format(CultureInfo.CurrentCulture, format, value ? "Sim" : "Não");
        }

        public override string Encapsulate(object obj)
        {
            // Encapsulate adds nothing: it returns the Renderize output as is.
            return string.Format(@"{0}", Renderize(obj));
        }

        public override string ClientRendererFunction()
        {
            return "rendererCheck";
        }

        #endregion
    }
}

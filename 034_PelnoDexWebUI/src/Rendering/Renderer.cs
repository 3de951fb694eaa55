/*
 * The base renderer. Renderize builds a composite format pattern from Format and escapes the
 * result for JavaScript. Encapsulate wraps Renderize's output in single quotes, so it picks up any
 * subclass override. ClientRendererFunction returns null, and client-side renderers override it.
 */
using System;
using System.Dynamic;
using Veltatec.Base.Utils;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.UI.Rendering
{
    public class Renderer : IRenderer
    {
        public const String RENDERER_DOUBLE = "rendererDouble";
        public const String RENDERER_GENERIC_CONDITION = "rendererGenericCondition";
        public const String RENDERER_NEGATIVE_CONDITION = "rendererNegativeCondition";
        public const String RENDERER_NULL = "rendererNull";

        public string Format { get; set; }

        public Renderer(string format = null)
        {
            Format = format;
        }

        public virtual string Renderize(object obj)
        {
            // Format "N2" yields "{0:N2}", so 3.5 renders as "3.50" in the current culture; a null
            // Format gives plain "{0}".
            string resultado = Format == null ? "{0}" : string.Format("{{0:{0}}}", Format);
            // Null renders as an empty string, so Encapsulate(null) gives "''".
            if (obj == null)
            {
                return string.Empty;
            }

            return JavaScriptUtils.EscapeString(string.Format(resultado, obj));
        }

        public virtual string Encapsulate(object obj)
        {
            return string.Format("'{0}'", Renderize(obj));
        }

        public virtual string ClientRendererFunction()
        {
            return null;
        }
    }
}

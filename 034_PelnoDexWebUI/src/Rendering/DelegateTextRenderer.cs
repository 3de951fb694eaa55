/*
 * Turns a value into a string through a delegate and styles that string with the font settings
 * inherited from CustomTextRenderer.
 */
using System;
using System.Drawing;
using PelnoDex.Web.UI.Enum;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    /// Altera a cor do texto de acordo com a propriedade Color.
    /// </summary>
    public class DelegateTextRenderer : DelegateTextRenderer<object>
    {
        public DelegateTextRenderer(Func<object, string> delegateParam)
            : base(delegateParam)
        {
        }

        public DelegateTextRenderer()
        {
        }
    }

    public class DelegateTextRenderer<T> : CustomTextRenderer
    {
        public Func<T, string> Delegate;

        public DelegateTextRenderer(Func<T, string> delegateParam)
        {
            if (delegateParam == null)
            {
                throw new ArgumentNullException("delegateParam");
            }

            Delegate = delegateParam;
        }

        public DelegateTextRenderer()
        {
        }

        public override string Renderize(object obj)
        {
            // The delegate's string becomes the input of the inner TextRenderer. After the
            // parameterless constructor, Delegate must be assigned before this runs, since it is
            // otherwise null.
            return base.Renderize(Delegate((T)obj));
        }
    }
}

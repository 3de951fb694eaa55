/*
 * Lets a delegate choose, per value, which Renderer to use, then renders that same value with it;
 * the non-generic class fixes the value type to object.
 */
using System;

namespace PelnoDex.Web.UI.Rendering
{
    public class DelegateRenderer : DelegateRenderer<object>
    {
        public DelegateRenderer(Func<object, Renderer> delegateParam)
            : base(delegateParam)
        {
            if (delegateParam == null)
            {
                throw new ArgumentNullException("delegateParam");
            }

            Delegate = delegateParam;
        }
    }

    public class DelegateRenderer<T> : Renderer
    {
        public Func<T, Renderer> Delegate;

        public DelegateRenderer(Func<T, Renderer> delegateParam)
            : base(null)
        {
            if (delegateParam == null)
                throw new ArgumentNullException("delegateParam");

            Delegate = delegateParam;
        }

        public override string Renderize(object obj)
        {
            // The cast throws if obj is not a T, and the delegate must return a non-null Renderer.
            return Delegate((T)obj).Renderize(obj);
        }
    }
}

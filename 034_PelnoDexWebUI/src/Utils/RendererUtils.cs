/*
 * Builds icon renderers: when the predicate holds for the value, each shows an ImageRenderer with
 * the given CSS class and EmptyRenderer as its inner Renderer, and otherwise an empty string.
 */
using System;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.UI.Utils
{
    public static class RendererUtils
    {
        public const int BulletWidth = 25;

        public static Renderer RedCross(Func<object, bool> action)
        {
            return new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() }, new EmptyRenderer(), action);
        }

        public static Renderer GreenCheck(Func<object, bool> action)
        {
            return new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-GreenCheck", Renderer = new EmptyRenderer() }, new EmptyRenderer(), action);
        }
    }
}

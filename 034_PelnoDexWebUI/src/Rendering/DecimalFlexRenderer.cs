/*
 * Renders a number with two to ten decimals by default; when Value is set, that fixed number is
 * rendered in place of whatever obj is passed.
 */
using System;

namespace PelnoDex.Web.UI.Rendering
{
    public class DecimalFlexRenderer : TextRenderer
    {
        public decimal? Value { get; set; }

        public DecimalFlexRenderer(string format = null, decimal? value = null)                                    
        {
            Format = format ?? "0.00########";
            Value = value;
        }

        public override String Renderize(Object obj)
        {
            if (!Value.HasValue)
                return base.Renderize(obj);
            return base.Renderize(Value);
        }

        public override String ClientRendererFunction()
        {
            return "rendererDecimalFlex";
        }
    }
}

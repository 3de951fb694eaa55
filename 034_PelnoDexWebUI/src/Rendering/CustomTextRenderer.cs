/*
 * Wraps the text from an inner TextRenderer in an element whose inline style is built from font
 * family, size, weight and colour; Renderize emits a span and Print a font tag, both with the same
 * style.
 */
using System;
using System.Drawing;
using PelnoDex.Web.UI.Enum;

namespace PelnoDex.Web.UI.Rendering
{
    /// <summary>
    ///     Altera a cor do texto de acordo com a propriedade Color.
    /// </summary>
    public class CustomTextRenderer : TextRenderer
    {
        private string FontFamilyString
        {
            get { return string.Format("font-family: {0};", FontFamily); }
        }

        public string FontFamily { get; set; }

        public Color Color { get; set; }

        private string ColorString
        {
            get { return string.Format("color: {0};", ColorTranslator.ToHtml(Color)); }
        }

        public FontWeight FontWeight { get; set; }

        private string FontWeightString
        {
            // The enum member name is lowercased, so FontWeight.Normal becomes normal.
            get { return string.Format("font-weight: {0};", FontWeight.ToString().ToLower()); }
        }

        public decimal FontSize { get; set; }

        private string FontSizeString
        {
            // The 0.# pattern keeps at most one decimal, so 10.5 gives 10.5px and 10 gives 10px.
            get { return string.Format("font-size: {0:0.#}px;", FontSize); }
        }

        public TextRenderer TextRenderer { get; set; }

        public CustomTextRenderer()
        {
            FontFamily = "Arial, Verdana, Helvetica, sans-serif";
            FontSize = 10.5m;
            FontWeight = FontWeight.Normal;
            Color = Color.Black;

            // Replacing TextRenderer changes how the value becomes text before styling.
            TextRenderer = new TextRenderer();
        }

        private string BuildStyle()
        {
            return string.Format("{0}{1}{2}{3}", FontFamilyString, FontSizeString, FontWeightString, ColorString);
        }

        public override string Renderize(object obj)
        {
            // In this verbatim string the backslashes stay in the output, which reads
            // style=\'...\' with a backslash before each quote.
            return string.Format(@"<span style=\'{1}\'>{0}</span>", TextRenderer.Renderize(obj), BuildStyle());
        }

        public string Print(object obj)
        {
            return string.Format(@"<font style=""{1}"">{0}</font>", TextRenderer.Renderize(obj), BuildStyle());
        }
    }
}

using System;
using System.Drawing;

namespace Veltatec.Common.Utils
{
    /// <summary>
    /// Colour given by hue (degrees), saturation and brightness (0 to 100).
    /// </summary>
    public struct HSBColor
    {
        public HSBColor(float hue, float saturation, float brightness)
        {
            Hue = hue;
            Saturation = saturation;
            Brightness = brightness;
        }

        public float Hue { get; }
        public float Saturation { get; }
        public float Brightness { get; }

        public Color Color
        {
            get
            {
                var s = Saturation / 100f;
                var v = Brightness / 100f;
                var h = ((Hue % 360f) + 360f) % 360f / 60f;
                var c = v * s;
                var x = c * (1 - Math.Abs(h % 2 - 1));
                var m = v - c;

                float r, g, b;
                switch ((int)h)
                {
                    case 0: (r, g, b) = (c, x, 0); break;
                    case 1: (r, g, b) = (x, c, 0); break;
                    case 2: (r, g, b) = (0, c, x); break;
                    case 3: (r, g, b) = (0, x, c); break;
                    case 4: (r, g, b) = (x, 0, c); break;
                    default: (r, g, b) = (c, 0, x); break;
                }

                return Color.FromArgb((int)Math.Round((r + m) * 255), (int)Math.Round((g + m) * 255), (int)Math.Round((b + m) * 255));
            }
        }
    }
}

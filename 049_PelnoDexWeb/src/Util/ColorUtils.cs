/*
 * Converts System.Drawing colors to HTML strings and builds colors from hue, saturation and
 * brightness. Brightness acts as HSL lightness: at full saturation, 50 gives the pure hue and 100
 * gives white.
 */
using System;
using System.Drawing;

namespace PelnoDex.Web.Util
{
    public static class ColorUtils
    {
        #region Methods

        /// <summary>
        /// Extension that hands the color to ColorTranslator.ToHtml, which may return a color name
        /// rather than a #RRGGBB string.
        /// </summary>
        public static string ToHtml(this Color color)
        {
            return ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// Create a Color from Alpha, Hue, Saturation and Brigthness values.
        /// </summary>
        /// <param name="hue">Hue value within a range of 0 - 360.</param>
        /// <param name="saturation">Saturation value within a range of 0 - 100.</param>
        /// <param name="brightness">Brigthness value within a range of 0 - 100.</param>
        /// <param name="alpha">Alpha value within a range of 0 - 255.</param>
        /// <returns>Computed Color.</returns>
        public static Color FromAHSB(float hue, float saturation, float brightness, int alpha = 255)
        {
            if (0 > alpha || 255 < alpha)
            {
                throw new ArgumentOutOfRangeException("alpha", alpha, @"Value must be within a range of 0 - 255.");
            }

            if (0f > hue || 360f < hue)
            {
                throw new ArgumentOutOfRangeException("hue", hue, @"Value must be within a range of 0 - 360.");
            }

            // Saturation and brightness are scaled to 0 - 1 before their range checks, so a thrown
            // exception reports the scaled value, not the argument as passed.
            saturation /= 100f;
            if (0f > saturation || 1f < saturation)
            {
                throw new ArgumentOutOfRangeException("saturation", saturation, @"Value must be within a range of 0 - 1.");
            }

            brightness /= 100f;
            if (0f > brightness || 1f < brightness)
            {
                throw new ArgumentOutOfRangeException("brightness", brightness, @"Value must be within a range of 0 - 1.");
            }

            // With no saturation the hue plays no part and every channel is brightness times 255.
            // For example, 50 gives 127.5, which Convert.ToInt32 rounds to even as 128.
            if (0f == saturation)
            {
                return Color.FromArgb(alpha, Convert.ToInt32(brightness * 255), Convert.ToInt32(brightness * 255), Convert.ToInt32(brightness * 255));
            }

            float fMax, fMid, fMin;
            // fMax and fMin are the brightest and darkest channel values. Above 0.5 brightness
            // they close in on 1, so brightness 100 yields white whatever the hue.
            if (0.5 < brightness)
            {
                fMax = brightness - (brightness * saturation) + saturation;
                fMin = brightness + (brightness * saturation) - saturation;
            }
            else
            {
                fMax = brightness + (brightness * saturation);
                fMin = brightness - (brightness * saturation);
            }

            // The sextant is 0 - 5, or 6 for hue 360, and it picks which channel gets fMax, fMid
            // and fMin in the switch. Sextant 6 falls to the default case, the same as hue 0.
            int iSextant = (int)Math.Floor(hue / 60f);
            // Hues from 300 on are shifted below zero, so sextant 5 measures its offset from red
            // at 0.
            if (300 <= hue)
            {
                hue -= 360;
            }

            // Hue becomes the offset from the primary at 0, 120 or 240, in sextant units. Even
            // sextants ramp fMid up from fMin and odd ones ramp it down from fMax. Example: hue
            // 120, saturation 100, brightness 50 gives fMax 1, fMin 0, sextant 2, offset 2 - 2 = 0
            // and fMid 0, so case 2 returns (0, 255, 0).
            hue /= 60f;
            hue -= 2f * (float)Math.Floor((iSextant + 1f) % 6f / 2f);
            if (0 == iSextant % 2)
            {
                fMid = hue * (fMax - fMin) + fMin;
            }
            else
            {
                fMid = fMin - hue * (fMax - fMin);
            }

            int iMax = Convert.ToInt32(fMax * 255);
            int iMid = Convert.ToInt32(fMid * 255);
            int iMin = Convert.ToInt32(fMin * 255);

            switch (iSextant)
            {
                case 1:

                    return Color.FromArgb(alpha, iMid, iMax, iMin);

                case 2:

                    return Color.FromArgb(alpha, iMin, iMax, iMid);

                case 3:

                    return Color.FromArgb(alpha, iMin, iMid, iMax);

                case 4:

                    return Color.FromArgb(alpha, iMid, iMin, iMax);

                case 5:

                    return Color.FromArgb(alpha, iMax, iMin, iMid);

                default:

                    return Color.FromArgb(alpha, iMax, iMid, iMin);
            }
        }
        #endregion Methods
    }
}

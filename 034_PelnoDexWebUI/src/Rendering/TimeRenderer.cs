/*
 * Renders times as hours and minutes, choosing the pattern by whether the value is a TimeSpan.
 */
using System;
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    public class TimeRenderer : TextRenderer
    {
        public TimeRenderer(string format = null)
        {
            this.Format = format != null ? format : string.Format("{0}", CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
        }

        public override string Renderize(object obj)
        {
            
            // For a TimeSpan, hh is the hours component, so 1 day 2:05 shows "02:05". Other values
            // use the 24-hour HH pattern, and null gives empty text.
            if (obj is TimeSpan)
            {
                return string.Format(CultureInfo.CurrentCulture, "{0:hh\\:mm}", obj);
            }

            return string.Format(CultureInfo.CurrentCulture, "{0:HH\\:mm}", obj);
        }
    }
}

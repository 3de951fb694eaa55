/*
 * Shows a TimeSpan as total hours, minutes and seconds, so the hours do not wrap at 24.
 */
using System.Globalization;

namespace PelnoDex.Web.UI.Rendering
{
    public class TimeTotalHoursRenderer : TextRenderer
    {
        public TimeTotalHoursRenderer(string format = null)
        {
            this.Format = format != null ? format : string.Format("{0}", CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
        }

        public override string Renderize(object obj)
        {
            // obj must be a TimeSpan. For 1 day 2:05:09, TotalHours is about 26.09, which is
            // truncated to 26, giving "26:05:09".
            System.TimeSpan horas = (System.TimeSpan)obj;
            return string.Format(CultureInfo.CurrentCulture, "{0:00}:{1:00}:{2:00}", (int)horas.TotalHours, horas.Minutes, horas.Seconds);
        }
    }
}

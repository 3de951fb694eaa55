/*
 * Image button variant that blocks the screen on client click and uses a mobile button CSS class.
 */
using PelnoDex.Web.UI.Entity.Utils;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public class PImageButtonMobile : PImageButton
    {
        public PImageButtonMobile()
        {
            this.Listeners.Click.Handler = ExtHelper.BlockScreen();
            this.Cls = "css-class-butom-mobile";
        }
    }
}

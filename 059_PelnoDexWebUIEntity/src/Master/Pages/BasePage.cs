/*
 * Defines a Page subclass whose only member is a constant naming the browser key event "keyup".
 */
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Enum;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.UI.Entity.Master.Pages
{
    public class BasePage : Page
    {
        public const string ENTER_TAB_KEY_EVENT_NAME = "keyup";
    }
}

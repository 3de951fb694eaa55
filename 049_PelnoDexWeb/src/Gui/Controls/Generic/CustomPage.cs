/*
 * Joins BasePage with ICustomPage and adds no members of its own.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.UI.Entity.Master.Pages;

namespace PelnoDex.Web.Gui.Controls.Generic
{
    public class CustomPage : BasePage, ICustomPage
    {

    }
}

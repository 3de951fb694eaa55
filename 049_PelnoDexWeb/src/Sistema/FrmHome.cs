/*
 * Home page whose load handler does nothing, leaving output to the page itself.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Sistema
{
    public class FrmHome : System.Web.UI.Page
    { 
        protected void Page_Load(object sender, EventArgs e)
        { 
        }  
    }
}

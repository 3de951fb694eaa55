/*
 * User control tagged with ICustomPage that counts in TimesLoaded how often its Load stage has
 * run, incrementing before the base handlers run.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Gui.Controls.Generic
{
    public class CustomUserControl : UserControl, ICustomPage
    {
        public int TimesLoaded = 0;

        protected override void OnLoad(EventArgs e)
        {
            TimesLoaded++;
            base.OnLoad(e);
        }
    }
}

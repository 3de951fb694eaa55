/*
 * Ext.Net radio button whose Text property reads and writes the box label, which the constructor
 * styles bold in a fixed dark color.
 */
using Ext.Net;
using System;
using System.Web.UI;


namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PRadioButton runat=\"server\" />")]
    public class PRadioButton : Radio
    {
        public String Text
        {
            get { return this.BoxLabel; }
            set { this.BoxLabel = value; }
        }
        public PRadioButton() : base()
        {
            this.BoxLabelStyle = "font-weight: bold; color: #262B40;";
        }
    }
}

/*
 * Label rendered as a fixed-height block. At PageLoadComplete it prefixes StyleSpec with a
 * 15-pixel height, hidden overflow and block display, then appends a text alignment.
 */
using Veltatec.Base.Enums;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PLabelBlock runat=\"server\" />")]
    public class PLabelBlock : Ext.Net.Label
    {
        private TextAlignment controlAlignment;

        public TextAlignment ControlAlignment
        {
            get
            {
                return this.controlAlignment;
            }
            set
            {
                this.controlAlignment = value;
            }
        }

        public PLabelBlock() : base()
        {
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        public void AddAtributos(string key, string atributo)
        {
            // The existing value is kept and the new one follows after a space with a trailing
            // semicolon. For example, 'a' plus 'b' gives 'a b;'.
            if (this.Attributes[key] != null)
                atributo = string.Format("{0} {1};", this.Attributes[key].ToString(), atributo);

            this.Attributes.Add(key, atributo);
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            // The fixed rules go first, so any style already in StyleSpec comes after them and
            // overrides them wherever it repeats a property.
            this.StyleSpec = "height: 15px; overflow: hidden; display: block; " + this.StyleSpec;
            if (controlAlignment.Equals(TextAlignment.Right))
            {
                this.StyleSpec += "text-align: right;";
            }
            else
            {
                this.StyleSpec += "text-align: left;";
            }
        }
    }
}

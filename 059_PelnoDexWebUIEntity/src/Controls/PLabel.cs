/*
 * Label that defaults to the form label CSS class, sets an inline text-align attribute whenever
 * ControlAlignment is assigned, and merges extra attribute values through AddAtributos.
 */
using Veltatec.Base.Enums;
using System;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [System.Web.UI.ToolboxData("<{0}:PLabel runat=\"server\" />")]
    public class PLabel : Ext.Net.Label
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
                // The alignment is applied at assignment time, and a later assignment replaces the
                // earlier style attribute value.
                AjustaAlignment();
            }
        }

        public bool IsFieldLabel { get; set; }

        public PLabel() : base()
        {
            this.Cls = "x-form-item-label";
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The top padding is added only on postbacks, and only for labels marked as field
            // labels.
            if (this.Page.IsPostBack)
            {
                if (this.IsFieldLabel)
                {
                    this.StyleSpec += "padding-top: 3px;";
                }
            }
        }

        private void AjustaAlignment()
        {
            // Any alignment other than Right, including the default, produces text-align:left.
            if (controlAlignment.Equals(TextAlignment.Right))
            {
                Attributes.Add("style", "text-align:right");
            }
            else
            {
                Attributes.Add("style", "text-align:left");
            }
        }

        public void AddAtributos(string key, string atributo)
        {
            if (this.Attributes[key] != null)
            {
                atributo = string.Format("{0} {1};", this.Attributes[key].ToString(), atributo);
            }
            this.Attributes.Add(key, atributo);
        }
    }
}

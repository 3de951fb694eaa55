/*
 * Builds a two-part label inside a CompositeField, with LeftLabel holding the caption and
 * RightLabel the value; most public properties simply forward to one of these two PLabel
 * instances. The constructor creates both labels. OnInit gives them IDs derived from this
 * control's ID, adds them to Items, and on the first request pushes the IsColor flags to the
 * client. OnLoad then picks CSS classes from TextAlignment. SetTextValue and
 * SetTextNumberParenthesesNumber update the value on the client by calling script functions with
 * JSON-serialized arguments.
 */
using Veltatec.Serialization.Serializers;
using Ext.Net;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PDynamicLabel runat=\"server\" />")]
    public class PDynamicLabel : CompositeField
    {
        private Alignment textAlignment;

        /// <summary>
        /// The width and height getters convert the label's Unit value to an integer, so a width of
        /// 120 reads back as 120.
        /// </summary>
        public override int LabelWidth
        {
            get { return Veltatec.Base.Utils.ConvertibleUtils.ToInteger(this.LeftLabel.Width.Value); }
            set { this.LeftLabel.Width = value; }

        }

        public bool IsColor { get; set; }

        public bool IsColorInverted { get; set; }

        public Alignment TextAlignment
        {
            get { return textAlignment; }
            set { textAlignment = value; }
        }

        public int TextWidth
        {
            get { return Veltatec.Base.Utils.ConvertibleUtils.ToInteger(this.RightLabel.Width.Value); }
            set { this.RightLabel.Width = value; }
        }

        public int LabelHeight
        {
            get { return Veltatec.Base.Utils.ConvertibleUtils.ToInteger(this.LeftLabel.Height.Value); }
            set { this.LeftLabel.Height = value; }
        }

        public int TextHeight
        {
            get { return Veltatec.Base.Utils.ConvertibleUtils.ToInteger(this.RightLabel.Height.Value); }
            set { this.RightLabel.Height = value; }
        }

        public int DynamicLabelHeight
        {
            // Write-only shortcut that gives both labels the same height.
            set
            {
                this.TextHeight = value;
                this.LabelHeight = value;
            }
        }

        public string Label
        {
            get { return this.LeftLabel.Text; }
            set { this.LeftLabel.Text = value; }
        }

        public string Text
        {
            get { return this.RightLabel.Text; }
            set { this.RightLabel.Text = value; }
        }

        public string LabelIconCls
        {
            get { return this.LeftLabel.IconCls; }
            set { this.LeftLabel.IconCls = value; }
        }

        public Icon LabelIcon
        {
            get { return this.LeftLabel.Icon; }
            set { this.LeftLabel.Icon = value; }
        }

        public string TextIconCls
        {
            get { return this.RightLabel.IconCls; }
            set { this.RightLabel.IconCls = value; }
        }

        public string LabelCls
        {
            get { return this.LeftLabel.Cls; }
            set { this.LeftLabel.Cls = value; }
        }

        public string TextCls
        {
            get { return this.RightLabel.Cls; }
            set { this.RightLabel.Cls = value; }
        }

        public string LabelHtml
        {
            get { return this.LeftLabel.Html; }
            set { this.LeftLabel.Html = value; }
        }

        public string TextHtml
        {
            get { return this.RightLabel.Html; }
            set { this.RightLabel.Html = value; }
        }

        public string LeftClickHandler
        {
            get { return this.LeftLabel.Listeners.AfterRender.Handler; }
            // Appends to the AfterRender script rather than replacing it, so each assignment adds
            // another set of click and hover bindings. The getter returns the whole accumulated
            // script, not the handler text that was assigned.
            set { this.LeftLabel.Listeners.AfterRender.Handler += GetAfterRenderScript(this.LeftLabel, value); }
        }

        public string RightClickHandler
        {
            get { return this.RightLabel.Listeners.AfterRender.Handler; }
            set { this.RightLabel.Listeners.AfterRender.Handler += GetAfterRenderScript(this.RightLabel, value); }
        }

        public string LabelStyleSpec
        {
            get { return this.LeftLabel.StyleSpec; }
            set { this.LeftLabel.StyleSpec = value; }
        }

        public string TextStyleSpec
        {
            get { return this.RightLabel.StyleSpec; }
            set { this.RightLabel.StyleSpec = value; }
        }

        public PLabel LeftLabel { get; set; }

        public PLabel RightLabel { get; set; }

        public void SetLabelValue(object value)
        {
            // The value must not be null, because ToString is called on it.
            this.Label = value.ToString();
        }

        public string GetLabelValue()
        {
            return this.Label;
        }

        public void SetTextValue(object value)
        {
            // Sets the server-side Text and also calls the client function setTextCss with the raw
            // value serialized as JSON. The script is guarded so it does nothing when the right
            // label's element is not on the page.
            this.Text = value.ToString();
            JsonSerializer serializer = new JsonSerializer();
            ControlUtils.Call(" if (document.getElementById('" + this.RightLabel.ClientID + "') != undefined) { setTextCss(" + this.RightLabel.ClientID + ", " + serializer.Serialize(value) + "); }");
        }

        public void SetTextNumberParenthesesNumber(object valueOut, object valueIn)
        {
            JsonSerializer serializer = new JsonSerializer();
            // Sends both values JSON-serialized to the client function. The server-side Text is
            // not updated, so GetTextValue does not reflect this call.
            ControlUtils.Call(" if (document.getElementById('" + this.RightLabel.ClientID + "') != undefined) { setTextNumberParenthesesNumber(" + this.RightLabel.ClientID + ", " + serializer.Serialize(valueOut) + ", " + serializer.Serialize(valueIn) + "); }");
        }

        public string GetTextValue()
        {
            return this.RightLabel.Text;
        }

        public PDynamicLabel()
        {
            // The labels are created here, before markup properties are applied, so forwarding
            // properties such as Label or TextWidth can be set from markup without null checks.
            LeftLabel = new PLabel();
            RightLabel = new PLabel();
            textAlignment = Alignment.Left;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // IDs derive from this control's ID; for example, ID 'total' gives 'total_leftLabel'
            // and 'total_rightLabel'. Adding left before right fixes the order in which they
            // display.
            LeftLabel.ID = this.ID + "_leftLabel";
            LeftLabel.Text = Label;
            Items.Add(LeftLabel);

            RightLabel.ID = this.ID + "_rightLabel";
            RightLabel.Text = Text;
            Items.Add(RightLabel);

            // The client flags are sent on the first request only, and the script checks that the
            // right label's element exists before setting isColor and isColorInverted on it.
            if (!Page.IsPostBack)
            {
                ControlUtils.Call(@"
                    if (document.getElementById('" + this.RightLabel.ClientID + @"') != undefined) {
                        " + RightLabel.ClientID + @".isColor = " + new JsonSerializer().Serialize(IsColor) + @";
                        " + RightLabel.ClientID + @".isColorInverted = " + new JsonSerializer().Serialize(IsColorInverted) + @";
                    }
                ");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (!Page.IsPostBack)
            {
                LeftLabel.AddClass("css-dynamic-label");
                LeftLabel.AddClass("css-dynamic-label-left");

                // Center alignment gives the value label the same left-side classes as the
                // caption. Any other alignment, including the default Left, uses the right-side
                // class. The opposite class is removed first so the two are never both applied.
                if (textAlignment == Alignment.Center)
                {
                    RightLabel.RemoveClass("css-dynamic-label-right");
                    RightLabel.AddClass("css-dynamic-label");
                    RightLabel.AddClass("css-dynamic-label-left");
                }
                else
                {
                    RightLabel.RemoveClass("css-dynamic-label-left");
                    RightLabel.AddClass("css-dynamic-label");
                    RightLabel.AddClass("css-dynamic-label-right");
                }
            }
        }

        private string GetAfterRenderScript(PLabel label, string clickHandler)
        {
            // An empty handler produces an empty string, so assigning an empty value to
            // LeftClickHandler or RightClickHandler appends nothing.
            if (!Veltatec.Base.Utils.StringUtils.IsEmpty(clickHandler))
            {
                string script = @" 
                {0}.getEl().on('click', function () {{
                    {1}
                }})

                {0}.getEl().on('mouseover', function () {{
                    document.getElementById('{0}').classList.add('css-dynamic-label-link'); 
                }})

                {0}.getEl().on('mouseleave', function () {{
                    document.getElementById('{0}').classList.remove('css-dynamic-label-link'); 
                }})
            ";

                // Doubled braces survive String.Format. {0} becomes the label's client ID and {1}
                // the handler body run on click, while hovering toggles css-dynamic-label-link on
                // the DOM element with that ID.
                return String.Format(script, label.ClientID, clickHandler);
            }
            return "";
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {            
            base.PageLoadComplete(sender, e);            
        }
    }
}

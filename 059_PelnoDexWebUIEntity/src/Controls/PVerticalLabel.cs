/*
 * Panel that stacks two PLabel children in a vertical box layout: a caption on top and a value
 * below. The wrapper properties pass values, heights, icons, classes and styles on to one child or
 * the other, and Width applies to the panel and both children. OnInit names the children after the
 * panel ID, adds them as items, swaps their label CSS classes for its own, and on the first
 * request sends IsColor to the client. Click handlers are turned into after-render scripts that
 * bind click and hover behaviour to the child's element.
 */
#region

using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Serialization.Serializers;
using Ext.Net;
using Panel = Ext.Net.Panel;
using PelnoDex.Web.UI.Entity.Controls.Utils;

#endregion

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PVerticalLabel runat=\"server\" />")]
    public class PVerticalLabel : Panel
    {
        public PLabel Label { get; set; }
        public PLabel Text { get; set; }

        #region Seters and Getters (Values)
        /// <summary>
        /// These read the children directly, so Label and Text must not be null when they are used.
        /// </summary>
        public string LabelValue { get { return Label.Text; } set { Label.Text = value; } }
        public string TextValue { get { return Text.Text; } set { Text.Text = value; } }
        #endregion

        #region Seters and Getters (Styles)
        public new Unit Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                // Hides the base Width so the same size also reaches both labels; a child that is
                // null is skipped.
                base.Width = value;

                if (Label != null)
                    Label.Width = value;

                if (Text != null)
                    Text.Width = value;
            }
        }

        public int LabelHeight { get { return Label.Height.ToInteger(); } set { Label.Height = value; } }
        public int TextHeight { get { return Text.Height.ToInteger(); } set { Text.Height = value; } }

        public string LabelIconCls { get { return Label.IconCls; } set { Label.IconCls = value; } }
        public string TextIconCls { get { return Text.IconCls; } set { Text.IconCls = value; } }

        public string LabelCls { get { return Label.Cls; } set { Label.Cls = value; } }
        public string TextCls { get { return Text.Cls; } set { Text.Cls = value; } }

        /// <summary>
        /// The setter appends instead of replacing, so each non-empty value adds another set of
        /// bindings; the getter returns the whole after-render script, not just the click code.
        /// </summary>
        public string LabelClickHandler { get { return Label.Listeners.AfterRender.Handler; } set { Label.Listeners.AfterRender.Handler += GetAfterRenderScript(Label, value); } }
        public string TextClickHandler { get { return Text.Listeners.AfterRender.Handler; } set { Text.Listeners.AfterRender.Handler += GetAfterRenderScript(Text, value); } }

        public string LabelStyleSpec { get { return Label.StyleSpec; } set { Label.StyleSpec = value; } }
        public string TextStyleSpec { get { return Text.StyleSpec; } set { Text.StyleSpec = value; } }
        #endregion

        #region Set Values
        public void SetLabelValue(object value)
        {
            // value must not be null, since ToString is called on it.
            LabelValue = value.ToString();
        }

        public string GetLabelValue()
        {
            return LabelValue;
        }

        public void SetTextValue(object value)
        {
            TextValue = value.ToString();

            // The value is JSON-serialized and passed as setTextCss's second argument, so a string
            // arrives quoted and a number as it is.
            var isColor = JSON.Serialize(value);

            ControlUtils.Call(string.Format("setTextCss({0}, {1});", Text.ClientID, isColor));
        }
        #endregion

        #region Init
        public PVerticalLabel()
        {
            Layout = "VBoxLayout";
            Border = false;
            Label = new PLabel();
            Text = new PLabel();

            // The children exist before this line, so the hiding Width setter gives both labels a
            // width of 80 too; Height goes to the panel only.
            Width = 80;
            Height = 30;
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            // Child IDs come from the panel ID, so they become ID_Label and ID_Text; this needs
            // the panel's ID to be set before OnInit.
            Label.ID = ID + "_Label";
            Text.ID = ID + "_Text";

            Items.Add(Label);
            Items.Add(Text);

            Label.AddClass("css-dynamic-label");
            Text.AddClass("css-dynamic-label");

            Label.RemoveClass("x-label");
            Label.RemoveClass("x-form-item-label");

            Text.RemoveClass("x-label");
            Text.RemoveClass("x-form-item-label");

            if (!Page.IsPostBack)
            {
                // The element check makes the script do nothing when the value label is not on the
                // page; IsColor is serialized as true or false.
                ControlUtils.Call("if (document.getElementById('" + Text.ClientID + "') != undefined) { " + Text.ClientID + ".isColor = " + new JsonSerializer().Serialize(IsColor) + "; }");
            }
        }
        #endregion

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
        }

        #region GetAfterRenderScript
        private string GetAfterRenderScript(PLabel label, string clickHandler)
        {
            // An empty handler returns an empty string, so nothing is appended. The label's
            // ClientID is read when this runs, and the mouseover and mouseleave pair toggles
            // css-dynamic-label-link on the element.
            if (!StringUtils.IsEmpty(clickHandler))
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

                return string.Format(script, label.ClientID, clickHandler);
            }
            return "";
        }
        #endregion

        /// <summary>
        /// Defaults to true and is read in OnInit, so it must be set before then to reach the
        /// client.
        /// </summary>
        public bool IsColor { get; set; } = true;
    }
}

/*
 * Builds a color field from a text box and a button inside one composite field. On the first
 * request it registers client script that attaches a picker to the button. When picking is done,
 * the script writes the hex value into the text box, paints the button with that color, and then
 * runs any extra script the page supplied.
 */
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Gui.Controls
{
    [ToolboxData("<{0}:UcColorPicker runat=\"server\" />")]
    public class UcColorPicker : Generic.CustomUserControl
    {
        /// <summary>
        /// This is a string.Format template, so doubled braces become literal JavaScript braces.
        /// {2} is this control's ClientID, which keeps variable names distinct when several pickers
        /// share a page. {1} is inserted unquoted, so it is read as a client-side variable rather
        /// than as a string.
        /// </summary>
        private string javascript = @"
            var parent_{2} = document.getElementById('{0}');            
            var picker_{2} = new Picker(parent_{2});

            picker_{2}.onDone = function (color) {{
                var txtCorHex_{2} = {1};
                txtCorHex_{2}.setValue(color.hex);
                document.getElementById('{0}').style.backgroundColor = color.hex;
                {3}
            }};
        ";

        public PTextBox TxtHexColor { get; set; }
        public PSmallButton BtnHexPicker { get; set; }
        public string scriptAfterDone { get; set; }
        public string FieldLabel { get; set; }
        public int LabelWidth { get; set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            this.SetLayoutControls();
            
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!IsPostBack)
            {
                // A null scriptAfterDone becomes an empty string, so {3} adds nothing to the
                // callback.
                ControlUtils.Call(string.Format(javascript, this.BtnHexPicker.ClientID, this.TxtHexColor.ClientID, this.ClientID, scriptAfterDone ?? ""));
            }
        }


        private void SetLayoutControls()
        {
            Ext.Net.CompositeField compositeField = new Ext.Net.CompositeField()
            {
                ID = "CompositeFieldPessoa",
                LabelSeparator = ":",
                FieldLabel = FieldLabel,
                LabelWidth = 150,
            };

            
            this.TxtHexColor = new PTextBox() { ID = "TxtHexColor", Width = 100 };
            this.BtnHexPicker = new PSmallButton() { ID = "BtnHexPicker", Text = "", IconCls = "css-class-icon-Empty"};

            compositeField.Items.Add(this.TxtHexColor);
            compositeField.Items.Add(this.BtnHexPicker);

            this.Controls.Add(compositeField);
        }
    }
}

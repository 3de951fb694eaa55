/*
 * Extends the Ext.Net date field into an entity-bound date input with a ten-character text mask,
 * mandatory-or-optional validation driven by ControleDeDado, and a label, tooltip and length taken
 * from a ColumnAttribute when one is bound. SetDataColumn stores the expression and resolves its
 * column, after which MaxLength, FieldLabel and ToolTipText fall back to that column when no
 * explicit value is set. OnInit can wire a blur DirectEvent that copies the client value back into
 * Text. On the first request, PageLoadComplete attaches client blur and Enter-key handlers that
 * call analizaData.
 */
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using Ext.Net.UX;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Linq.Expressions;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [MetaAttribute]
    [ToolboxData("<{0}:PDateBox runat=\"server\" />")]
    public class PDateBox : DateField, IEntityTextControl
    {
        public bool AllowsBlankDate { get; set; }

        /// <summary>
        /// Assigning this field directly skips SetControleDeDado; only the ControleDeDado setter
        /// updates AllowBlank and BlankText.
        /// </summary>
        private DataControl controleDeDado = DataControl.Input;

        /// <summary>
        /// Fixed at Date; assignments are discarded.
        /// </summary>
        public DataType TipoDeDado { get { return DataType.Date; } set { } }

        public override int MaxLength
        {
            get
            {
                // Length wins when it is non-zero, then Precision when it is non-zero, else the
                // base value, which is 10 from the constructor. For example, Length 0 and
                // Precision 8 gives 8, and Length 0 with Precision 0 gives base.MaxLength.
                if (DataColumn != null)
                    return DataColumn.Length == 0 ? (DataColumn.Precision == 0 ? base.MaxLength : DataColumn.Precision) : DataColumn.Length;
                else
                    return base.MaxLength;
            }
            set
            {
                base.MaxLength = value;
            }
        }

        public string UnmaskedText
        {
            // Keeps only letters and digits, so a full ten-character masked value with two slashes
            // yields eight characters.
            get { return StringUtils.OnlyAlphaNumericChars(Text); }
        }

        /// <summary>
        /// Dates carry no decimals, so the getter is fixed at 0 and the setter ignores its input.
        /// </summary>
        public int CasasDecimais { get { return 0; } set { } }

        public override string FieldLabel
        {
            get
            {
                // An explicitly set label wins; only a null or empty one falls back to the bound
                // column's Header.
                if (!string.IsNullOrEmpty(base.FieldLabel))
                    return base.FieldLabel;
                else
                    return DataColumn != null ? DataColumn.Header : base.FieldLabel;
            }
            set { base.FieldLabel = value; }
        }

        public Expression<Func<object>> DataExpression { get; set; }

        public ColumnAttribute DataColumn { get; set; }

        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            DataExpression = expression;
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        private string _toolTipText;
        public string ToolTipText
        {
            get
            {
                // An explicit tooltip wins, then the bound column's Description, else the stored
                // null or empty value is returned.
                if (!string.IsNullOrEmpty(_toolTipText))
                    return _toolTipText;
                else
                    return DataColumn != null ? DataColumn.Description : _toolTipText;
            }
            set { _toolTipText = value; }
        }

        public bool IgnoreBlurInitValue { get; set; }

        public InputTextMask Mascara { get; set; }

        public PDateBox()
        {
            EnableKeyEvents = true;
            // Automatic validation on blur and on other events is turned off.
            ValidateOnBlur = false;
            ValidateOnEvent = false;
            // The value 10 matches the ten characters of the mask set below.
            base.MaxLength = 10;
            Mascara = new InputTextMask();
            Mascara.Mask = "99/99/9999";
            // Partially typed text is left in place rather than cleared when it does not complete
            // the mask.
            Mascara.ClearWhenInvalid = false;
            this.Plugins.Add(Mascara);
            CustomConfig.Add(new ConfigItem("menu", "dateMenu"));            

            // Because this defaults to true, OnInit skips the blur DirectEvent; it must be set to
            // false before OnInit runs for InitValue to be wired.
            IgnoreBlurInitValue = true;
        }

        public DataControl ControleDeDado
        {
            get
            {
                return controleDeDado;
            }
            set
            {
                this.SetControleDeDado(value);
            }
        }

        /// <summary>
        /// Input and Required make the field mandatory; any other mode allows blank
        /// and clears the message.
        /// </summary>
        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;
            if (controleDeDado.Equals(DataControl.Input) ||
                controleDeDado.Equals(DataControl.Required))
            {
                this.AllowBlank = false;
                this.BlankText = "Este campo é requerido";
            }
            else
            {
                this.AllowBlank = true;
                this.BlankText = "";
            }
        }

        public Component NextComponentFocus
        {
            set
            {
                this.SetNextFocusComponent(value);
            }
        }

        public void SetNextFocusComponent(Component component)
        {
            // Stores the target's client ID on this input's DOM element as nextFocusComponent
            // through a script passed to ControlUtils.Call. The component must not be null, since
            // its ClientID is read.
            ControlUtils.Call(string.Format("{0}.el.dom.nextFocusComponent = {1};", this.ClientID, component.ClientID));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!IgnoreBlurInitValue)
            {
                // The blur DirectEvent sends the client-side getValue() result as the Value extra
                // parameter, and InitValue copies it into Text on the server.
                DirectEvents.Blur.Event += InitValue;
                // ParameterMode.Raw makes the string run as script on the client instead of being
                // sent as literal text.
                DirectEvents.Blur.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }

            // Only a Required field takes initial focus, and only on the first request; Input is
            // also mandatory but does not take focus.
            if (!Page.IsPostBack)
            {
                if (this.ControleDeDado.Equals(DataControl.Required))
                {
                    this.Focus();
                }
            }

        }

        private void InitValue(object sender, DirectEventArgs e)
        {
            // Text is overwritten only when a Value parameter is present; otherwise it is left
            // unchanged.
            if (e != null)
                if (e.ExtraParams["Value"] != null)
                    this.Text = e.ExtraParams["Value"];
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            // The client listeners and the CSS class are added on the first request only.
            if (!Page.IsPostBack)
            {
                this.On("blur", new JFunction("analizaData(this.el.dom);").ToScript());
                // The handler reacts only to key code 13 (Enter) and passes AllowsBlankDate to
                // analizaData as a formatted boolean second argument. The blur handler above calls
                // analizaData without that argument.
                this.On("specialKey", string.Format("function (item, e) {{ if(e.keyCode == 13) {{ analizaData(item.el.dom, {0}); }} }}", Veltatec.Base.Utils.FormaterUtils.FormatBoolean(this.AllowsBlankDate)));
                this.AddClass("x-form-date-box");
            }
        }

        public void AddAtributos(string key, string atributo)
        {
            // Appends to an existing value instead of replacing it. For example, an existing 'a'
            // plus 'b' becomes 'a b;'.
            if (this.Attributes[key] != null)
                atributo = string.Format("{0} {1};", this.Attributes[key], atributo);

            this.Attributes.Add(key, atributo);
        }
    }
}

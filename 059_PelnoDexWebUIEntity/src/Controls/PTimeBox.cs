/*
 * An Ext.Net time field bound to an entity column that reports a fixed TIME data type and zero
 * decimal places, matching the members of the entity text controls. The constructor sets an HH:mm
 * format with midnight selected and stops validation from firing on blur or on events. A bound
 * column attribute decides MaxLength and fills FieldLabel and ToolTipText when they are unset.
 * Every page load completion attaches a blur script calling analizaHora, and on the first load a
 * Required field takes focus.
 */
using System;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using Ext.Net.UX;
using PelnoDex.Web.UI.Entity.Controls.Utils;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [MetaAttribute]
    [ToolboxData("<{0}:PTimeBox runat=\"server\" />")]
    public class PTimeBox : TimeField, IEntityTextControl, IEntityControl
    {

        public DataType TipoDeDado
        {
            // Fixed at TIME; assignments are ignored.
            get { return DataType.TIME; }
            set
            {
                return;
            }
        }

        public override int MaxLength
        {
            get
            {
                // When a column is bound, it always decides, taking its Length, else its
                // Precision, else the stored value. Example: Length 0 and Precision 5 give 5.
                // Without a column, the constructor's 8 applies.
                return this.DataColumn != null ? this.DataColumn.Length == 0 ? this.DataColumn.Precision == 0 ? base.MaxLength : this.DataColumn.Precision : this.DataColumn.Length : base.MaxLength;
            }
            set { base.MaxLength = value; }
        }

        public String UnmaskedText
        {
            get { return StringUtils.OnlyAlphaNumericChars(this.Text); }
        }

        public int CasasDecimais
        {
            // Always 0; assignments are ignored.
            get { return 0; }
            set
            {
                return;
            }
        }

        public override string FieldLabel
        {
            get
            {
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel : this.DataColumn != null ? this.DataColumn.Header : base.FieldLabel;
            }
            set { base.FieldLabel = value; }
        }

        public System.Linq.Expressions.Expression<System.Func<object>> DataExpression { get; set; }

        public ColumnAttribute DataColumn { get; set; }

        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            DataExpression = expression;
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        private string _toolTipText { get; set; }

        public string ToolTipText
        {
            get
            {
                // Explicit text wins, then the column's Description. Without a column, the empty
                // or null stored text is returned, not the field's Text.
                return !string.IsNullOrEmpty(_toolTipText) ? _toolTipText : this.DataColumn != null ? this.DataColumn.Description : _toolTipText;
            }
            set
            {
                _toolTipText = value;
            }
        }

        public bool IgnoreBlurInitValue { get; set; }

        public InputTextMask Mascara { get; set; }

        private DataControl controleDeDado = default(DataControl);

        public DataControl ControleDeDado
        {
            get { return this.controleDeDado; }
            set { SetControleDeDado(value); }
        }

        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;

            // Only Required affects blank handling here, and no value disables the field.
            if (controleDeDado.Equals(DataControl.Required))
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

        public PTimeBox()
        {
            this.EnableKeyEvents = true;
            this.ValidateOnBlur = false;
            this.ValidateOnEvent = false;
            // A bound column's attribute overrides this 8 through the MaxLength getter.
            this.MaxLength = 8;
            this.Format = "HH:mm";
            this.Increment = 1;
            base.SelectedTime = ConvertibleUtils.ToTime("00:00", "HH:mm");
            this.IgnoreBlurInitValue = true;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // With IgnoreBlurInitValue false, the blur request carries getValue() as Value and
            // InitValue copies it into Text.
            if (!this.IgnoreBlurInitValue)
            {
                this.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(InitValue);
                this.DirectEvents.Blur.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }

            if (!this.Page.IsPostBack)
            {

                if (this.ControleDeDado.Equals(DataControl.Required))
                {
                    this.Focus();
                }
            }
        }

        private void InitValue(object sender, DirectEventArgs e)
        {
            if (e != null)
            {
                if (e.ExtraParams["Value"] != null)
                {
                    this.Text = e.ExtraParams["Value"];
                }
            }
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            // Registered on every request, postbacks included, and each registration calls
            // analizaHora with the DOM element.
            this.On("blur", new JFunction("analizaHora(this.el.dom);").ToScript());
        }

        public new Component NextComponentFocus
        {
            set { this.SetNextFocusComponent(value); }
        }

        public void SetNextFocusComponent(Component component)
        {
            // The ClientID is inserted unquoted, so the browser evaluates it as an identifier. A
            // null component throws.
            ControlUtils.Call(string.Format("{0}.el.dom.nextFocusComponent = {1};", this.ClientID, component.ClientID));
        }

        public void AddAtributos(string key, string atributo)
        {
            if (this.Attributes[key] != null)
            {
                // An existing value gets the new one appended after a space with a trailing
                // semicolon.
                atributo = string.Format("{0} {1};", this.Attributes[key], atributo);
            }

            this.Attributes.Add(key, atributo);
        }
    }
}

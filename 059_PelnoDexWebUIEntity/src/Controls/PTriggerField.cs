/*
 * Trigger field whose input rules follow a chosen data type. Setting TipoDeDado or CasasDecimais
 * reruns AjustaAtributos, which resets the max length, key filter and regex and, for masked types,
 * adds an input mask plugin. The same type drives the client scripts: PageLoadComplete attaches
 * blur, keypress and keyup handlers built by the formataCampo methods on every request, and
 * applies the money mask only on the first request. Once a column is bound through SetDataColumn,
 * its attribute supplies the max length, label and tooltip wherever those were not set directly.
 * ControleDeDado decides whether a blank value is allowed, and blur and trigger-click direct
 * events can be wrapped in screen-blocking scripts while the server call runs.
 */
#region

using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Base.Enums;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using Ext.Net;
using Ext.Net.UX;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Component = Ext.Net.Component;
using Parameter = Ext.Net.Parameter;

#endregion

namespace PelnoDex.Web.UI.Entity.Controls
{
    [MetaAttribute]
    [ToolboxData("<{0}:PTriggerField runat=\"server\" />")]
    public class PTriggerField : TriggerField, IEntityControl
    {

        /// <summary>
        /// When true, which the constructor makes the default, PageLoadComplete wraps trigger
        /// clicks and special keys in scripts that block and unblock the screen.
        /// </summary>
        public  bool IsBlockScreen { get; set; }

        #region Attributes

        /// <summary>
        /// Decimal places used by the money mask, the MONEY, DOUBLE and DECIMAL client scripts and
        /// MONEY text formatting; 2 unless set.
        /// </summary>
        private int casasDecimais = 2;
        /// <summary>
        /// Passed to the CPFCNPJ blur script as a JavaScript boolean literal.
        /// </summary>
        private bool ignoreBlurEvent = false;
        private DataType tipoDeDado = default(DataType);
        /// <summary>
        /// Written only through SetControleDeDado, so AllowBlank and BlankText always change
        /// together with it.
        /// </summary>
        private DataControl controleDeDado = DataControl.None;
        /// <summary>
        /// Default is the only value that AjustaAlignment turns into right alignment for the
        /// numeric types.
        /// </summary>
        private TextAlignment controlAlignment = TextAlignment.Default;
        private string _toolTipText = null;

        #endregion
      
        public override int MaxLength
        {
            get
            {
                // A positive explicit length wins; otherwise the bound column's Size is used when
                // positive, else the base value. Example: AjustaAtributos sets -1 for TEXT, so a
                // column of Size 50 makes this return 50, while for CPF the 14 set there wins.
                return base.MaxLength > 0 ? base.MaxLength :
                    DataColumn != null ? DataColumn.Size <= 0 ? base.MaxLength : DataColumn.Size :
                    base.MaxLength;
            }
            set
            {
                base.MaxLength = value;
            }
        }

        public override String FieldLabel
        {
            get
            {
                // Falls back to the bound column's Header only when no label was set directly and
                // a column is bound.
                return !String.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel :
                        DataColumn != null ? DataColumn.Header : base.FieldLabel;
            }

            set
            {
                base.FieldLabel = value;
            }
        }

        public Expression<Func<object>> DataExpression { get; set; }
        
        public ColumnAttribute DataColumn { get; set; }

        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            DataExpression = expression;
            // Binding a column makes MaxLength, FieldLabel and ToolTipText fall back to its Size,
            // Header and Description.
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        public string ToolTipText
        {
            get
            {
                // A tooltip set directly wins; a null or empty one falls back to the column's
                // Description when a column is bound.
                return !String.IsNullOrEmpty(_toolTipText) ? _toolTipText :
                        DataColumn != null ? DataColumn.Description : _toolTipText;
            }

            set
            {
                _toolTipText = value;
            }   
        }

        /// <summary>
        /// The constructor sets this to true; when false, OnInit registers a blur direct event that
        /// sends the browser value back into Text.
        /// </summary>
        public bool IgnoreBlurInitValue { get; set; }

        public string UnmaskedText
        {
            get
            {
                return StringUtils.OnlyAlphaNumericChars(Text);
            }
        }

        #region Properties
        public string Format { get; set; }
        public InputTextMask Mascara { get; set; }
        public PropertyInfo ClassField { get; set; }

        /// <summary>
        /// Setting the decimals reruns AjustaAtributos, so MONEY text is reformatted with the new
        /// number of places.
        /// </summary>
        public int CasasDecimais { get { return casasDecimais; } set { casasDecimais = value; AjustaAtributos(); } }
        public bool IgnoreBlurEvent { get { return ignoreBlurEvent; } set { ignoreBlurEvent = value; } }
        /// <summary>
        /// Setting the type rewrites max length, key filter, regex, mask and numeric text through
        /// AjustaAtributos; alignment is applied later, in OnInit.
        /// </summary>
        public DataType TipoDeDado { get { return tipoDeDado; } set { tipoDeDado = value; AjustaAtributos(); } }
        public DataControl ControleDeDado { get { return controleDeDado; } set { SetControleDeDado(value); } }
        public TextAlignment ControlAlignment { get { return controlAlignment; } set { controlAlignment = value; AjustaAlignment(); } }
        #endregion

        #region SetControleDeDado
        /// <summary>
        /// Required and Reference make the field required; any other value clears the
        /// requirement, and Disabled also disables the field.
        /// </summary>
        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;

            if (controleDeDado.Equals(DataControl.Required) || controleDeDado.Equals(DataControl.Reference))
            {
                AllowBlank = false;
                BlankText = "Este campo é requerido";

            }
            else
            {
                // Disabled is only ever set to true here; choosing another value later does not
                // enable the field again.
                if (controleDeDado.Equals(DataControl.Disabled))
                    Disabled = true;

                AllowBlank = true;
                BlankText = "";
            }
        }

        #endregion

        public PTriggerField()
        {

            EnableKeyEvents = true;
            SelectOnFocus = true;
            IgnoreBlurInitValue = true;
            Format = "";
            IsBlockScreen = true;
            // Applies the rules of the default type at once, so a field whose type is never set
            // still gets the general character filter and a reset max length.
            AjustaAtributos();
        }

        #region OnInit
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Focus and alignment are applied only on the first request, not on postbacks.
            if (!Page.IsPostBack)
            {
                if (ControleDeDado.Equals(DataControl.Writable))
                    Focus();

                AjustaAlignment();
            }


            // The Value parameter is sent raw, so the client evaluates getValue() and InitValue
            // receives the text typed in the browser.
            if (!IgnoreBlurInitValue)
            {
                DirectEvents.Blur.Event += InitValue;
                DirectEvents.Blur.ExtraParams.Add(new Parameter("Value", String.Format("{0}.getValue()", ClientID), ParameterMode.Raw));
            }
        }
        #endregion

        public Component NextComponentFocus
        {
            set
            {
                SetNextFocusComponent(value);
            }
        }

        public void SetNextFocusComponent(Component component)
        {
            // Stores the other component's client object on this field's DOM element; component
            // must not be null, since its ClientID is read.
            ControlUtils.Call(String.Format("{0}.el.dom.nextFocusComponent = {1};", ClientID, component.ClientID));
        }


        private void InitValue(object sender, DirectEventArgs e)
        {
            if (e != null)
            {
                // Copies the value sent by the blur event into Text; a missing Value parameter
                // leaves Text unchanged.
                if (e.ExtraParams["Value"] != null)
                    Text = e.ExtraParams["Value"];
            }
        }

        private void SetMascara(string mascara)
        {
            // The mask keeps invalid input instead of clearing it, and each call adds a new plugin
            // to Plugins.
            Mascara = new InputTextMask();
            Mascara.ClearWhenInvalid = false;
            Mascara.Mask = mascara;
            this.Plugins.Add(Mascara);
        }

        public void RegisterPreLoadScript()
        {
            // Each script comes from the current TipoDeDado; a type with no case gives an empty
            // function body.
            On("blur", new JFunction(formataCampoOnBlur()).ToScript());
            On("keypress", new JFunction(formataCampoOnKeyPress()).ToScript());
            On("keyup", new JFunction(formataCampoOnKeyUp()).ToScript());
        }

        public void AddBlur(ComponentDirectEvent.DirectEventHandler blurDelegate, string beforeFunction = "")
        {
            DirectEvents.Blur.Event += blurDelegate;

            // Before scripts run in the order appended: the caller's beforeFunction first, then
            // the running flag, the screen block and disabling this field; Complete undoes all
            // three once the server answers.
            DirectEvents.Blur.Before += beforeFunction + "";
            DirectEvents.Blur.Before += " window.isBlurRunning = true; blockScreen(true); this.disable();";
            DirectEvents.Blur.Complete += "window.isBlurRunning = false; this.enable(); unblockScreen(true);";
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            // Runs on every request, postbacks included, so the client handlers always follow the
            // type set at that moment.
            RegisterPreLoadScript();

            if (!Page.IsPostBack)
            {
                FormataCampoOnLoad();
            }

            if (IsBlockScreen)
            {
                // The block call is put in front of the client click handler and the unblock call
                // in front of the direct event's Complete, so the screen stays blocked from the
                // click until the server responds.
                Listeners.TriggerClick.Handler = ExtHelper.BlockScreen() + Listeners.TriggerClick.Handler;
                DirectEvents.TriggerClick.Complete = ExtHelper.UnblockScreen() + DirectEvents.TriggerClick.Complete;

                DirectEvents.SpecialKey.Before += "blockScreen(); this.disable();";
                DirectEvents.SpecialKey.Complete += "this.enable(); unblockScreen();";
            }
        }

        public void FormataCampoOnLoad()
        {
            switch (tipoDeDado)
            {
                case DataType.MONEY:
                    // Example: with CasasDecimais 2 the mask groups thousands with '.' and uses
                    // ',' for decimals, as in 1.234,56.
                    ControlUtils.Call(string.Format("$('#{0}').maskMoney({{ thousands: '.', decimal: ',', allowZero: true, precision: {1} }});", ClientID, CasasDecimais));
                    break;
                case DataType.DOUBLE:
                    ControlUtils.Call(string.Format("$('#{0}').maskMoney({{ thousands: '.', decimal: ',', allowZero: true, precision: {1} }});", ClientID, CasasDecimais));
                    break;
            }
        }

        #region Formata Campo
        public string formataCampoOnBlur()
        {
            string escript = "";

            switch (tipoDeDado)
            {
                case DataType.CPF:
                    escript = "analizaCpf(this);";
                    break;
                case DataType.CNPJ:
                    escript = "analizaCnpj(this);";
                    break;
                case DataType.DATE:
                    escript = "analizaData(this.el.dom);";
                    break;
                case DataType.TIME:
                    escript = "analizaHora(this.el.dom);";
                    break;
                case DataType.MONEY:
                    // With CasasDecimais 2 this builds analizaNumerico(this.el.dom, 2).
                    escript = "analizaNumerico(this.el.dom, " + CasasDecimais.ToString() + ")";
                    break;
                case DataType.DOUBLE:
                    escript = "analizaDouble(this.el.dom, " + CasasDecimais.ToString() + ")";
                    break;
                case DataType.INTEGER:
                    escript = "analizaInteiro(this.el.dom);";
                    break;
                case DataType.CPFCNPJ:
                    // bool.ToString gives True or False, so ToLower turns it into the JavaScript
                    // literal true or false.
                    escript = "checaCpfCnpj(this, " + ignoreBlurEvent.ToString().ToLower() + ");";
                    break;
                case DataType.NUMBER:
                    escript = "analizaInteiro(this.el.dom);";
                    break;
                case DataType.DECIMAL:
                    escript = "analizaDecimalFlex(this);";
                    break;
            }

            return escript;
        }

        public string formataCampoOnKeyPress()
        {
            string escript = "";

            // Only DECIMAL filters keystrokes; every other type returns an empty script.
            switch (tipoDeDado)
            {
                case DataType.DECIMAL:
                    escript = "analizaOnKeyPressDecimalFlex(event, this.el.dom, " + CasasDecimais.ToString() + ")";
                    break;
            }

            return escript;
        }

        public string formataCampoOnKeyUp()
        {
            string escript = "";

            // Only DECIMAL reacts to key release; other types return an empty script.
            switch (tipoDeDado)
            {
                case DataType.DECIMAL:
                    escript = "analizaOnKeyUpDecimalFlex(event, this.el.dom);";
                    break;
            }

            return escript;
        }
        #endregion

        private void AjustaAlignment()
        {
            // CPF, CNPJ, CPFCNPJ, CEP, DATE, TIME, NUMBER, ALPHANUMERIC and any type without a
            // case are forced left. MONEY, DOUBLE, INTEGER and DECIMAL turn right only while the
            // alignment is still Default, and any other value gives left. Example: a MONEY field
            // left at Default ends with text-align:right.
            switch (tipoDeDado)
            {
                case DataType.CPF:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CNPJ:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CPFCNPJ:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CEP:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.DATE:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.TIME:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.MONEY:
                    controlAlignment = controlAlignment == TextAlignment.Default ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.DOUBLE:
                    controlAlignment = controlAlignment == TextAlignment.Default ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.INTEGER:
                    controlAlignment = controlAlignment == TextAlignment.Default ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.NUMBER:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.ALPHANUMERIC:
                    controlAlignment = TextAlignment.Left;
                    break;
                case DataType.DECIMAL:
                    controlAlignment = controlAlignment == TextAlignment.Default ? TextAlignment.Right : TextAlignment.Left;
                    break;
                default:
                    controlAlignment = TextAlignment.Left;
                    break;
            }


            // The chosen alignment is written to the field as an inline style attribute.
            if (controlAlignment.Equals(TextAlignment.Right))
                Attributes.Add("style", "text-align:right");
            else
                Attributes.Add("style", "text-align:left");
        }

        #region AjustaAtributos
        private void AjustaAtributos()
        {
            // Resets the limit so that a type without its own length lets MaxLength fall back to
            // the column size.
            this.MaxLength = -1;

            // General character filter and regex kept by every type that does not replace them
            // below.
            MaskRe = @"[A-Za-z0-9\s\-\.\,_%@]";
            Regex = @"/[A-Za-z0-9\s\-\.\,_%@]/";
            RegexText = "";

            switch (tipoDeDado)
            {
                case DataType.CPF:
                    this.MaxLength = 14;
                    SetMascara("999.999.999-99");
                    break;
                case DataType.CNPJ:
                    this.MaxLength = 18;
                    SetMascara("99.999.999/9999-99");
                    break;
                case DataType.PHONE:
                    this.MaxLength = 18;
                    SetMascara("(99) 9999-9999");
                    break;
                case DataType.CEP:
                    this.MaxLength = 9;
                    SetMascara("99999-999");
                    break;
                case DataType.DATE:
                    this.MaxLength = 10;
                    SetMascara("99/99/9999");
                    break;
                case DataType.TIME:
                    this.MaxLength = 5;
                    break;
                case DataType.MONEY:
                    // Reformats the current Value, or 0 when it is null, with CasasDecimais
                    // places.
                    Text = FormaterUtils.FormatNumber((Value ?? 0.0d).ToDecimal(), CasasDecimais, 0, true);
                    break;
                case DataType.DOUBLE:
                    MaskRe = @"[0-9\.\,\/]";
                    Regex = @"/[0-9\.\,\/]/";
                    // DOUBLE text is formatted with 2 places whatever CasasDecimais holds, and 0
                    // when Value is null.
                    Text = FormaterUtils.FormatNumber(Value != null ?  Value.ToDouble() : 0.0d, 2, 0, true);
                    break;
                case DataType.INTEGER:
                    MaskRe = @"[0-9]";
                    Regex = @"[0-9]";
                    break;
                case DataType.ALPHANUMERIC:
                    MaskRe = @"[A-Za-z0-9\s\-\.\,_%]";
                    Regex = @"/[A-Za-z0-9\s\-\.\,_%]/";
                    RegexText = "Este campos conter somente caractéres alfanuméricos";
                    break;
                case DataType.TEXT:
                    MaskRe = @"[A-Za-z _]";
                    Regex = @"/[A-Za-z _]/";
                    RegexText = "Este campos conter somente caractéres Alfabeticos";
                    break;
                case DataType.NUMBER:
                    MaskRe = @"[0-9]";
                    Regex = @"[0-9]";
                    break;
                case DataType.DECIMAL:
                    MaskRe = @"[0-9\,]";
                    Regex = @"/[0-9\,]/";
                    break;
            }
        }
        #endregion


        public void AddAtributos(string key, string atributo)
        {
            if (Attributes[key] != null)
            {
                // An existing value is kept and the new one appended after a space with a trailing
                // semicolon: 'color:red' plus 'width:10px' gives 'color:red width:10px;'.
                atributo = string.Format("{0} {1};", Attributes[key], atributo);
            }

            Attributes.Add(key, atributo);
        }

        public override void Clear()
        {
            base.Clear();

            // Numeric types show zero instead of an empty box after clearing; string.Format uses
            // the current culture's decimal separator.
            switch (tipoDeDado)
            {
                case DataType.MONEY:
                    Text = string.Format("{0:0.00}", 0.00);
                    break;
                case DataType.DOUBLE:
                    Text = string.Format("{0:0.00}", 0.00);
                    break;
                case DataType.DECIMAL:
                    // DECIMAL shows 0 with no decimal places.
                    Text = string.Format("{0:0}", 0.00);
                    break;
            }
        }
    }
}

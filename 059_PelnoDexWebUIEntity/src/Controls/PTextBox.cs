/*
 * An Ext.Net text field that binds to an entity column and derives its input rules, masks,
 * alignment and client scripts from a DataType. Setting TipoDeDado or CasasDecimais re-runs
 * AjustaAtributos, which resets MaxLength, the key filter and the validation regex and may add an
 * input mask plugin. A bound column attribute fills in MaxLength, FieldLabel and ToolTipText when
 * they are left unset. On the first request OnInit applies focus and alignment, and
 * PageLoadComplete registers blur, keypress and keyup scripts chosen by the formataCampo methods
 * before FormataCampoOnLoad seeds zero values and paste handling. AddBlur and AddOnEnter attach
 * server blur handlers on every request but emit their client scripts only on the first load.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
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
    [ToolboxData("<{0}:PTextBox runat=\"server\" />")]
    public class PTextBox : TextField, IEntityControl
    {

        /// <summary>
        /// When set, this replaces the Text getter entirely, so every reader of Text sees the
        /// delegate's value instead of the field's. That includes UnmaskedText, the ToolTipText
        /// fallback and the emptiness checks in FormataCampoOnLoad.
        /// </summary>
        public Func<String> OverrideTextGetDelegate;

        /// <summary>
        /// When set, Text assignments go only to this delegate and base.Text is left unchanged. It
        /// is independent of the getter delegate, so setting one without the other lets reads and
        /// writes diverge.
        /// </summary>
        public Action<String> OverrideTextSetDelegate;

        public override String Text
        {
            get
            {
                if (OverrideTextGetDelegate != null)
                {
                    return OverrideTextGetDelegate();

                }
                return base.Text;
            }
            set
            {
                if (OverrideTextSetDelegate != null)
                {
                    OverrideTextSetDelegate(value);

                }
                else
                {
                    base.Text = value;
                }
            }

        }

        public override int MaxLength
        {
            get
            {
                // An explicit positive MaxLength wins; otherwise a bound column with a positive
                // Size supplies it. Example: AjustaAtributos leaves -1 for most types, so a column
                // of Size 60 yields 60, while CPF's 14 stays 14. Without a column, or with Size 0,
                // the stored value is returned, possibly -1.
                return this.DataColumn != null ? base.MaxLength > 0 ? base.MaxLength : this.DataColumn.Size > 0 ? this.DataColumn.Size : base.MaxLength : base.MaxLength;
            }
            set { base.MaxLength = value; }
        }

        public override string FieldLabel
        {
            get
            {
                // An explicitly set label takes precedence; an empty one falls back to the bound
                // column's Header.
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel : this.DataColumn != null ? this.DataColumn.Header : base.FieldLabel;
            }
            set { base.FieldLabel = value; }
        }

        /// <summary>
        /// Starts as default(DataType). Changing it through TipoDeDado re-applies the input rules.
        /// </summary>
        private DataType tipoDeDado = default(DataType);

        public Expression<Func<object>> DataExpression { get; set; }

        /// <summary>
        /// Filled by SetDataColumn. While it is null, MaxLength, FieldLabel and ToolTipText use
        /// only their own stored values.
        /// </summary>
        public ColumnAttribute DataColumn { get; set; }

        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            DataExpression = expression;
            // The column attribute is resolved once here and then read by the MaxLength,
            // FieldLabel and ToolTipText getters.
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        private string _toolTipText { get; set; }

        public string ToolTipText
        {
            get
            {
                // Explicit text wins. With a bound column, its Description is used even when that
                // is empty or null; only without a column does the field's current Text serve as
                // the tooltip.
                return !string.IsNullOrEmpty(_toolTipText) ? _toolTipText : this.DataColumn != null ? this.DataColumn.Description : this.Text;
            }
            set
            {
                _toolTipText = value;
            }
        }

        /// <summary>
        /// The constructor sets this to true. It must be false before OnInit runs for the blur
        /// round-trip that copies the client value into Text to be wired.
        /// </summary>
        public bool IgnoreBlurInitValue { get; set; }

        public String UnmaskedText
        {
            get
            {
                // Reads Text, so an OverrideTextGetDelegate applies, and passes the result to
                // StringUtils.OnlyAlphaNumericChars.
                return StringUtils.OnlyAlphaNumericChars(this.Text);
            }
        }

        public String Format { get; set; }

        /// <summary>
        /// Assigned by SetMascara for the masked types; it holds the most recently created plugin.
        /// </summary>
        public InputTextMask Mascara { get; set; }

        public PropertyInfo ClassField { get; set; }

        /// <summary>
        /// Number of decimal places for the decimal types, defaulting to 2. It feeds the keypress
        /// script, the client casasDecimais value and the zero text written on load and on Clear.
        /// </summary>
        private int casasDecimais = 2;

        public int CasasDecimais
        {
            get { return this.casasDecimais; }
            // Re-running AjustaAtributos resets MaxLength, MaskRe, Regex and RegexText for the
            // current type, so any MaxLength set earlier is overwritten. Set MaxLength after this
            // and after TipoDeDado.
            set { this.casasDecimais = value; AjustaAtributos(); }
        }

        private bool isNegativo;

        /// <summary>
        /// Only reaches the browser through FormataCampoOnLoad, which copies it onto the DOM
        /// element as isNegativo when the control is visible.
        /// </summary>
        public bool IsNegativo
        {
            get { return this.isNegativo; }
            set { this.isNegativo = value; }
        }

        public DataType TipoDeDado
        {
            get { return this.tipoDeDado; }
            // Re-applies the input rules but not the alignment. Alignment follows the type only
            // when OnInit or the ControlAlignment setter runs AjustaAlignment.
            set { this.tipoDeDado = value; AjustaAtributos(); }
        }

        private DataControl controleDeDado = default(DataControl);

        public DataControl ControleDeDado
        {
            get { return this.controleDeDado; }
            // Goes through SetControleDeDado so that AllowBlank, BlankText and Disabled follow the
            // value.
            set { SetControleDeDado(value); }
        }

        private TextAlignment controlAlignment = TextAlignment.Default;

        public TextAlignment ControlAlignment
        {
            get { return this.controlAlignment; }
            // AjustaAlignment then overwrites the stored value from the type. For DECIMAL_MONEY,
            // DECIMAL, DECIMAL_FLEX and INTEGER, a stored Default becomes Right and any other
            // value becomes Left. Every other type becomes Left.
            set { this.controlAlignment = value; AjustaAlignment(); }
        }

        public PTextBox() : base()
        {
            // Key events are enabled so the keypress and keyup listeners from
            // RegisterPreLoadScript fire, and the field selects its content on focus.
            this.EnableKeyEvents = true;
            this.SelectOnFocus = true;
            this.IgnoreBlurInitValue = true;
            this.Format = "";
            // Applies the rules for the initial default(DataType) value, so the field has a key
            // filter and a regex even if TipoDeDado is never set.
            AjustaAtributos();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Focus for Required fields and the alignment style are applied only on the first
            // request.
            if (!Page.IsPostBack)
            {
                if (this.ControleDeDado.Equals(DataControl.Required))
                {
                    this.Focus();
                }
                AjustaAlignment();
            }

            // Opt-in: the blur direct event sends the client value, read raw from getValue(), as
            // the Value parameter so that InitValue can copy it into Text on the server.
            if (!this.IgnoreBlurInitValue)
            {
                this.DirectEvents.Blur.Event += new ComponentDirectEvent.DirectEventHandler(InitValue);
                this.DirectEvents.Blur.ExtraParams.Add(new Ext.Net.Parameter("Value", string.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }

        }

        private void InitValue(object sender, DirectEventArgs e)
        {
            // A missing event or a missing Value parameter leaves Text unchanged. The assignment
            // goes through the Text setter, so an OverrideTextSetDelegate receives it.
            if (e != null) if (e.ExtraParams["Value"] != null) this.Text = e.ExtraParams["Value"];
        }

        /// <summary>
        /// Called from AjustaAtributos for masked types. Each call creates a new plugin and adds it
        /// to Plugins, so plugins from earlier calls remain there.
        /// </summary>
        private void SetMascara(string mascara)
        {
            this.Mascara = new InputTextMask();
            this.Mascara.ClearWhenInvalid = false;
            this.Mascara.Mask = mascara;
            this.Plugins.Add(this.Mascara);
        }

        public void RegisterPreLoadScript()
        {
            // Client listeners are added only on the first request; on a postback nothing is
            // registered. For types with no script, the handler strings are empty and the
            // listeners have empty bodies.
            if (!this.Page.IsPostBack)
            {
                // The blur script is appended to the existing client blur handler, while keypress
                // and keyup are registered as separate functions.
                this.AddBlurListener(this.formataCampoOnBlur());
                this.On("keypress", new JFunction(this.formataCampoOnKeyPress()).ToScript());
                this.On("keyup", new JFunction(this.formataCampoOnKeyUp()).ToScript());
            }
        }

        public void AddOnEnter(ComponentDirectEvent.DirectEventHandler handler)
        {
            if (!this.Page.IsPostBack)
            {
                // Replaces any earlier special-key handler. On Enter it fires blur if the field
                // has a blur direct event: a second consecutive Enter marks the DOM element
                // isEnterTab and cancels, while a first Enter selects the text and returns true.
                // Otherwise it only records lastKey and returns false.
                this.Listeners.SpecialKey.Handler = @"if (e.keyCode == Ext.EventObject.ENTER) {
                                                                if (item.ajaxListeners.blur != undefined) {
                                                                    item.fireEvent('blur');
                                                                    
                                                                    if (item.lastKey == Ext.EventObject.ENTER) {
                                                                        item.lastKey = e.keyCode;
                                                                        item.el.dom.isEnterTab = true;
                                                                        
                                                                        return false;
                                                                    }
                                                                    item.selectText();
                                                                    item.lastKey = e.keyCode;
                                                                    return true;
                                                                } else {
                                                                    item.lastKey = e.keyCode;
                                                                    return false;
                                                                }
                                                            } else {
                                                                item.lastKey = e.keyCode;
                                                                return false;
                                                            }";
                // Appended rather than assigned, so existing keypress handlers stay. Any key other
                // than Enter clears isEnterTab, so only back-to-back Enters keep it set.
                this.Listeners.KeyPress.Handler += "item.lastKey = e.keyCode; if (e.keyCode != Ext.EventObject.ENTER) {{ item.el.dom.isEnterTab = false; }}";

                // Initialises the DOM flag to false on the first load.
                ControlUtils.Call(string.Format("{0}.el.dom.isEnterTab = false;", this.ClientID));
            }

            // The server handler is attached on every request, postbacks included, because event
            // delegates live on the per-request control instance. The client handler above is
            // emitted only once.
            this.DirectEvents.Blur.Event += handler;
        }

        public void SetIsEnterTab(bool value)
        {
            // Writes the same value to the DOM element, which the AddOnEnter handler reads, and to
            // the component itself. FormatBoolean supplies the script literal.
            ControlUtils.Call(string.Format("{0}.el.dom.isEnterTab = {1};", this.ClientID, FormaterUtils.FormatBoolean(value)));
            ControlUtils.Call(string.Format("{0}.isEnterTab = {1};", this.ClientID, FormaterUtils.FormatBoolean(value)));
        }

        /// <summary>
        /// Write-only, and it hides the base member. Assignments through a PTextBox reference go to
        /// SetNextFocusComponent; through a base-class reference the base member is used.
        /// </summary>
        public new Component NextComponentFocus
        {
            set { this.SetNextFocusComponent(value); }
        }

        public void SetNextFocusComponent(Component component)
        {
            // The target's ClientID is inserted unquoted, so the browser evaluates it as a script
            // identifier rather than storing the id text. A null component throws before any
            // script is queued.
            ControlUtils.Call(string.Format("{0}.el.dom.nextFocusComponent = {1};", this.ClientID, component.ClientID));
        }

        private void SetControleDeDado(DataControl controleDeDado)
        {
            this.controleDeDado = controleDeDado;

            // Only Required makes the field mandatory. Only Disable
            // disables it, and that path never re-enables a field that was disabled earlier.
            if (controleDeDado.Equals(DataControl.Required))
            {
                this.AllowBlank = false;
                this.BlankText = "Este campo é requerido";
            }
            else
            {
                if (controleDeDado.Equals(DataControl.Disable))
                {
                    this.Disabled = true;
                }
                this.AllowBlank = true;
                this.BlankText = "";
            }
        }

        public string formataCampoOnBlur()
        {
            string ret = "";

            // Picks the client routine run on blur. CPF, CNPJ, CPF_CNPJ and the three decimal
            // types receive the component, and the rest receive its DOM element; DECIMAL_AREA
            // shares the integer routine. FLOAT, BOOLEAN, TEL, CEP and any unlisted type return an
            // empty string.
            switch (tipoDeDado)
            {
                case DataType.CPF:
                    ret = "analizaCpf(this);";
                    break;
                case DataType.CNPJ:
                    ret = "analizaCnpj(this);";
                    break;
                case DataType.DATE:
                    ret = "analizaData(this.el.dom);";
                    break;
                case DataType.TIME:
                    ret = "analizaHora(this.el.dom);";
                    break;
                case DataType.INTEGER:
                    ret = "analizaInteiro(this.el.dom);";
                    break;
                case DataType.DECIMAL_AREA:
                    ret = "analizaInteiro(this.el.dom);";
                    break;
                case DataType.CPF_CNPJ:
                    ret = "checaCpfCnpj(this);";
                    break;
                case DataType.ONLY_NUMBERS:
                    ret = "analizaOnlyNumbers(this.el.dom);";
                    break;
                case DataType.DECIMAL_FLEX:
                    ret = "analizaDecimalFlex(this);";
                    break;
                case DataType.DECIMAL_MONEY:
                    ret = "analizaDecimalFlex(this);";
                    break;
                case DataType.DECIMAL:
                    ret = "analizaDecimalFlex(this);";
                    break;
                case DataType.FLOAT:
                    break;
                case DataType.BOOLEAN:
                    break;
                case DataType.TEL:
                    break;
                case DataType.CEP:
                    break;
            }

            return ret;

        }

        public string formataCampoOnKeyPress()
        {
            string ret = "";

            // Only the three decimal types and TIME get a keypress script, and TIME is given
            // analizaOnKeyUpHora here. The decimal call embeds CasasDecimais as it is when this
            // runs: with 3 places it becomes analizaOnKeyPressDecimalFlex(event, this.el.dom, 3).
            // Later changes do not alter a script already registered.
            switch (tipoDeDado)
            {
                case DataType.DECIMAL_MONEY:
                    ret = "analizaOnKeyPressDecimalFlex(event, this.el.dom, " + this.CasasDecimais.ToString() + ")";
                    break;
                case DataType.DECIMAL:
                    ret = "analizaOnKeyPressDecimalFlex(event, this.el.dom, " + this.CasasDecimais.ToString() + ")";
                    break;
                case DataType.DECIMAL_FLEX:
                    ret = "analizaOnKeyPressDecimalFlex(event, this.el.dom, " + this.CasasDecimais.ToString() + ")";
                    break;
                case DataType.TIME:
                    ret = "analizaOnKeyUpHora(event, this.el.dom)";
                    break;
            }

            return ret;

        }

        public string formataCampoOnKeyUp()
        {
            string ret = "";

            // Only the three decimal types get a keyup script; every other type returns an empty
            // string.
            switch (tipoDeDado)
            {
                case DataType.DECIMAL_MONEY:
                    ret = "analizaOnKeyUpDecimalFlex(event, this.el.dom);";
                    break;
                case DataType.DECIMAL:
                    ret = "analizaOnKeyUpDecimalFlex(event, this.el.dom);";
                    break;
                case DataType.DECIMAL_FLEX:
                    ret = "analizaOnKeyUpDecimalFlex(event, this.el.dom);";
                    break;
            }

            return ret;

        }

        public void AddBlur(ComponentDirectEvent.DirectEventHandler blurDelegate, string beforeFunction = "")
        {
            // Attached on every request so the server handler is present on postbacks; the client
            // wrapping below is emitted only on the first request.
            this.DirectEvents.Blur.Event += blurDelegate;
            if (!this.Page.IsPostBack)
            {
                // Appends to any existing Before script. The caller's beforeFunction runs first,
                // then a global isBlurRunning flag is raised and the field is disabled while the
                // request is in flight. Complete clears the flag, re-enables the field and calls
                // unblockScreen(true). Calling AddBlur twice on the first load appends these
                // scripts twice.
                this.DirectEvents.Blur.Before = this.DirectEvents.Blur.Before + beforeFunction + @"
                window.isBlurRunning = true;
                this.disable();
                ";
                this.DirectEvents.Blur.Complete = this.DirectEvents.Blur.Complete + "window.isBlurRunning = false; this.enable(); unblockScreen(true);";
            }
            if (!this.Page.IsPostBack)
            {
                // Sends the id of the element that has focus when the blur request is built, read
                // raw from document.activeElement. Each AddBlur call on the first load adds
                // another parameter of this name.
                this.DirectEvents.Blur.ExtraParams.Add(new Ext.Net.Parameter("documentActiveElement", "document.activeElement.id", ParameterMode.Raw));
            }
        }

        public void AddBlurListener(string listenerHandler)
        {
            // Appends with +=, so repeated calls, including the one from RegisterPreLoadScript,
            // chain their scripts in call order.
            this.Listeners.Blur.Handler+= listenerHandler;
        }

        private void AjustaAlignment()
        {
            switch (this.tipoDeDado)
            {
                case DataType.CPF:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CNPJ:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CPF_CNPJ:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.CEP:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.DATE:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.TIME:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.DECIMAL_MONEY:
                    this.controlAlignment = TextAlignment.Default.Equals(this.controlAlignment) ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.DECIMAL:
                    this.controlAlignment = TextAlignment.Default.Equals(this.controlAlignment) ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.DECIMAL_FLEX:
                    this.controlAlignment = TextAlignment.Default.Equals(this.controlAlignment) ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.INTEGER:
                    this.controlAlignment = TextAlignment.Default.Equals(this.controlAlignment) ? TextAlignment.Right : TextAlignment.Left;
                    break;
                case DataType.ONLY_NUMBERS:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                case DataType.ALPHANUMERIC:
                    this.controlAlignment = TextAlignment.Left;
                    break;
                default:
                    this.controlAlignment = TextAlignment.Left;
                    break;
            }

            // The resolved alignment is written as an inline text-align style in the control's
            // attributes.
            if (this.controlAlignment.Equals(TextAlignment.Right))
                this.Attributes.Add("style", "text-align:right");
            else
                this.Attributes.Add("style", "text-align:left");
        }

        public void FormataCampoOnLoad()
        {
            string nomeFuncao = "";

            // The decimal types replace an empty Text with a zero at CasasDecimais places. FLOAT
            // and DECIMAL_AREA get 0, and TEL only selects a paste routine. INTEGER and BOOLEAN
            // leave Text as it is.
            switch (this.tipoDeDado)
            {
                case DataType.DECIMAL_MONEY:
                    if (StringUtils.IsEmpty(this.Text))
                    {
                        // With CasasDecimais 2 this builds {0:0.00}, and formatting 0.00 gives
                        // 0.00 with the current culture's decimal separator. A negative
                        // CasasDecimais makes Enumerable.Repeat throw.
                        string formatoDecimal = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                        this.Text = string.Format(formatoDecimal, 0.00);
                    }
                    nomeFuncao = "analizaDecimalFlex";
                    break;
                case DataType.DECIMAL:
                    if (StringUtils.IsEmpty(this.Text))
                    {
                        string formatoDecimal = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                        this.Text = string.Format(formatoDecimal, 0.00);
                    }
                    nomeFuncao = "analizaDecimalFlex";
                    break;
                case DataType.DECIMAL_FLEX:
                    if (StringUtils.IsEmpty(this.Text))
                    {
                        string formatoDecimal = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                        this.Text = string.Format(formatoDecimal, 0.00);
                    }
                    nomeFuncao = "analizaDecimalFlex";
                    break;
                case DataType.FLOAT:
                    if (StringUtils.IsEmpty(this.Text))
                    {
                        string formatoInteiro = "{0}";

                        this.Text = string.Format(formatoInteiro, 0);
                    }
                    break;
                case DataType.DECIMAL_AREA:
                    if (StringUtils.IsEmpty(this.Text))
                    {
                        string formatoInteiro = "{0}";

                        this.Text = string.Format(formatoInteiro, 0);
                    }
                    break;
                case DataType.TEL:
                    nomeFuncao = "analizaFone";
                    break;
                case DataType.INTEGER:
                    break;
                case DataType.BOOLEAN:
                    break;
            }

            // Client values are pushed only when Visible. casasDecimais goes on the component and
            // isNegativo on the DOM element, guarded by the el check, with the boolean lowered to
            // the script literal true or false.
            if (this.Visible)
            {
                ControlUtils.Call(string.Format("{0}.casasDecimais = {1};", this.ClientID, this.CasasDecimais));
                ControlUtils.Call(string.Format("if ({0}.el) {{ {0}.el.dom.isNegativo = {1}; }}", this.ClientID, this.IsNegativo.ToString().ToLower()));
            }

            // Paste and drop handlers are added only for types that chose a routine above: the
            // decimal types and TEL. A paste is cancelled and its plain text is handed to that
            // routine together with the component; a drop is always cancelled.
            if (!StringUtils.IsEmpty(nomeFuncao))
            {
                ControlUtils.Call(string.Format(@"
                    {0}.el.dom.addEventListener('paste', function (e){{
                        {1}({0}, e.clipboardData.getData('text/plain'));
                        e.preventDefault();
                    }});     
                ", this.ClientID, nomeFuncao));

                ControlUtils.Call(string.Format(@"
                    {0}.el.dom.addEventListener('drop', function (e){{
                        e.preventDefault();
                    }});     
                ", this.ClientID, nomeFuncao));
            }
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            // Called on every request, but RegisterPreLoadScript does nothing on postbacks.
            // FormataCampoOnLoad likewise runs only on the first request, after base processing.
            RegisterPreLoadScript();

            if (!Page.IsPostBack)
            {
                FormataCampoOnLoad();
            }
        }

        private void AjustaAtributos()
        {
            // Starts from general defaults, so a type change never keeps the previous type's
            // rules, and types without a case below keep these. MaxLength -1 lets the MaxLength
            // getter fall back to a bound column's Size.
            this.MaxLength = -1;
            this.MaskRe = @"[A-Za-z0-9\s\-\.\,_%:;()@\/\\+\-*!?#$]";
            this.Regex = @"/[A-Za-z0-9\s\-\.\,_%:;()@\/\\+\-*!?#$]/";
            this.RegexText = "";
            switch (this.tipoDeDado)
            {
                // Accepts digits and the separators of both documents. The regex matches a
                // formatted 11-digit or 14-digit number, and 18 is the longer formatted length.
                case DataType.CPF_CNPJ:
                    this.MaxLength = 18;
                    this.MaskRe = @"[0-9\-\.\/]";
                    this.Regex = @"/([0-9][0-9][0-9]\.[0-9][0-9][0-9]\.[0-9][0-9][0-9]\-[0-9][0-9])|([0-9][0-9]\.[0-9][0-9][0-9]\.[0-9][0-9][0-9]\/[0-9][0-9][0-9][0-9]\-[0-9][0-9])/";
                    break;
                case DataType.CPF:
                    // Each MaxLength below equals the length of its mask: 999.999.999-99 has 14
                    // characters. TEL differs, with a 14-character mask and MaxLength 18.
                    this.MaxLength = 14;
                    SetMascara("999.999.999-99");
                    break;
                case DataType.CNPJ:
                    this.MaxLength = 18;
                    SetMascara("99.999.999/9999-99");
                    break;
                case DataType.TEL:
                    this.MaxLength = 18;
                    SetMascara("(99)9999-99999");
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
                    SetMascara("99:99");
                    break;
                case DataType.DECIMAL_MONEY:
                    // The decimal types allow only digits and a comma as keys.
                    this.MaskRe = @"[0-9\,]";
                    this.Regex = @"/[0-9\,]/";
                    break;
                case DataType.DECIMAL:
                    this.MaskRe = @"[0-9\,]";
                    this.Regex = @"/[0-9\,]/";
                    break;
                case DataType.DECIMAL_FLEX:
                    this.MaskRe = @"[0-9\,]";
                    this.Regex = @"/[0-9\,]/";
                    break;
                case DataType.INTEGER:
                    this.MaskRe = @"[0-9]";
                    this.Regex = @"[0-9]";
                    break;
                case DataType.DECIMAL_AREA:
                    this.MaskRe = @"[0-9]";
                    this.Regex = @"[0-9]";
                    // DECIMAL_AREA also rewrites Text as an integer formatted from Value, using 0
                    // when Value is null. This runs from the constructor and on each TipoDeDado or
                    // CasasDecimais assignment.
                    this.Text = FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(this.Value ?? 0));
                    break;
                case DataType.ALPHANUMERIC:
                    this.MaskRe = @"[A-Za-z0-9\s\-\.\,_%;()@\/+\-*!?#$]";
                    this.Regex = @"/[A-Za-z0-9\s\-\.\,_%;()@\/+\-*!?#$]/";
                    this.RegexText = "Este campos conter somente caractéres alfanuméricos";
                    break;
                case DataType.TEXT:
                    this.MaskRe = @"[A-Za-z _]";
                    this.Regex = @"/[A-Za-z _]/";
                    this.RegexText = "Este campos conter somente caractéres Alfabeticos";
                    break;
                case DataType.MATRICULA:
                    this.MaskRe = @"[0-9\-\.\,_%;]";
                    this.Regex = @"/[0-9\-\.\,_%;]/";
                    break;
                case DataType.ALPHANUMERIC_C_CARACTERES_ESPECIAIS:
                    this.MaskRe = @"[A-Za-z0-9\s\-\.\,_%;()@\/+\-*!?#$]";
                    this.Regex = @"/[A-Za-z0-9\s\-\.\,_%;()@\/+\-*!?#$]/";
                    break;
                case DataType.ONLY_NUMBERS:
                    this.MaskRe = @"[0-9]";
                    this.Regex = @"[0-9]";
                    break;
                case DataType.BOOLEAN:
                    // BOOLEAN clears both filters entirely.
                    this.MaskRe = "";
                    this.Regex = "";
                    break;
            }
        }

        public void AddAtributos(string key, string atributo)
        {
            // If the key already has a value, the new one is appended after a space with a
            // trailing semicolon: existing "text-align:left" plus "color:red" gives
            // "text-align:left color:red;". A fresh key is stored as given.
            if (this.Attributes[key] != null)
            {
                atributo = string.Format("{0} {1};", this.Attributes[key], atributo);
            }

            this.Attributes.Add(key, atributo);
        }

        public override void Clear()
        {
            // After base.Clear, the numeric types are set back to a zero text, using the same
            // formats as FormataCampoOnLoad; INTEGER is also reset to 0 here. Other types keep
            // whatever base.Clear leaves.
            base.Clear();
            switch (tipoDeDado)
            {
                case DataType.DECIMAL_MONEY:
                    string formatoDecimal = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                    this.Text = string.Format(formatoDecimal, 0.00);
                    break;
                case DataType.DECIMAL:
                    string formatoDecimal2 = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                    this.Text = string.Format(formatoDecimal2, 0.00);
                    break;
                case DataType.DECIMAL_FLEX:
                    string formatoDecimal3 = "{0:0." + string.Join(string.Empty, Enumerable.Repeat("0", this.CasasDecimais)) + "}";

                    this.Text = string.Format(formatoDecimal3, 0.00);
                    break;
                case DataType.INTEGER:
                    string formatoInteiro = "{0}";

                    this.Text = string.Format(formatoInteiro, 0);
                    break;
                case DataType.FLOAT:
                    string formatoInteiro2 = "{0}";

                    this.Text = string.Format(formatoInteiro2, 0);
                    break;
                case DataType.DECIMAL_AREA:
                    string formatoInteiro3 = "{0}";

                    this.Text = string.Format(formatoInteiro3, 0);
                    break;
            }
        }
    }
}

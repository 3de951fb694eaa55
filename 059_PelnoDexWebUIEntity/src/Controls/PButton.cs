/*
 * Extends the Ext.Net button so that a click can post the client values of bound fields and copy
 * them back onto those fields on the server. It can also block the screen and disable the button
 * while the click's direct event runs. Binding a field adds a raw client expression to the click's
 * extra parameters under the field's ClientID, and the server handler reads each one back by that
 * ID. The constructor sets up the click scripts, and PageLoadComplete finishes them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Veltatec.Base.Utils;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PButton runat=\"server\" />")]
    public class PButton : Button
    {
        #region Atributos (6)

        #region Properties
        /// <summary>
        /// Set to true once OnInit has run. Disabled pushes a client-side toggle only after that
        /// point, so values set before OnInit go only into ViewState.
        /// </summary>
        private bool IsOnInit { get; set; }
        #endregion

        #endregion Atributos

        #region Propriedades (5)

        [MetaAttribute]
        [ConfigOption]
        [DirectEventUpdate(MethodName = "SetDisabled")]
        [Category("3. Component")]
        [DefaultValue(false)]
        [NotifyParentProperty(true)]
        [Description("Render this component disabled (default is false).")]
        public override bool Disabled
        {
            get
            {
                object disabled = ViewState["Disabled"];
                // A missing ViewState entry reads as false, which matches the DefaultValue
                // attribute.
                return disabled != null && (bool)disabled;
            }
            set
            {
                ViewState["Disabled"] = value;
                //Verifica se controle esta em uso de forms compostos e esta handled pela query de gerenciamento de forms
                //então seta o atributo isDisableForRequest de forma que a query não seja setada, 
                //pois já esta disabled no início do request, necessário setar a propriedade, pois
                //a mesma está com valor true por default
                if (value && ClientID.StartsWith("ctl") && ClientID.Contains("_"))
                {
                    // Example: ClientID "ctl00_btnSave" passes both checks and gets this script,
                    // while "btnSave" does not.
                    ControlUtils.Call(string.Format(@"
                        if (typeof {0} !== 'undefined') {{
                            {0}.isDisableForRequest = false;
                        }}", ClientID));
                }

                // After OnInit the client button may already exist, so its DOM element is toggled
                // directly too. The typeof and btnEl checks make the script do nothing when the
                // component is not rendered.
                if(IsOnInit)
                {
                    ControlUtils.Call(string.Format(@"
                        if (typeof {0} !== 'undefined' && {0}.btnEl != undefined) {{
                            {0}.btnEl.dom.disabled = {1};
                        }}", ClientID, FormaterUtils.FormatBoolean(value)));
                }
            }
        }

        /// <summary>
        /// Set to true in the constructor. When it is true and the button has no menu, a click
        /// blocks the screen and disables the button.
        /// </summary>
        public bool IsBlockScreen { get; set; }

        /// <summary>
        /// Fields whose client values are posted with each click and written back in
        /// BindControlValues. The list is never null after construction.
        /// </summary>
        public List<Field> BindedControls { get; set; }

        /// <summary>
        /// When true, no success script is added to unblock the screen and re-enable the button.
        /// </summary>
        public bool DoNothingOnClickSuccess { get; set; }
        
        #endregion Propriedades

        #region Construtores (1)

        public PButton()
        {
            BindedControls = new List<Field>();

            IsBlockScreen = true;
            // Subscribed here and removed in PageLoadComplete if nothing is bound by then, so
            // bindings must be added before that event.
            DirectEvents.Click.Event += BindControlValues;
            // Cancels the click while a blur handler is still running and passes the element to
            // clickWaitBlur. Returning false from Before stops the direct event.
            DirectEvents.Click.Before = @"
                                        if (window.isBlurRunning) {
                                            clickWaitBlur(el);
                                            return false;
                                        }
                                        ";
        }

        #endregion Construtores

        #region Metodos (6)

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            // From here on, changes to Disabled also update the rendered client element.
            IsOnInit = true;
        }

        protected override void PageLoadComplete(object sender, System.EventArgs e)
        {
            base.PageLoadComplete(sender, e);

            if (!(BindedControls.Count > 0))
            {
                DirectEvents.Click.Event -= BindControlValues;
            }

            // Buttons with a menu are skipped. Block and disable are prepended, so they run ahead
            // of the existing Before script.
            if (Menu.Count == 0 && IsBlockScreen)
            {
                DirectEvents.Click.Before = ExtHelper.BlockScreen() + ExtHelper.Disable(this) + DirectEvents.Click.Before;

                // Success wraps the existing script: unblock first, then the existing code, then
                // blur and re-enable this button.
                if (!DoNothingOnClickSuccess)
                    DirectEvents.Click.Success = ExtHelper.UnblockScreen() + DirectEvents.Click.Success + ExtHelper.Blur(this) + ExtHelper.Enable(this);
            }

            if (!Page.IsPostBack)
            {
                // Added only on the first request. string.Format has no arguments here and only
                // turns the doubled braces into single ones. The script calls prepareFormIsUpload
                // when the request is an upload or the form's enctype is multipart/form-data.
                DirectEvents.Click.Before += string.Format(@"
                if (o.isUpload || (/multipart\/form-data/i.test(o.form.getAttribute(""enctype"")))) {{
                    prepareFormIsUpload(o.form.dom);
                }}");
            }
        }

        /// <summary>
        /// Posts the field's value under its ClientID as a raw JavaScript expression that is
        /// evaluated at click time.
        /// </summary>
        public void BindControl(Field control)
        {
            BindedControls.Add(control);

            if (control is PEntitySearchField)
            {
                // Entity search fields send their entity's DefaultId instead of getValue().
                DirectEvents.Click.ExtraParams.Add(new Parameter(control.ClientID, string.Format("{0}.Entity.DefaultId", control.ClientID), ParameterMode.Raw));
            }
            else
            {
                DirectEvents.Click.ExtraParams.Add(new Parameter(control.ClientID, string.Format("{0}.getValue()", control.ClientID), ParameterMode.Raw));
            }
        }

        public void BindControl(Field control, bool isDom)
        {
            BindedControls.Add(control);

            // Sends the raw DOM input value rather than the component's getValue().
            DirectEvents.Click.ExtraParams.Add(new Parameter(control.ClientID, string.Format("{0}.el.dom.value", control.ClientID), ParameterMode.Raw));

        }

        public void BindControls(ICollection<Field> controls)
        {
            foreach (Field field in controls)
            {
                BindControl(field);
            }
        }

        /// <summary>
        /// Binds each field of the other button to this one, which adds this button's own extra
        /// parameters for them.
        /// </summary>
        public void BindControlsFromButton(PButton button)
        {
            BindControls(button.BindedControls);
        }

        /// <summary>
        /// Runs on the server for each click. A field whose parameter is absent keeps its current
        /// Value.
        /// </summary>
        private void BindControlValues(object sender, DirectEventArgs e)
        {
            foreach (Field field in BindedControls)
            {
                if (e != null)
                {
                    if (e.ExtraParams[field.ClientID] != null)
                    {
                        field.Value = e.ExtraParams[field.ClientID];
                    }
                }
            }
        }

        #endregion Metodos
    }
}

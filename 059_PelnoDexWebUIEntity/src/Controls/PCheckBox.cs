/*
 * Extends the Ext.Net checkbox with entity binding: a data expression resolves to a column
 * attribute whose header and description fill in the label and tooltip when none are set. On
 * request, a blur direct event can post the client value back into Value. A next-focus component
 * can also be assigned on the client. Each constructor runs InitConfig, which turns the blur sync
 * off and styles the box label.
 */
using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.ComponentModel;
using Veltatec.Base.Enums;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PCheckBox runat=\"server\" />")]
    public class PCheckBox : Checkbox, IEntityControl
    {
        private string _toolTipText;

        #region Overrides / New Properties

        /// <summary>
        /// If FieldLabel is set by client, it wont be changed
        /// Else, it is replaced by the DataColumn.Header
        /// </summary>
        public override string FieldLabel
        {
            get
            {
                // An explicitly set label wins. Otherwise the column header is used, and with no
                // column the base value is returned.
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel :
                                (DataColumn != null ? DataColumn.Header : base.FieldLabel);
            }
            set { base.FieldLabel = value; }
        }

        public Expression<Func<object>> DataExpression { get; set; }

        public ColumnAttribute DataColumn { get; set; }

        public DataControl ControleDeDado { get; set; }

        public DataType TipoDeDado { get; set; }


        public void SetDataColumn(Expression<Func<object>> expression, Type type = null)
        {
            DataExpression = expression;
            // If no attribute comes back, DataColumn is null, and FieldLabel and ToolTipText fall
            // back to their own values.
            DataColumn = ManagedEntityUtils.GetColumnAttribute(expression);
        }

        /// <summary>
        /// If ToolTip is set by client, it wont be changed
        /// Else, it is replaced by the DataColumn.Description or ToolTip
        /// </summary>       
        public string ToolTipText
        {
            get
            {
                // Same precedence as FieldLabel: explicit text first, then the column's
                // Description.
                return !string.IsNullOrEmpty(_toolTipText) ? _toolTipText :
                   (DataColumn != null ? DataColumn.Description : _toolTipText);
            }
            set { _toolTipText = value; }
        }

        public bool IgnoreBlurInitValue { get; set; }

        public int CasasDecimais { get; set; }

        public int MaxLength { get; set; }

        /// <summary>
        /// Sets the Checkbox BoxLabel
        /// </summary>
        public string Text
        {
            get
            {
                return base.BoxLabel;
            }
            set
            {
                base.BoxLabel = value;
            }
        }

        /// <summary>
        /// When Enter is pressed, the focus stated at component received.
        /// </summary>
        public Ext.Net.Component NextComponentFocus
        {
            set
            {
                // There is no getter; each assignment queues client script at once.
                SetNextFocusComponent(value);
            }
        }

        #endregion

        #region Methods

        public void SetNextFocusComponent(Ext.Net.Component component)
        {
            // Stores the target on this control's DOM element as nextFocusComponent. A null
            // component throws here when its ClientID is read.
            ControlUtils.Call(string.Format("{0}.el.dom.nextFocusComponent = {1};",
                this.ClientID, component.ClientID));
        }


        #endregion

        /// <summary>
        /// Based on Blur Event
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            // IgnoreBlurInitValue is true after every constructor, so this branch runs only if it
            // is set to false before OnInit.
            if (!IgnoreBlurInitValue)
            {
                this.DirectEvents.Blur.Event += InitValue;
                // Each blur sends the current client value under the name "Value".
                this.DirectEvents.Blur.ExtraParams.Add(new Parameter("Value", string.Format("{0}.getValue()", this.ClientID), ParameterMode.Raw));
            }
        }

        private void InitValue(object sender, DirectEventArgs e)
        {
            if (e != null)
            {
                // A missing parameter leaves Value unchanged.
                if (e.ExtraParams["Value"] != null)
                {
                    this.Value = e.ExtraParams["Value"];
                }
            }
        }

        private void InitConfig()
        {
            // Shared by all three constructors, so every instance starts with the blur sync off
            // and the same box label style.
            IgnoreBlurInitValue = true;
            BoxLabelStyle = "font-weight: bold; color: #262B40;";
        }

        #region Constructors

        public PCheckBox() : base()
        {
            InitConfig();
        }

        public PCheckBox(bool check) : base(check)
        {
            InitConfig();
        }

        public PCheckBox(bool check, string text) : base(check, text)
        {
            InitConfig();
        }

        #endregion
    }
}

using System;
using System.Linq.Expressions;
using System.Web.UI;
using System.ComponentModel;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Attributes;
using Veltatec.Data.Framework.Util;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using Ext.Net;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:PComboBox runat=\"server\" />")]
    public class PComboBox : ComboBox
    {
        private string _toolTipText;

        /// <summary>
        /// O campo do tipo ComboBox não aceita MaxLength e isso gera um erro na 
        /// renderização da página. 
        /// </summary>
        public override int MaxLength
        {
            get
            {
                // Always reports 9999, whatever was assigned. The setter still stores the value in
                // base.
                return 9999;
            }
            set
            {
                base.MaxLength = value;
            }
        }

        /// <summary>
        /// Selects the value on the client and fires the select event, as ExtHelper.CallSetValueAndFireSelect does.
        /// </summary>
        public void SetValueAndFireSelect(object value)
        {
            Call("setValueAndFireSelect", value);
        }

        #region Overrides / New Properties

        /// <summary>
        /// If FieldLabel is set by client, it wont be changed
        /// Else, it is replaced by the DataColumn.Header
        /// </summary>
        public override string FieldLabel
        {
            get
            {
                return !string.IsNullOrEmpty(base.FieldLabel) ? base.FieldLabel :
                                (DataColumn != null ? DataColumn.Header : base.FieldLabel);
            }
            set { base.FieldLabel = value; }
        }

        public Expression<Func<object>> DataExpression { get; set; }

        public ColumnAttribute DataColumn { get; set; }


        /// <summary>
        /// DataColumn is replaced on each call, null when no column attribute is found.
        /// </summary>
        public void SetDataColumn(Expression<Func<object>> expression)
        {
            DataExpression = expression;
            ColumnAttribute attr = ManagedEntityUtils.GetColumnAttribute(expression);
            DataColumn = attr == null ? null : attr;
        }

        /// <summary>
        /// If ToolTip is set by client, it wont be changed
        /// Else, it is replaced by the DataColumn.Description or ToolTip
        /// </summary>
        public string ToolTipText
        {
            get
            {
                return !string.IsNullOrEmpty(_toolTipText) ? _toolTipText :
                   (DataColumn != null ? DataColumn.Description : _toolTipText);
            }
            set { _toolTipText = value; }
        }

        #endregion

        public PComboBox()
        {
            // Defaults: blank allowed, no validation on blur or events, and no typing, so only
            // list entries can be chosen.
            this.AllowBlank = true;
            this.EnableKeyEvents = true;
            this.ValidateOnBlur = false;
            this.ValidateOnEvent = false;
            this.Editable = false;
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
        }

        private void InitValue(object sender, DirectEventArgs e)
        {
        }

        /// <summary>
        /// Re-enabling is on Complete, so the screen is unblocked after failures as well as
        /// successes.
        /// </summary>
        public void AddEventBlockScreen(ComponentDirectEvent directEvent)
        {
            directEvent.Before += "this.disable(); blockScreen();";
            directEvent.Complete += "this.enable(); unblockScreen();";
        }

        /// <summary>
        /// Clears both the bound store's records and the field's current value on the client.
        /// </summary>
        public void RemoveAll()
        {
            ControlUtils.Call(ExtHelper.StoreRemoveAll((Field)this));
            ControlUtils.Call(ExtHelper.ClearField(this));
        }
    }
}

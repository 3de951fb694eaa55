/*
 * Hidden field that keeps a second, stateless copy of its value alongside the ViewState entry.
 * OnInit and OnLoad seed that copy from any non-empty Value, and setting StatelessValue marks it
 * as changed. The Value getter prefers the copy when ViewState is empty. At PageLoadComplete, the
 * optional callback runs first, then a changed stateless value is written back through Value.
 */
using Ext.Net;
using System;
using System.ComponentModel;

namespace PelnoDex.Web.UI.Entity.Controls
{
    public class PHidden : Hidden
    {
        public Action OnPageLoadComplete { get; set; }
        public bool HasDataChanged { get; set; }

        public void SetValueCall(object value)
        {
            this.Value = value;
            // The Value setter also updates the stateless copy; clearing the flag afterwards makes
            // PageLoadComplete skip its write-back.
            HasDataChanged = false;
        }

        private object statelessValue;
        public object StatelessValue
        {
            get
            {
                return statelessValue;
            }
            set
            {
                statelessValue = value;                
                HasDataChanged = true;
                // A null assignment also clears ViewState through Value immediately. Non-null
                // values wait for PageLoadComplete to be written back.
                if (value == null)
                {
                    this.Value = null;
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (!string.IsNullOrEmpty(Veltatec.Base.Utils.FormaterUtils.FormatString(this.Value)))
            {
                statelessValue = this.Value;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!string.IsNullOrEmpty(Veltatec.Base.Utils.FormaterUtils.FormatString(this.Value)))
            {
                statelessValue = this.Value;
            }
        }

        [Meta]
        [DirectEventUpdate(MethodName = "SetValueProxy")]
        [Category("5. Field")]
        [DefaultValue(null)]
        [Description("A value to initialize this field with.")]
        public override object Value
        {
            get
            {
                object v = this.ViewState["Value"];
                // Example: if ViewState holds an empty string and StatelessValue was set to 5, the
                // getter returns 5. Without HasDataChanged, it returns the empty string.
                if ((v == null || Convert.ToString(v) == string.Empty) && statelessValue != null && HasDataChanged)
                {
                    return statelessValue;
                }
                else
                    return v;
            }
            set
            {
                base.ViewState["Value"] = value;
                statelessValue = value;
            }
        }

        public PHidden() : base()
        {            
        }

        public PHidden(Hidden.Config config) : base(config)
        {
        }

        protected override void PageLoadComplete(object sender, EventArgs e)
        {
            base.PageLoadComplete(sender, e);
            if (OnPageLoadComplete != null)
            {
                OnPageLoadComplete();
            }

            if (HasDataChanged)
                this.Value = statelessValue;
        }        
    }
}

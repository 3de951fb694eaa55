/*
 * User control holding a list of layout items and a single-instance template. Both are filled from
 * inner markup elements rather than attributes and are hidden from the designer. Neither property
 * is initialized here, so each stays null until markup or code sets it.
 */
using Ext.Net;
using System.Collections.Generic;
using System.ComponentModel;
using System.Web.UI;

namespace PelnoDex.Web.UI.Entity.Controls
{
    [ToolboxData("<{0}:UcLayoutItemHolder runat=\"server\" />")]
    public class UcLayoutItemHolder : UserControl
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [Description("")]
        public List<LayoutItem> Items { get; set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        [TemplateInstance(TemplateInstance.Single)]
        [Browsable(false)]
        [DefaultValue(null)]
        [NotifyParentProperty(true)]
        [Description("")]
        public ITemplate Content { get; set; }
    }
}

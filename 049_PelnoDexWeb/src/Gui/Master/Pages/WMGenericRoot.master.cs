/*
 * Root master that supplies the base class's preferences-panel property by returning the Ext.Net
 * panel declared in its own markup.
 */
namespace PelnoDex.Web.Gui.Master.Pages
{
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;


    using Ext.Net;
    using PelnoDex.Domain.Entities.Cadastro.Seguranca;
    using PelnoDex.Web.UI.Entity.Master.Pages;

    public partial class WMGenericRoot : WMGenericRootClass
    {
        /// <summary>
        /// Code that works through the base type gets the markup's PanelPreferencesGenericoBase, so
        /// that panel must stay declared in the .master file.
        /// </summary>
        public override Ext.Net.Panel PanelPreferencesGenerico
        {
            get
            {
                return PanelPreferencesGenericoBase;
            }
        }
    }
}

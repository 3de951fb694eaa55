/*
 * Master-page base that adds a single settable OperacaoTipoEnum property, which content pages and
 * derived masters can read, and derived masters can override.
 */
namespace PelnoDex.Web.Gui.Master.Pages
{
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using System.Web.UI.WebControls;
	using System.Web.UI.WebControls.WebParts;

	using PelnoDex.Web.Gui.Enumeradores;
	using PelnoDex.Web.UI.Entity.Master.Pages;

    using Ext.Net;

    public partial class WMGenericOperacao : WMGenericClass
    {
        public virtual OperacaoTipoEnum OperacaoTipoEnum { get; set; }

    }
}

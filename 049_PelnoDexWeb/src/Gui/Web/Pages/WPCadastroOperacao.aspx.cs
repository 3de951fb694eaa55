namespace PelnoDex.Web.Gui.Web.Pages
{
    using PelnoDex.Common.Sistema;
    using PelnoDex.Core;
	using PelnoDex.Domain.Entities.Sistema;
	using PelnoDex.Web.Gui.Controls;
	using PelnoDex.Web.Gui.Enumeradores;
	using PelnoDex.Web.Gui.Controls.Generic;
	using PelnoDex.Web.Util.Css;
	using PelnoDex.Web.UI.Entity.Controls;
	using PelnoDex.Web.UI.Entity.Master.Pages;
	using PelnoDex.Web.UI.Utils;
	using Veltatec.Base.Utils;
	using Veltatec.Data.Framework.Util;

	using Ext.Net;

    public partial class WPCadastroOperacao : WPGenerica
    {
    }
}

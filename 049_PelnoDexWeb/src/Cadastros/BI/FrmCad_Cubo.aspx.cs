/*
 * Adds nothing beyond its WPCadastro base: Page_Load only runs the base load, so every behaviour
 * of this page comes from the base class and the master page it runs under.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Domain.Entities.Cadastro.Balanca;
using System.Web.UI.WebControls;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using System.Linq.Expressions;
using System.Web.UI;
using Veltatec.Common.Collections;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.BI;
using Veltatec.Data.Utils;
using Ext.Net;
using Veltatec.Data.Framework.SqlCommand;
using FastReport.Data;
using Veltatec.Data.Framework.Manager;

namespace PelnoDex.Web.Cadastros.BI
{
	public class FrmCad_Cubo : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		/// <summary>
		/// Hides the inherited Master with a cast to WMCadastro, so reading this property under any
		/// other master type throws InvalidCastException.
		/// </summary>
		public new WMCadastro Master
		{
			get { return (WMCadastro)base.Master; }
		}
	}
}

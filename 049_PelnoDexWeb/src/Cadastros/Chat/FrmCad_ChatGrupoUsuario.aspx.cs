/*
 * Adds nothing beyond its WPCadastro base: Page_Load only runs the base load, so this page's
 * behaviour comes from the base class and its master.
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

namespace PelnoDex.Web.Cadastros.Chat
{
	public class FrmCad_ChatGrupoUsuario : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		/// <summary>
		/// The cast to WMCadastro throws InvalidCastException if the page runs under any other
		/// master type.
		/// </summary>
		public new WMCadastro Master
		{
			get { return (WMCadastro)base.Master; }
		}
	}
}

/*
 * Adds nothing beyond its WPCadastro base: Page_Load only runs the base load, and Master returns
 * the base master cast to WMCadastro, which throws InvalidCastException under any other master
 * type.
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

namespace PelnoDex.Web.Cadastros.Balanca
{
	public class FrmCad_Balanca : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		public new WMCadastro Master
		{
			get { return (WMCadastro)base.Master; }
		}
	}
}

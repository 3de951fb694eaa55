/*
 * Code-behind for the project page; WPCadastro does the loading, and Master recasts the master
 * page as WMCadastro, yielding null for any other type.
 */
using System;

using Ext.Net;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Core;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;

namespace PelnoDex.Web.Cadastros.Projeto
{
	public class FrmCad_Projeto : WPCadastro
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		public new WMCadastro Master { get { return base.Master as WMCadastro; } }
	}
}

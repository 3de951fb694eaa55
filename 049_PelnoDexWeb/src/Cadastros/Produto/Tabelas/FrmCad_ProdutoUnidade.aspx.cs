/*
 * Listing page for product units; it only types the master as WMCadastro and leaves loading to the
 * base page.
 */
using System;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
	public class FrmCad_ProdutoUnidade : WPCadastro
	{
		#region Properties

			public new WMCadastro Master => (WMCadastro)base.Master;

		#endregion

		#region Methods

			protected override void Page_Load(object sender, EventArgs e)
			{
				base.Page_Load(sender, e);
			}

		#endregion
	}
}

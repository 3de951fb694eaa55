/*
 * Search page that only exposes its master as WMCadastro and forwards Page_Load to the WPCadastro
 * base.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public partial class FrmCad_PessoaFisicaTrabalhoProfissao : WPCadastro
	{
		#region Gets

		public new WMCadastro Master
		{
			get { return ((WMCadastro) base.Master); }
		}

		#endregion

		#region Events

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
		}

		#endregion
	}
}

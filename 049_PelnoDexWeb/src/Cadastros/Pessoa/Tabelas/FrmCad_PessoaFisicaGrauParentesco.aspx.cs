/*
 * Search page for degrees of kinship; it adds only a WMCadastro-typed master on top of the
 * WPCadastro base.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Pessoa.Tabelas
{
	public partial class FrmCad_PessoaFisicaGrauParentesco : WPCadastro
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

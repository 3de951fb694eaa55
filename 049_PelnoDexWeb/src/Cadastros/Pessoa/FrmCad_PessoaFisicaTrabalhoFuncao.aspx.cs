/*
 * Search page for this table that adds nothing to WPCadastro beyond typing the master as
 * WMCadastro and calling the base Page_Load.
 */
using System;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public partial class FrmCad_PessoaFisicaTrabalhoFuncao : WPCadastro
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

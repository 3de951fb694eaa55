/*
 * Edit page for the kinship degree table. On OnFrmLoad it binds its code and description boxes to
 * PessoaFisicaGrauParentescoVO properties, and the master does the rest.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Resources;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Pessoa.Tabelas
{
	public partial class FrmCad_PessoaFisicaGrauParentescoOperacao : WPCadastroOperacao
	{
		#region Gets

		public new WMCadastroOperacao Master
		{
			get { return ((WMCadastroOperacao) base.Master); }
		}

		#endregion

		#region Events

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			Master.OnFrmLoad += Master_OnFrmLoad;
		}


		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// The new VO is used only in the lambdas that bind txtCodigo to Id and txtDescricao to
			// Descricao.
			var entityInstance = new PessoaFisicaGrauParentescoVO();

			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
		}

		#endregion
	}
}

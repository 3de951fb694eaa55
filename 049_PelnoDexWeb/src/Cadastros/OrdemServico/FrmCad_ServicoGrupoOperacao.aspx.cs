/*
 * Binds the service group edit form. Page_Load attaches a handler to the master's OnFrmLoad, and
 * that handler links the code and description boxes to the Id and Descricao of ServicoGrupoVO.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;

using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Web.Gui.Master.Pages;


namespace PelnoDex.Web.Cadastros.OrdemServico
{
	/// <summary>
	///	Code behind do WebPage <see cref="FrmCad_ServicoGrupoOperacao" />
	/// </summary>
	public partial class FrmCad_ServicoGrupoOperacao : WPCadastroOperacao
	{
		#region Eventos da Página

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			// The handler is attached on each request, after the base load.
			Master.OnFrmLoad += Master_OnFrmLoad;
		}

		private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
		{
			var entityInstance = new ServicoGrupoVO();

			// The lambda only names the property that the text box is bound to.
			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
		}

		#endregion

		/// <summary>
		/// This is a typed view of Page.Master, and the cast throws if the page uses a different
		/// master.
		/// </summary>
		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}

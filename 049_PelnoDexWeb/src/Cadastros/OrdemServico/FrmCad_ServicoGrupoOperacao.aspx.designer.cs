namespace PelnoDex.Web.Cadastros.OrdemServico
{

	public partial class FrmCad_ServicoGrupoOperacao
	{
		protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
	}
}

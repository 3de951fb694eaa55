namespace PelnoDex.Web.Cadastros.Projeto
{
	public partial class FrmCad_ProjetoOperacao
	{
		protected global::Ext.Net.BorderLayout layoutPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNome;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProjeto;

		protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Dev.UcProjetoUsuario cadProjetoUsuario;
	}
}

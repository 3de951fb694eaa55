namespace PelnoDex.Web.Cadastros.Pessoa.Tabelas
{
	public partial class FrmCad_PessoaFisicaGrauParentescoOperacao
	{
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
	}
}

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public partial class FrmCad_PessoaFisicaOperacao
	{
		protected global::Ext.Net.BorderLayout layoutPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPessoa;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPessoa;

		protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFisica cadPessoaFisica;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEndereco;

		protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaEndereco cadPessoaEndereco;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFone;

		protected global::PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa.UcCadPessoaFone cadPessoaFone;
	}
}

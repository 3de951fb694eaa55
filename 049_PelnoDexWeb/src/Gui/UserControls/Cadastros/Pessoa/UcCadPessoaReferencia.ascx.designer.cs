namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
	public partial class UcCadPessoaReferencia
	{
		public PelnoDex.Web.Gui.UserControls.Generic.UcCadGridUnpersistent entityDependenciesGrid;

		protected Ext.Net.CompositeField cpfPessoaReferencia;

		protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoaReferencia;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaReferenciaNome;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

		protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtObservacao;
	}
}

namespace PelnoDex.Web.Cadastros.PDV
{
	public partial class FrmEnviarCargaOperacao
	{
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkProdutos;

		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkClientes;

		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkConfiguracoes;

		protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnConfirmar;

		protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnVoltar;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelBalanca;
	}
}

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
	public partial class FrmCad_PostoCombustivelBombaBicoOperacao
	{
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

		protected global::Ext.Net.CompositeField CompositeField1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTanque;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTanqueDescricao;

		protected global::Ext.Net.CompositeField CompositeField2;

		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBomba;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBombaDescricao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBico;
	}
}

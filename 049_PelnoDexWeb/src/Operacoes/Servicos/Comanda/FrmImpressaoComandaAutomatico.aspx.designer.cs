namespace PelnoDex.Web.Operacoes.Servicos.Comanda
{
	public partial class FrmImpressaoComandaAutomatico
	{
		protected global::Ext.Net.BorderLayout BorderLayout1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
		protected global::Ext.Net.Toolbar Toolbar1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
		protected global::Ext.Net.CompositeField CompositeField1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImpressaoComandaAutomatico;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroTentativas;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTimeout;
	}
}

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber
{
	public partial class FrmDetalhesVenda
	{
		protected global::Ext.Net.Viewport Viewport1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel19;

		protected global::Ext.Net.Toolbar Toolbar3;

		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoPrimaryKey;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenVendaPrimaryKey;

		protected global::Ext.Net.BorderLayout BorderLayout1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;

		protected global::Ext.Net.ColumnLayout ColumnLayout3;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;

		protected global::Ext.Net.CompositeField cpfVendedor;

		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorTotalBruto;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodAtendimento;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel14;

		protected global::Ext.Net.CompositeField cpfCliente;

		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorTotalDesconto;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodPreVenda;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;

		protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataEmissao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorTotalLiquido;

		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodVenda;

		protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutos;

		public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
		{
			get
			{
				return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
			}
		}
	}
}

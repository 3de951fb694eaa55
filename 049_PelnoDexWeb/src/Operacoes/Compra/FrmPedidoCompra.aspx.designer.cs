namespace PelnoDex.Web.Operacoes.Compra {

	public partial class FrmPedidoCompra {

		protected global::Ext.Net.BorderLayout layoutPrincipal1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

		protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;

		public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master {
			get {
				return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)(base.Master));
			}
		}
	}
}

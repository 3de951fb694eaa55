namespace PelnoDex.Web.Gui.UserControls.Generic
{
	public partial class UcGenericEntityList
	{
		protected global::Ext.Net.BorderLayout layoutPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

		public global::PelnoDex.Web.UI.Entity.Controls.PGridPanel gridPanel;

		public global::Ext.Net.GridView GridView;

		public global::Ext.Net.Store Store;

		public global::Ext.Net.RowSelectionModel rowSelModel;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCommandList;
	}
}

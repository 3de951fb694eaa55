namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages
{
	public partial class WMContaReceberConsulta
	{
		protected global::System.Web.UI.WebControls.ContentPlaceHolder contentHeadGenerico;
		public global::Ext.Net.BorderLayout layoutPrincipal1;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;
		public global::PelnoDex.Web.UI.Entity.Controls.PWindow windowIncluirSpc;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
		public global::Ext.Net.Toolbar WindowToolbar;
		public global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarIncluirSPC;
		public global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarIncluirSPC;
		public global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInclusaoSPC;
		public global::PelnoDex.Web.UI.Entity.Controls.PWindow windowPrevisao;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
		public global::Ext.Net.Toolbar Toolbar1;
		public global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarPrevisao;
		public global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarPrevisao;
		public global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrevisao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PWindow winRecebimentoOrigem;
		public global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;
		public global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenCriteriaEncrypt;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProduto;
		protected global::System.Web.UI.WebControls.ContentPlaceHolder contentHolderProduto;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel panelInformacoes;
		public global::Ext.Net.ColumnLayout ColumnLayout1;
		public global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVencidas;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblRecebido;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblJuros;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionado;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblJurosSelecionado;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVencer;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEmitidas;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblMulta;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionadoAberto;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalSelecionadoAbertoComJuros;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVenceHoje;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEmAberto;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblTotalCJuros;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblLimite;
		public global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblLimiteDisponivel;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelOutrasContasReceber;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblDocumento1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblDocumento2;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblDocumento3;
		public global::System.Web.UI.WebControls.ContentPlaceHolder contentContasReceber;
	}
}

namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
	public partial class FrmValeCredito
	{
		protected global::Ext.Net.BorderLayout layoutPrincipal1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoOperacao;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

		protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
	}
}

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
	public partial class FrmBackupDetalhar
	{
		protected global::Ext.Net.BorderLayout layoutPrincipal1;

		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

		protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridBackup;
	}
}

namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmBackupLog
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridBackupLog;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
    }
}

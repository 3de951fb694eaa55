namespace PelnoDex.Web.Operacoes.Servicos.Backup
{
    public partial class FrmUploadDetalhar
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridUpload;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
    }
}

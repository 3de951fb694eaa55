namespace PelnoDex.Web.Operacoes.Email
{
    public partial class FrmAnexo
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaAnexo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenAnexoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEmailPrimaryKey;
    }
}

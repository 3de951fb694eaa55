namespace PelnoDex.Web.Operacoes.Email
{
    public partial class FrmEmail
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow winAnexo;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaAnexo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridAnexoHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEmailPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaEmail;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenEmailPreFilters;
    }
}

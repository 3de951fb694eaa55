namespace PelnoDex.Web.Cadastros.EFD
{
    public partial class FrmCad_ReclassificacaoFiscal
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsulta;
    }
}

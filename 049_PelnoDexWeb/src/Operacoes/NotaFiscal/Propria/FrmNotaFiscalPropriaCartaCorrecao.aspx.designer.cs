namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaCartaCorrecao
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

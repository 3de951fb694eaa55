namespace PelnoDex.Web.Operacoes.FaturamentoReceber
{
    public partial class FrmOperacaoRealizarFaturamentoReceber
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGenerico;

        protected global::Ext.Net.Toolbar toolBarButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreVenda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabPreVenda;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlFaturamento;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

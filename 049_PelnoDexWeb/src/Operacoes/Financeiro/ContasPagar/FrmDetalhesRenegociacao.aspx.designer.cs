namespace PelnoDex.Web.Operacoes.Financeiro.ContasPagar
{
    public partial class FrmDetalhesRenegociacao
    {
        protected global::Ext.Net.Viewport viewPort1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelDetalhes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.ColumnLayout ColumnLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlParcelasRenegociadas;

        protected global::Ext.Net.Toolbar toolBarPesquisa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridParcelasRenegociadasHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridParcelasRenegociadas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlParcelasGeradas;

        protected global::Ext.Net.Toolbar toolBar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridParcelasGeradasHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel9;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridParcelasGeradas;
    }
}

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmCompraNaoFiscalExportarEtiqueta
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCompraNaoFiscalPrimaryKey;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImprimirQuantidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkUtilizarUnidadeTributavel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkUtilizarAlteracaoPreco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.TabPanel tabPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEtiquetasProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridCompraNaoFiscalItemsHiddenPreFilters;

        protected global::Ext.Net.BorderLayout BorderLayout2;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridCompraNaoFiscalItems;
    }
}

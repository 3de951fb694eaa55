namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcProdutoSaneamentoPorDescricaoCalreLia
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFiscalFornecedorPrimaryKey;

        protected global::Ext.Net.BorderLayout LayoutPrincipal;

        protected global::Ext.Net.Panel panelNorth;

        protected global::Ext.Net.Panel panelExcecao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel labelExcecao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelLeft;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUcConsultaProdutosPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta ucConsultaProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton buttonBuscaPorEan;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton buttonApagarRegraCalreLia;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRight;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelConsultaCalreLiaPorDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUcConsultaCalreLiaPorDescricaoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta ucConsultaCalreLiaPorDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton buttonAplicarRegraSelecionada;
    }
}

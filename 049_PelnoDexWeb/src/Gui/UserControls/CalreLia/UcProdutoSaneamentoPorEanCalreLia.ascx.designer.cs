namespace PelnoDex.Web.Gui.UserControls.CalreLia
{
    public partial class UcProdutoSaneamentoPorEanCalreLia
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCalreLiaSaneamentoFiscalPrimaryKey;

        protected global::Ext.Net.BorderLayout LayoutPrincipal;

        protected global::Ext.Net.Panel panelNorth;

        protected global::Ext.Net.Panel panelExcecao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel labelExcecao;

        protected global::Ext.Net.Panel panelIniciarSaneamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton buttonIniciarSaneamento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelLeft;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUcConsultaProdutosPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta ucConsultaProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelButtons;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAdicionar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAdicionarTodos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnRemover;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnRemoverTodos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelRight;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenUcConsultaSaneamentoItemsPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta ucConsultaSaneamentoItems;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnBuscarRegras;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnSanear;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnFechar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelInformacoes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEmbalagensSelecionadas;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblPendentes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblEncontrados;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblNaoEncontrados;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblSaneados;
    }
}

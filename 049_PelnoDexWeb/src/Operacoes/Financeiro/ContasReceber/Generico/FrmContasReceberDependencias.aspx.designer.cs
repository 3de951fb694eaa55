namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Generico
{
    public partial class FrmContasReceberDependencias
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlVendaInfo;

        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lblVenda;

        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lvlTotalVenda;

        protected PelnoDex.Web.UI.Entity.Controls.PDynamicLabel lvlDataVenda;

        protected PelnoDex.Web.UI.Entity.Controls.PPanel pnlGrid;

        protected PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoPrimaryKey;

        protected PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;

        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridProdutos;
    }
}

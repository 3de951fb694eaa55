namespace PelnoDex.Web.Widget.Produto
{
    public partial class Widget_EmbalagemInfo
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::Ext.Net.Panel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEan;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblUnidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblPrecoCompra;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEstoqueInicial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblFornecedor;
    }
}

namespace PelnoDex.Web.Cadastros.Balanca
{
    public partial class FrmCad_DepartamentoProduto
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel19;
        protected global::Ext.Net.Toolbar Toolbar3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoBalanca;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiasValidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbProdutoPorUnidade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLinhaReceita1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLinhaReceita2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLinhaReceita3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLinhaReceita4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLinhaReceita5;
    }
}

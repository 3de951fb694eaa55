namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_ImpressoraComandaProduto
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel19;

        protected global::Ext.Net.Toolbar Toolbar3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblImpressora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;

        protected global::Ext.Net.Toolbar toolBarPesquisa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;

        protected global::Ext.Net.Menu menuAcoes;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutos;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarProduto;

        protected global::Ext.Net.CompositeField CompositeField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsRespeitarPontoVenda;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

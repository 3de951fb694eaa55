namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalDevolucao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipalNorth;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlColuna1;
        protected global::Ext.Net.CompositeField CpfCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::Ext.Net.CompositeField CpfVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlColuna2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodAtendimento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlColuna3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataCondicional;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataRetorno;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipalCenter;
        protected global::Ext.Net.TabPanel tabPanelGrids;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGridDevolucoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenDevolucoesMovimentacaoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenDevolucoesDetalharPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridDevolucoesHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayoutDevolucoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlToolDevolucoes;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDetalhar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnMovimentacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridDevolucoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlGridProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenCondicionalPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutosHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlInfosEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCep;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComplemento;
        protected global::Ext.Net.CompositeField cpfBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBairroDescricao;
        protected global::Ext.Net.CompositeField cpfMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMunicipioNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;
    }
}

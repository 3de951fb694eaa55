namespace PelnoDex.Web.Operacoes.RetirarItem
{
    public partial class FrmRetirarItemOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowConcluir;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConcluirFiscal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConcluirNaoFiscal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox cbxContinuarLancando;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblContinuarLancand;
        protected global::Ext.Net.CompositeField CpfProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlHeader;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenRetirarItemControlePrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenRetirarOperacaoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenClientePrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCliente;
        protected global::Ext.Net.CompositeField CpfCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridProdutoHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta gridProduto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlOperacaoRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridOperacaoRetiradaHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlToolOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnOperacaoAcoes;
        protected global::Ext.Net.Menu menuOperacaoAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnRetirarOperacaoDetalhar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnRetirarOperacaoDetalharTodos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnRetirarOperacaoNfe;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnRetirarOperacaoCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnRetirarOperacaoComprovante;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridOperacaoRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRetirado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridRetiradoHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlToolRetirada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnRetiradoAcoes;
        protected global::Ext.Net.Menu menuRetiradaAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnCancelarProdutoRetirado;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridRetirado;
    }
}

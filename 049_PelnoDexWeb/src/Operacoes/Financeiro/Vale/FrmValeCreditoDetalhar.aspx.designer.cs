namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
    public partial class FrmValeCreditoDetalhar
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;
        protected global::Ext.Net.Toolbar toolbarDetalhar;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;
        protected global::Ext.Net.ColumnLayout ColumnLayout2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlEsquerda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblControle;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtHora;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVenda;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbOperacaoOrigem;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoaOrigem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaOrigemDescricao;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoaDestino;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDestinoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorVale;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorOrigem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorRestante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridMovimentacaoHiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlDireita;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridMovimentacao;
    }
}

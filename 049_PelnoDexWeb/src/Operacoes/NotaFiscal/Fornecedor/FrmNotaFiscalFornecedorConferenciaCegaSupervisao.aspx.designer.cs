namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorConferenciaCegaSupervisao
    {
        protected global::Ext.Net.Viewport Viewport1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanelPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAceitar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnRejeitar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.ColumnLayout ColumnLayout2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenNotaFornecedorConferenciaPrimaryKey;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtModelo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModeloDescricao;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChaveFornecedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodConferencia;

        protected global::Ext.Net.CompositeField CompositeField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioOperacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioOperacaoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataOperacao;

        protected global::Ext.Net.TabPanel tabPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;

        protected global::Ext.Net.ColumnLayout ColumnLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridNotaFiscalItems;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridNotaFiscalItemsHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridConferenciaItems;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridConferenciaItemsHiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel10;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
    }
}

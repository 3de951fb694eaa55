namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDAjustesM110M510Operacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenM110M510PrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenM115M515PrimaryKey;
        protected global::Ext.Net.BorderLayout border;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBaseCalculo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricaoOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtInformacaoComplementar;
        protected global::Ext.Net.DisplayField displayField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPorcentagemPis;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstPis;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstPisDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorPis;
        protected global::Ext.Net.DisplayField displayField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPorcentagemCofins;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCstCofins;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCstCofinsDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorCofins;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::Ext.Net.RadioGroup RadioGroup1;
        protected global::Ext.Net.Radio rdReducao;
        protected global::Ext.Net.Radio rdAcrescimo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoAjuste;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricaoAjuste;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel17;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden GridM115M515HiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
        protected global::Ext.Net.Toolbar toolBarPesquisa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
        protected global::Ext.Net.Menu menuAcoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnDetalharM115M515;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridM115M515;
    }
}

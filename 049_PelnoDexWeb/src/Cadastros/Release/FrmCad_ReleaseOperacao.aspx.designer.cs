namespace PelnoDex.Web.Cadastros.Release
{
    public partial class FrmCad_ReleaseOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowChange;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarChange;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenChangeLogPrimaryKey;
        protected global::Ext.Net.CompositeField compositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtSolicitacaoMudanca;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSolicitacaoMudancaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtChangeLogText;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowBuild;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
        protected global::Ext.Net.Toolbar Toolbar2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarBuild;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarBuild;
        protected global::Ext.Net.CompositeField compositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBuild;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBuildDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;
        protected global::Ext.Net.CompositeField cpfProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVersao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::Ext.Net.FileUploadField fileUpload;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenReleasePrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlChangeLogs;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridChangeLogsHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridChange;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelValores;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIncluirChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEditarChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnExcluirChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnDetalharChangeLog;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAdicionarBuild;
    }
}

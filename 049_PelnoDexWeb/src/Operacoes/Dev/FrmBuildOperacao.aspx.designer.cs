namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmBuildOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowAlterarEstado;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAlterarEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAlterarEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenMensagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.CompositeField cpfProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVersao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridSolicitacoes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridSolicitacoesHiddenPreFilters;
        protected global::Ext.Net.Menu gridSolicitacoesContextMenu;
        protected global::Ext.Net.Panel panelButtons;
        protected global::Ext.Net.Panel Panel2;
        protected global::Ext.Net.Panel Panel3;
        protected global::Ext.Net.Button btnAdd;
        protected global::Ext.Net.Button btnAddAll;
        protected global::Ext.Net.Button btnRemove;
        protected global::Ext.Net.Button btnRemoveAll;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridSolicitacoesSelecionadas;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridSolicitacoesSelecionadasHiddenPreFilters;
        protected global::Ext.Net.Menu gridSolicitacoesSelecionadasContextMenu;
    }
}

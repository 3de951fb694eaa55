namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmPreSolicitacaoMudancaOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnExibirAnexos;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoDescricao;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuarioSolicitante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioSolicitanteDescricao;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbModulo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFuncao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPreSolicitacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPreSolicitacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFinalizacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraFinalizacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridPreSolicitacaoHistorico;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridPreSolicitacaoHistoricoHiddenPreFilters;
        protected global::Ext.Net.Menu gridPreSolicitacaoHistoricoContextMenu;
        protected global::Ext.Net.MenuItem menuAnexar;
        protected global::Ext.Net.MenuItem menuExibirAnexos;
    }
}

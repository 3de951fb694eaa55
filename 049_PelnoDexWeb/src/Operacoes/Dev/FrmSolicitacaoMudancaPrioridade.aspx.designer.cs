namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmSolicitacaoMudancaPrioridade
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAtualizar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrioridade;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProjeto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProjetoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbTipo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbEstado;
        protected global::Ext.Net.Portal Portal1;
        protected global::Ext.Net.PortalColumn PortalColumn1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowAlterarEstado;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAlterarEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAlterarEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenMensagem;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPrevisao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::Ext.Net.Menu portalContextMenu;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

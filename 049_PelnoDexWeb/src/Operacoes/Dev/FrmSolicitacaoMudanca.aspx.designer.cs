namespace PelnoDex.Web.Operacoes.Dev {

    public partial class FrmSolicitacaoMudanca {

        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowAlterarEstado;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarAlterarEstado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarAlterarEstado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEstado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenMensagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataPrevisao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTimeBox txtHoraPrevisao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowFinalizar;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarFinalizar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarFinalizar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacaoFinalizar;
    }
}

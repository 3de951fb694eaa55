namespace PelnoDex.Web.Operacoes.Dev
{
    public partial class FrmBuild
    {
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

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}

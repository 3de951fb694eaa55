namespace PelnoDex.Web.Operacoes.Seguranca
{
    public partial class FrmUsuarioAlterarSenha
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtUsuario;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaAntiga;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenhaNova;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtConfirmarSenha;
    }
}

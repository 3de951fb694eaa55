namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmAberturaRegistradora
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAbrir;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnRegistradoraSearchComplete;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorAbertura;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
    }
}

namespace PelnoDex.Web.Gui.UserControls.Sistema
{
    public partial class UcEnvioEmail
    {
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar toolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFrom;
        protected global::Ext.Net.CompositeField cpfPessoa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarPessoa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarPessoaTodas;
        protected global::Ext.Net.CompositeField cpfContato;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContato;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContatoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarContato;
        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnAdicionarContatoTodos;
        protected global::Ext.Net.FileUploadField uploadField;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSubject;
        protected global::Ext.Net.GridPanel gridEmail;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCorpo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHtmlEditor htmlEditor;
    }
}

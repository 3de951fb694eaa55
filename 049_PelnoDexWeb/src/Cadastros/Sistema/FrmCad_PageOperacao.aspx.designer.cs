namespace PelnoDex.Web.Cadastros.Sistema
{
    public partial class FrmCad_PageOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUrl;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtSearchConfig;
    }
}

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_COFINSOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkTributada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkLucroPresumido;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkEntrada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkSimplesNacional;
    }
}

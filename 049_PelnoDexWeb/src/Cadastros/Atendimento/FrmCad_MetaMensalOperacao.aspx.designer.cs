namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_MetaMensalOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMes;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAno;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
    }
}

namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_PontoVendaOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEnderecoIP;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtImpressora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtImpressoraDescricao;
    }
}

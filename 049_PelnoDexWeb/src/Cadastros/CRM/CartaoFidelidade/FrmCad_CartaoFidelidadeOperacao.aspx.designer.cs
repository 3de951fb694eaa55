namespace PelnoDex.Web.Cadastros.CRM.CartaoFidelidade
{
    public partial class FrmCad_CartaoFidelidadeOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDiaVencimento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox ckbAtivo;
    }
}

namespace PelnoDex.Web.Cadastros.CentralCredito
{
    public partial class FrmCad_ServicoCentralCreditoOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlServico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPreco;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkInativo;
    }
}

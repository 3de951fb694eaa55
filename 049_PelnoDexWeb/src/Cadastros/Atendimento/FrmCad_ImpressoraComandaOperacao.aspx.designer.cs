namespace PelnoDex.Web.Cadastros.Atendimento
{
    public partial class FrmCad_ImpressoraComandaOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbImpressora;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsAutomatica;
    }
}

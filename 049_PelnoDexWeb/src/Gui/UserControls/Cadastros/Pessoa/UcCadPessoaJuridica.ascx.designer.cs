namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public partial class UcCadPessoaJuridica
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenEntityPrimaryKey;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigoPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInclusao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAlteracao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtUsuarioAlteracao;

        public global::PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCNPJ;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSituacaoReceita;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRazao;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFantasia;

        public global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbIndicadorIE;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIE;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIM;

        public global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSuframa;

        public global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataFundacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtIdEstrangeiro;

        public global::PelnoDex.Web.UI.Entity.Controls.PWindow winConfirmarPesquisa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlConfirmacao;

        public global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarPesquisa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarPesquisa;
    }
}

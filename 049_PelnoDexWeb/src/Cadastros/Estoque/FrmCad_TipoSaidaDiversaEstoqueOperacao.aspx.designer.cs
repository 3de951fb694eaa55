namespace PelnoDex.Web.Cadastros.Estoque
{
    public partial class FrmCad_TipoSaidaDiversaEstoqueOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegraTributaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegraTributariaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipoEntradaDiversaEstoque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoEntradaDiversaEstoqueDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsSupervisionado;
    }
}

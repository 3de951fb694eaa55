namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCentroCustoSubGrupoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtGrupo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescGrupo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
    }
}

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoGrupoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComissao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsGourmet;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataAlteracao;
    }
}

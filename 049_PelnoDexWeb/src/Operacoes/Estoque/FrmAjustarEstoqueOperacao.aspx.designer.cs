namespace PelnoDex.Web.Operacoes.Estoque
{
    public partial class FrmAjustarEstoqueOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblProduto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblProdutoEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblEstoqueAtual;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstoqueCorreto;
    }
}

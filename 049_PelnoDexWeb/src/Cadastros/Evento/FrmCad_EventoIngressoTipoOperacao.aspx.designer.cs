namespace PelnoDex.Web.Cadastros.Evento
{
    public partial class FrmCad_EventoIngressoTipoOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;

        protected global::Ext.Net.CompositeField CompositeField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtProdutoEmbalagemDescricao;
    }
}

namespace PelnoDex.Web.Operacoes.FormacaoPreco
{
    public partial class FrmCompraNaoFiscalFormacaoPreco
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.UcLayoutItemHolder ucLayoutItemHolder;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroPedido;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFornecedor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFornecedorDescricao;

        public new WMFormacaoPrecoOperacao Master
        {
            get
            {
                return ((WMFormacaoPrecoOperacao)(base.Master));
            }
        }
    }
}

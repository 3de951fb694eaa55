namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmTransferenciaContaBancariaParaContaBancaria
    {
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;
        protected Ext.Net.CompositeField CompositeField1;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancariaOrigem;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaOrigemDescricao;
        protected Ext.Net.CompositeField CompositeField2;
        protected PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancariaDestino;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDestinoDescricao;
        protected PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;
        protected PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}

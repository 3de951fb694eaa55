namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmTransferenciaContaBancariaParaTesouraria
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
    }
}

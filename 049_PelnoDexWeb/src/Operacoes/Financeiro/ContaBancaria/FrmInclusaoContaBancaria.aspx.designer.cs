namespace PelnoDex.Web.Operacoes.Financeiro.ContaBancaria
{
    public partial class FrmInclusaoContaBancaria
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel formPanel;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValor;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumeroDocumento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PCheckBox chkImprimirRecibo;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

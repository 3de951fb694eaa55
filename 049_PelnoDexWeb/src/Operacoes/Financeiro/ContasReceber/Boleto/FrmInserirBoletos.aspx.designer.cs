namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Boleto
{
    public partial class FrmInserirBoletos
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.CompositeField cpfCedente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCedente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCedenteName;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelBoletoParcela;

        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcBoletoParcelaReceber GridBoletoParcelasReceber;

        protected global::Ext.Net.Panel pnlBoleto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLeft;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferenciaParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRight;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoesParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAlterar;
    }
}

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Duplicata
{
    public partial class FrmInserirDuplicatas
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel Panel3;

        protected global::PelnoDex.Web.Gui.UserControls.Operacoes.Financeiro.UcDuplicataParcelaReceber GridDuplicataParcelasReceber;

        protected global::Ext.Net.Panel pnlDuplicata;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLeft;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataVencimento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtReferenciaParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlRight;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoesParcela;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAlterar;
    }
}

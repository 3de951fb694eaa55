namespace PelnoDex.Web.Operacoes.Financeiro.Registradora
{
    public partial class FrmEncerramentoRegistradora
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtAberturaEncerramento;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtAberturaEncerramentoDescricao;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;

        protected global::Ext.Net.CompositeField CompositeField7;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDinheiro;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDinheiroCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDinheiroDiferenca;

        protected global::Ext.Net.CompositeField CompositeField8;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartaoCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCartaoDiferenca;

        protected global::Ext.Net.CompositeField CompositeField6;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDuplicata;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDuplicataCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDuplicataDiferenca;

        protected global::Ext.Net.CompositeField CompositeField9;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCheque;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChequeCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtChequeDiferenca;

        protected global::Ext.Net.CompositeField CompositeField10;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBoleto;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBoletoCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBoletoDiferenca;

        protected global::Ext.Net.CompositeField CompositeField11;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCredito;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCreditoCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCreditoDiferenca;

        protected global::Ext.Net.CompositeField CompositeField12;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVale;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValeCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValeDiferenca;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPix;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPixCalculado;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPixDiferenca;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSenha;
    }
}

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Cheque
{
    public partial class FrmChequeSituacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarOperacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarOperacao;
        protected global::Ext.Net.CompositeField cpfTipoSituacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipoSituacao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoSituacaoDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataDevolucao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblValor;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCentroCusto;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCentroCustoDescricao;
        protected global::Ext.Net.CompositeField CompositeField3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtRegistradora;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtRegistradoraDescricao;
        protected global::Ext.Net.CompositeField CompositeField4;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTesouraria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTesourariaDescricao;
        protected global::Ext.Net.CompositeField CompositeField5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtContaBancaria;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtContaBancariaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacao;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenChequePrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenChequeSituacaoPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmContratoCalsalioLancar
    {
        protected global::Ext.Net.BorderLayout BorderLayout1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::Ext.Net.BorderLayout BorderLayout2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::Ext.Net.CompositeField CompositeField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;

        protected global::Ext.Net.DisplayField DisplayField1;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFormaPagamentoImplantacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoImplantacaoDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtVencimentoImplantacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelasImplantacao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorImplantacao;

        protected global::Ext.Net.DisplayField DisplayField2;

        protected global::Ext.Net.CompositeField CompositeField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtFormaPagamentoMensalidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFormaPagamentoMensalidadeDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtVencimentoMensalidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtParcelasMensalidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtValorMensalidade;

        protected global::Ext.Net.DisplayField DisplayField3;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtHardDriveSerial;

        protected global::Ext.Net.DisplayField DisplayField5;

        protected global::Ext.Net.CompositeField CompositeField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnGerarContrato;

        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnVoltar;

        protected global::Ext.Net.DisplayField DisplayField4;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlModulos;
    }
}

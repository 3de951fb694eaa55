namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmContratoCalsalioOperacao
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PanelTitulo;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;

        protected global::Ext.Net.CompositeField CompositeField5;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtHardDriveSerial;

        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtVencimentoMensalidade;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlModulos;
    }
}

namespace PelnoDex.Web.Cadastros.CRM
{
    public partial class FrmCad_ConvenioOperacao
    {
        protected global::Ext.Net.BorderLayout layoutPrincipal;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTabPanel tabConvenio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlTabelaPreco;
        protected global::Ext.Net.CompositeField CompositeField1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCliente;
        protected global::PelnoDex.Web.Gui.UserControls.Cadastros.CRM.UcCadConvenioCliente cadConvenioCliente;
    }
}

namespace PelnoDex.Web.Operacoes.Atendimento
{
    public partial class FrmCondicionalConfirmacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenAtendimentoPrimaryKey;
        protected global::Ext.Net.CompositeField CpfCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCliente;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtClienteDescricao;
        protected global::Ext.Net.CompositeField CpfVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtVendedor;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtVendedorDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodAtendimento;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEstado;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataCondicional;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataRetorno;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridAtendimentoHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridProdutos;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTriggerField txtCep;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEndereco;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtNumero;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtComplemento;
        protected global::Ext.Net.CompositeField cpfBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtBairro;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtBairroDescricao;
        protected global::Ext.Net.CompositeField cpfMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtMunicipio;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMunicipioNome;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFone;

        public new global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((global::PelnoDex.Web.Gui.Master.Pages.WMGenericBase)(base.Master));
            }
        }
    }
}

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
    public partial class FrmCad_PostoCombustivelBombaOperacao
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected global::Ext.Net.Toolbar WindowToolbar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarLacre;
        protected global::Ext.Net.ColumnLayout ColumnLayout3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLacrePrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtcPostoBombaLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
        protected global::Ext.Net.Toolbar Toolbar1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
        protected global::Ext.Net.ColumnLayout ColumnLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel3;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCodigo;
        protected global::Ext.Net.CompositeField CompositeField2;
        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtDescricao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtFabricante;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenBombaPrimaryKey;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtModelo;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtSerie;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtMedicao;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
        protected global::Ext.Net.TabPanel tabPanel;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlLacres;
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridLacresHiddenPreFilters;
        protected global::Ext.Net.BorderLayout BorderLayout1;
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelValores;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIncluirLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnEditarLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnExcluirLacre;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnDetalharLacre;
    }
}

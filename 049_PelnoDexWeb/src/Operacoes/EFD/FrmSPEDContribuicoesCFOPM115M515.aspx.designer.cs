namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmSPEDContribuicoesCFOPM115M515
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowCfop;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel12;

        protected global::Ext.Net.Toolbar WindowToolbar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarCfop;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarCfop;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel13;

        protected global::Ext.Net.CompositeField CompositeField1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtEmpresa;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtEmpresaDescricao;

        protected global::Ext.Net.CompositeField CompositeField2;

        protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtCfop;

        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtCfopDescricao;

        protected global::Ext.Net.BorderLayout layoutPrincipal1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;

        protected global::Ext.Net.Toolbar Toolbar1;

        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;
    }
}

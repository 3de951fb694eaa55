namespace PelnoDex.Web.Operacoes.BI
{
    public partial class FrmCubeViewer
    {
        protected global::Ext.Net.Image Image1;

        protected global::Ext.Net.Label Label1;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager scriptManagerGenerico;

        protected global::Ext.Net.ResourceManager resourceManagerGenerico;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbExportFormat;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnSalvar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PComboBox cmbAnalise;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnSalvarAnalise;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnExcluirAnalise;

        protected global::PelnoDex.Web.UI.Entity.Controls.PSmallButton btnProcessar;

        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTitulo;

        protected global::DevExpress.Web.ASPxPivotGrid.Export.ASPxPivotGridExporter pivotExporter;

        protected global::DevExpress.Web.ASPxPivotGrid.ASPxPivotCustomizationControl pivotCustomization;

        protected global::DevExpress.Web.ASPxPivotGrid.ASPxPivotGrid pivotGrid;
    }
}

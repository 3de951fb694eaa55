namespace PelnoDex.Web.Sistema.Calculadora
{
    public partial class FrmCalculadoraDias
    {
        protected global::Ext.Net.Viewport Viewport1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlNorte;
        protected global::Ext.Net.ColumnLayout columnLayout;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCalcular;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInicial;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeDias;
        protected global::Ext.Net.RadioGroup rdoOperacao;
        protected global::Ext.Net.Radio rdoAdicionar;
        protected global::Ext.Net.Radio rdoSubtrair;
        protected global::PelnoDex.Web.UI.Entity.Controls.PFormButton btnLocalizarData;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlResult;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel LblDataLocalizada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PDisplayField displayInferior;
        protected global::PelnoDex.Web.UI.Entity.Controls.PLabel LblDiaLocalizada;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlCalendar;
        protected global::Ext.Net.DatePicker windowCalendario;
    }
}

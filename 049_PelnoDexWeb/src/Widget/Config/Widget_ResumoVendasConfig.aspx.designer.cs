namespace PelnoDex.Web.Widget.Config
{
    public partial class Widget_ResumoVendasConfig
    {
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenWidgetId;
        protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtQuantidadeDias;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
        protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
    }
}


/*
 * Holds widget settings; QuantidadeDias defaults to five.
 */
namespace PelnoDex.Web.Widget.Home
{
    public class Widget_ResumoVendasConfigJson : IWidgetConfigJson
    {
        #region Propriedades

        public int QuantidadeDias { get; set; } = 5;

        #endregion
    }
}

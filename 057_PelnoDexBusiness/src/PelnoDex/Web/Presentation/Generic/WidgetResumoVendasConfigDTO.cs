namespace PelnoDex.Web.Presentation.Generic
{
    /// <summary>
    /// The sales summary widget's settings, kept as JSON in the user's widget config row.
    /// </summary>
    public class WidgetResumoVendasConfigDTO
    {
        public int QuantidadeDias { get; set; }
    }
}

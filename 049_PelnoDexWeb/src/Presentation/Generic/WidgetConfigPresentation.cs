/*
 * Pairs a widget name with its configuration held as a JSON string.
 */
namespace PelnoDex.Web.Presentation.Generic
{
    public class WidgetConfigPresentation
    {
        public string WidgetName { get; set; }
        public string ConfigJson { get; set; }
    }
}

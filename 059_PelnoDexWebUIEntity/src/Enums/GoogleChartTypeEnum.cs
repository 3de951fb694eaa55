/*
 * Chart types, each carrying a string in its Description attribute.
 */
using System.ComponentModel;

namespace PelnoDex.Web.UI.Entity.Enums
{
    public enum GoogleChartTypeEnum
    {
        [Description("corechart")]
        Barras
    }
}

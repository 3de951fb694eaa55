/*
 * Carries one pivot field's DevExpress area, included filter values and sort order as settable
 * properties.
 */
using DevExpress.XtraPivotGrid;

namespace PelnoDex.Web.Operacoes.BI
{
    public class PivotFieldJson
    {
        public PivotArea Area { get; set; }

        public object[] FiltersIncluded { get; set; }

        public PivotSortOrder Order { set; get; }
    }
}

// Stand-in for the DevExpress ASP.NET pivot grid's field: its name, caption, area, visibility, sort
// order, excluded filter values and formats, as the cube viewer sets and reads them.
using DevExpress.Utils;
using DevExpress.XtraPivotGrid;

namespace DevExpress.Web.ASPxPivotGrid
{
    public class PivotGridField
    {
        public string FieldName { get; set; }

        public string Caption { get; set; }

        public PivotArea Area { get; set; }

        public bool Visible { get; set; } = true;

        public PivotSortOrder SortOrder { get; set; }

        public PivotGridFieldOptions Options { get; } = new PivotGridFieldOptions();

        public PivotGridFieldFilterValues FilterValues { get; } = new PivotGridFieldFilterValues();

        public FormatInfo CellFormat { get; } = new FormatInfo();

        public FormatInfo ValueFormat { get; } = new FormatInfo();

        public DefaultBoolean UseNativeFormat { get; set; }
    }

    public class PivotGridFieldOptions
    {
        public bool ShowInCustomizationForm { get; set; } = true;
    }

    public class PivotGridFieldFilterValues
    {
        /// <summary>
        /// The field's values left out by its filter.
        /// </summary>
        public object[] ValuesExcluded { get; set; }
    }
}

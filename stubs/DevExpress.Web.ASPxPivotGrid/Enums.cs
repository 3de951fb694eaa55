// Stand-in for the DevExpress pivot grid's enums and format settings (DevExpress.XtraPivotGrid,
// DevExpress.Utils), as the cube viewer sets and saves them.
namespace DevExpress.XtraPivotGrid
{
    public enum PivotArea
    {
        RowArea,
        ColumnArea,
        FilterArea,
        DataArea
    }

    public enum PivotSortOrder
    {
        Ascending,
        Descending
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean
    {
        Default,
        True,
        False
    }

    public enum FormatType
    {
        None,
        Custom
    }

    /// <summary>
    /// How a field's values or cells are formatted.
    /// </summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }
    }
}

namespace DevExpress.XtraPivotGrid.Data
{
    /// <summary>
    /// Stand-in for the check that the OLAP (MSOLAP) OLE DB provider is installed: OLE DB providers
    /// exist on Windows only, so under Mono it is never available.
    /// </summary>
    public static class OLAPMetaGetter
    {
        public static bool IsProviderAvailable => false;
    }
}

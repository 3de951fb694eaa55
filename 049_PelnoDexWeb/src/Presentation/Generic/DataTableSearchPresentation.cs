/*
 * Holds a table search request: search text, two ordering strings, an optional page number and a
 * page size.
 */
namespace PelnoDex.Web.Presentation.Generic
{
    public class DataTableSearchPresentation
    {
        public string SearchValue { get; set; }
        public string Order { get; set; }
        public string OrderBy { get; set; }
        public int? Page { get; set; }
        public int PageSize { get; set; }
    }
}

// Stand-in for Kendo.DynamicLinq's DataSourceRequest and DataSourceResult: the request a Kendo
// data source posts and the rows and total it reads back.
using System.Collections;

namespace Kendo.DynamicLinq
{
    public class DataSourceRequest
    {
    }

    public class DataSourceResult
    {
        public IEnumerable Data { get; set; }

        public int Total { get; set; }
    }
}

/*
 * Report prefilter values as a string-keyed dictionary of objects, adding nothing to Dictionary
 * itself.
 */
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Models.Report
{
    public class ReportPreFiltersModelView : Dictionary<string, object>
    {
        public ReportPreFiltersModelView() : base()
        {

        }
    }
}

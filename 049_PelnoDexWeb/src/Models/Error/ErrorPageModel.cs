/*
 * Data shown on an error page: exception details plus query, cookie, header and other information
 * as string maps; Query and Cookies are settable only inside the assembly.
 */
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.Models.Error
{
    public class ErrorPageModel
    {
        public IEnumerable<ExceptionDetails> ErrorDetails { get; set; }
        public Dictionary<string,string> Query { get; internal set; }
        public Dictionary<string,string> Cookies { get; internal set; }
        public Dictionary<string,string> Headers { get; set; }
        public Dictionary<string, string> Infos { get; set; }
    }
}

using System.Collections.Generic;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Presentation.Generic
{
    /// <summary>
    /// A page to open from a widget: its menu and the query string values to pass it.
    /// </summary>
    public class FormUrlDTO
    {
        public MenuVO MenuVO { get; set; }

        public Dictionary<string, string> QueryString { get; set; }
    }
}

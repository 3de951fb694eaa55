/*
 * A plain string-to-object dictionary that adds no members of its own.
 */
using Newtonsoft.Json;
using PelnoDex.Web.ViewModels.Widgets.Home;
using System.Collections.Generic;
using System.Web;

namespace PelnoDex.Web.ViewModels.Generic 
{
    public class AddTabParamentersViewModel : Dictionary<string, object>
    { 
    }
}

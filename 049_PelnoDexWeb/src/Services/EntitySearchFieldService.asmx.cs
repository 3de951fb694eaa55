using System.ComponentModel;
using System.Web;
using System.Web.Services;
using System.Data.OleDb;
using Ext.Net;
using System.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;

namespace PelnoDex.Web.Services
{
    /// <summary>
    /// Summary description for EntitySearchFieldService
    /// </summary>
     [WebService(Namespace = "http://tempuri.org/")]
     [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
     [System.ComponentModel.ToolboxItem(false)]
     [System.Web.Script.Services.ScriptService]
     public class EntitySearchFieldService : System.Web.Services.WebService
     {
     }
}

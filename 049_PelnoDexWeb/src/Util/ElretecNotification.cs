/*
 * Holds no state and defines only an empty parameterless constructor.
 */
using log4net;
using PelnoDex.Business.Cadastros.Sistema;
using System.Web;

namespace PelnoDex.Web.Util
{
    public class ElretecNotification
    {
        public ElretecNotification() { }
    }
}

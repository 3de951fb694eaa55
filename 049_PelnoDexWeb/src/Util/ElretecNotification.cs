using log4net;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Ponto;
using PelnoDex.Domain.Entities.Ponto;
using System.Web;

namespace PelnoDex.Web.Util
{
    /// <summary>
    /// This class holds no state or members; it defines only a parameterless constructor.
    /// </summary>
    public class ElretecNotification
    {
        public ElretecNotification() { }
    }
}

/*
 * Holds VUEAPP_SERVER_PORT, fixed at 8080, as its only member.
 */
using Veltatec.Business;
using PelnoDex.Domain;
using System.Security.Cryptography;
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Util
{
    public static class VueAppUtils
    {
        public const int VUEAPP_SERVER_PORT = 8080;
    }
}

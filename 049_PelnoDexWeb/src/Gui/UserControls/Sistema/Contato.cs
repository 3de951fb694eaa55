/*
 * Holds a contact's name and e-mail address as plain settable strings.
 */
using System.Web;
using System.Web.UI;

namespace PelnoDex.Web.Gui.UserControls.Sistema
{
    public class Contato
    {
        public string Nome { get; set; }
        public string Email { get; set; }

    }
}

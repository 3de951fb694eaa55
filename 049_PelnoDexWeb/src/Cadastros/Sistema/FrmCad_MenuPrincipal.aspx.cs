/*
 * Exposes the inherited master page retyped as WMCadastro, so page code reaches its members
 * without casting.
 */
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Cadastros.Sistema {
    public partial class FrmCad_MenuPrincipal : PelnoDex.Web.Gui.Web.Pages.WPCadastro {

        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; }
        }
    }
}

/*
 * Base for person detail grids: after the common page load, it gives the grid a new PessoaVO as
 * its parent instance.
 */
using System;
using PelnoDex.Web.UI.Entity.Controls.Grids.GridDetail;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;

namespace PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa
{
    public abstract class UcPessoaGridUnpersistentBaseControl : UcGridUnpersistentBaseControl
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            EntityGridUnpersistent.FatherEntityInstance = new PessoaVO();
        }
    }
}

/*
 * Code-behind for the laboratory edit form. Page load subscribes to the master's form-load event,
 * and that handler binds the code and description boxes to the laboratory entity's Id and
 * Descricao columns.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Farmacia;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Web.Cadastros.Farmacia
{
    public partial class FrmCad_FarmaciaLaboratorioOperacao : WPCadastroOperacao
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Subscribed after the base load runs, so the bindings below are set up only when the
            // master raises OnFrmLoad; args is left unchanged, so the master's default fill and
            // save apply.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Serves only as the object the binding lambdas refer to; nothing else here reads its
            // values.
            FarmaciaLaboratorioVO entityInstance = new FarmaciaLaboratorioVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

    }
}

/*
 * Edit form for CanalVendaVO. Each Page_Load subscribes to the master's form-load event, whose
 * handler binds the code and description boxes to Id and Descricao. The entity instance is used
 * here only inside the binding lambdas.
 */
using PelnoDex.Domain.Entities.Cadastro.CRM;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;


namespace PelnoDex.Web.Cadastros.CRM
{
    public partial class FrmCad_CanalVendaOperacao : Web.Gui.Web.Pages.WPCadastroOperacao
    {
        public new Gui.Master.Pages.WMCadastroOperacao Master
        {
            get
            {
                return (Gui.Master.Pages.WMCadastroOperacao)Page.Master;
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var entityInstance = new CanalVendaVO();
            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }
    }
}

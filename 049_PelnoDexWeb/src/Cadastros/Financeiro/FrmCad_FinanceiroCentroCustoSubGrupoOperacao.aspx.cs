/*
 * Edit form for a cost-center subgroup that binds its code, group and description fields to a
 * fresh FinanceiroCentroCustoSubGrupoVO once the master raises its form-load event. The group
 * field is a search field tied to the group registration page, and it can only be edited while a
 * new record is being included.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.UI.Entity.Extensions;
using Ext.Net;
using Veltatec.Domain.Contracts.Contracts;



namespace PelnoDex.Web.Cadastros.Financeiro
{
    public partial class FrmCad_FinanceiroCentroCustoSubGrupoOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Field binding waits for the master's form-load event, because that event supplies
            // the operation type that the handler needs to decide whether the group field stays
            // editable.
            this.Master.OnFrmLoad     += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);

        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            FinanceiroCentroCustoSubGrupoVO entityInstance = new FinanceiroCentroCustoSubGrupoVO();

            // For every operation other than Incluir the group is locked, so an existing subgroup
            // can never be moved to a different group from this form.
            if (args.Operation != PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir)
            {
                txtGrupo.Disabled = true;
            }

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtGrupo.SetDataColumn(() => entityInstance.CentroCustoGrupo);
            // txtDescGrupo shows the text of the selected group, and ConsultaUrl is the page
            // opened to pick a group.
            txtGrupo.DefaultTextControl = txtDescGrupo;
            txtGrupo.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoGrupo.aspx";
            // Trigger clicks and special keys both go to shared handlers in UserControlsExtension,
            // so the lookup behaves like the other search fields.
            txtGrupo.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
            txtGrupo.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        public new PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return ((PelnoDex.Web.Gui.Master.Pages.WMCadastroOperacao)base.Master); }
        }
    }
}

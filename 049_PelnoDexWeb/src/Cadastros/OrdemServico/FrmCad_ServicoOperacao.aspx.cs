/*
 * Binds the service edit form. Page_Load attaches a handler to the master's OnFrmLoad. That
 * handler links each text box to a ServicoVO property. It also sets up five lookup fields for
 * group, CFOP, CST ISSQN, CST PIS and CST COFINS. Each lookup gets a box for its description, the
 * URL of the search page it opens, and the shared handlers for trigger clicks and special keys
 * from UserControlsExtension.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;

using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Web.Gui.Master.Pages;


namespace PelnoDex.Web.Cadastros.OrdemServico
{
	/// <summary>
	///	Code behind do WebPage <see cref="FrmCad_ServicoOperacao" />
	/// </summary>
	public partial class FrmCad_ServicoOperacao : WPCadastroOperacao
	{
		#region Eventos da Página

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			// The form handler is attached on each request, after the base load.
			Master.OnFrmLoad += Master_OnFrmLoad;
		}

		private void Master_OnFrmLoad(PelnoDex.Web.Arguments.FrmLoadEventArgs args)
		{
			// This instance is only used to name properties in the binding lambdas below.
			var entityInstance = new ServicoVO();

			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			txtCodigoSPED.SetDataColumn(() => entityInstance.CodigoSPED);
			txtValorUnitario.SetDataColumn(() => entityInstance.ValorUnitario);
			txtAliquotaIssqn.SetDataColumn(() => entityInstance.AliquotaIssqn);
			txtAliquotaPis.SetDataColumn(() => entityInstance.AliquotaPis);
			txtAliquotaCofins.SetDataColumn(() => entityInstance.AliquotaCofins);

			txtValorBaseComissao.SetDataColumn(() => entityInstance.ValorBaseComissao);
			txtComissao.SetDataColumn(() => entityInstance.Comissao);

			// The lookup is bound to the whole ServicoGrupo reference, and the companion box shows
			// its description.
			txtServicoGrupo.SetDataColumn(() => entityInstance.ServicoGrupo);
			txtServicoGrupo.DefaultTextControl = txtServicoGrupoDescricao;
			// This search page opens when the trigger is clicked, so the path must match the group
			// listing page.
			txtServicoGrupo.ConsultaUrl = "~/Cadastros/OrdemServico/FrmCad_ServicoGrupo.aspx";
			// The same shared handlers are attached on every form load, for both the click and the
			// key events.
			txtServicoGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtServicoGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			// The CFOP, ISSQN, PIS and COFINS lookups follow the group pattern, each pointing at
			// its own search page.
			txtCfop.SetDataColumn(() => entityInstance.Cfop);
			txtCfop.DefaultTextControl = txtCfopDescricao;
			txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
			txtCfop.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtCfop.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			// The matching rate box for this code is bound in the plain binding block above.
			txtCstIssqn.SetDataColumn(() => entityInstance.CstIssqn);
			txtCstIssqn.DefaultTextControl = txtCstIssqnDescricao;
			txtCstIssqn.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ISSQN.aspx";
			txtCstIssqn.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtCstIssqn.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtCstPis.SetDataColumn(() => entityInstance.CstPis);
			txtCstPis.DefaultTextControl = txtCstPisDescricao;
			txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
			txtCstPis.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtCstPis.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtCstCofins.SetDataColumn(() => entityInstance.CstCofins);
			txtCstCofins.DefaultTextControl = txtCstCofinsDescricao;
			txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
			txtCstCofins.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtCstCofins.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
		}

		#endregion

		/// <summary>
		/// This is a typed view of Page.Master, and the cast throws if the page uses a different
		/// master.
		/// </summary>
		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}

/*
 * Edit form for TransporteProdutoVO. Page_Load subscribes Master_OnFrmLoad to the master's
 * OnFrmLoad event; that handler ties plain text boxes to the code, description, unit value and
 * three rates, then sets up five lookup fields. Each lookup field gets an entity column, a
 * companion box for the looked-up description, the URL of the page that lists the choices, and
 * shared trigger-click and special-key handlers from UserControlsExtension.
 */
using System;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao;

namespace PelnoDex.Web.Cadastros.NotaFiscal.Transporte.Tabelas
{
	public partial class FrmCad_TransporteProdutoOperacao : WPCadastroOperacao
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			//Páginas de operação/gerenciamento necessitam de ciclo de vida de controles na ordem entidade --> usuário
			Master.OnFrmLoad += new FrmLoadEventHandler(Master_OnFrmLoad);
		}

		#region ANTES -> MANIPULAÇÃO DE CONTROLES DE USUÁRIO COM BASE NA ENTIDADE

		/// <summary>
		/// entityInstance and cfop exist only so the lambdas can name their properties; neither is
		/// saved, and no values are read from either here.
		/// </summary>
		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			//Obtém entidade e controla sua inicialização
			TransporteProdutoVO entityInstance = new TransporteProdutoVO();

			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			txtValorUnitario.SetDataColumn(() => entityInstance.ValorUnitario);
			txtAliquotaIcms.SetDataColumn(() => entityInstance.AliquotaIcms);
			txtAliquotaPis.SetDataColumn(() => entityInstance.AliquotaPis);
			txtAliquotaCofins.SetDataColumn(() => entityInstance.AliquotaCofins);

			// cfop names a property of the CFOP entity rather than of the product, so the
			// pre-filter below sets IsEntrada to true on the lookup's own entity, not on
			// TransporteProdutoVO.
			EfdCfopVO cfop = new EfdCfopVO();
			txtCfop.SetDataColumn(() => entityInstance.Cfop);
			txtCfop.AddPreFilter(() => cfop.IsEntrada, true);
			// The chosen CFOP's description shows in txtCfopDescricao; every lookup below repeats
			// this pattern with its own description box.
			txtCfop.DefaultTextControl = txtCfopDescricao;
			txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
			// All five lookup fields on this form share these two handlers, so a change to either
			// handler affects every one of them.
			txtCfop.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			txtCfop.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			// Unlike the CFOP field, the unit lookup has no pre-filter.
			txtUnidade.SetDataColumn(() => entityInstance.ProdutoUnidade);
			txtUnidade.DefaultTextControl = txtUnidadeDescricao;
			txtUnidade.ConsultaUrl = "~/Cadastros/Produto/Tabelas/FrmCad_ProdutoUnidade.aspx";
			txtUnidade.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			txtUnidade.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			// PIS/COFINS / ICMS
			txtCstIcms.SetDataColumn(() => entityInstance.CstIcms);
			// Each CST lookup opens its own table page, while the matching rate is a plain text
			// box that was bound above.
			txtCstIcms.DefaultTextControl = txtCstIcmsDescricao;
			txtCstIcms.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_ICMS.aspx";
			txtCstIcms.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			txtCstIcms.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			//PIS/COFINS
			txtCstPis.SetDataColumn(() => entityInstance.CstPis);
			txtCstPis.DefaultTextControl = txtCstPisDescricao;
			txtCstPis.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_PIS.aspx";
			txtCstPis.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			txtCstPis.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);

			txtCstCofins.SetDataColumn(() => entityInstance.CstCofins);
			txtCstCofins.DefaultTextControl = txtCstCofinsDescricao; ;
			txtCstCofins.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CST_COFINS.aspx";
			txtCstCofins.DirectEvents.TriggerClick.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaClick_Event);
			txtCstCofins.DirectEvents.SpecialKey.Event += new ComponentDirectEvent.DirectEventHandler(UserControlsExtension.TriggerFieldConsultaSpecialKey_Event);
		}

		#endregion

		#region PAGE/MASTER

		/// <summary>
		/// Null when the master is not WMCadastroOperacao, in which case the subscription in
		/// Page_Load throws.
		/// </summary>
		new public WMCadastroOperacao Master { get { return base.Master as WMCadastroOperacao; } }

		#endregion
	}
}

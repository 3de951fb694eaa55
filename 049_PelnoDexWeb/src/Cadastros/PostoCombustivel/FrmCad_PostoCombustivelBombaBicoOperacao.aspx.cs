/*
 * Edit page for a single fuel nozzle record, driven by events of the WMCadastroOperacao master.
 * Page_Load hooks three callbacks: Master_OnFrmLoad binds the controls to entity properties and
 * sets up the tank and pump lookups, Master_OnManualFillEntity copies the control values into the
 * entity and saves it, and Master_GetCustomEntity loads the record for a primary key through
 * GetBico. GetBico keeps the loaded record in the Bico property, so repeated requests within one
 * page instance reuse it.
 */
using System;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;


namespace PelnoDex.Web.Cadastros.PostoCombustivel
{

	/// <summary>
	/// Página de manutenção da tabela de Bicos de Combustíveis.
	/// </summary>
	public partial class FrmCad_PostoCombustivelBombaBicoOperacao : WPCadastroOperacao
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);
			Master.OnFrmLoad += Master_OnFrmLoad;
			Master.OnManualSaveEntity += Master_OnManualFillEntity;
			Master.GetCustomEntity = Master_GetCustomEntity;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			//Preenche os campos manualmente.
			args.IsManualSave = true;
			// Saving is handed to Master_OnManualFillEntity instead of the master filling the
			// entity from the controls.
			args.IsAutomaticallyFillEntity = false;

			var entityInstance = new PostoCombustivelBombaBicoVO();
			// Tank and pump stay editable only on insert; every other operation locks them.
			if (args.Operation != PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir)
			{
				txtTanque.Disabled = true;
				txtBomba.Disabled = true;
			}

			txtCodigo.SetDataColumn(() => entityInstance.Id);
			txtTanque.SetDataColumn(() => entityInstance.Tanque);
			// Both lookups show the selected record's description in a companion text box and open
			// their search page on trigger click or special key.
			txtTanque.DefaultTextControl = txtTanqueDescricao;
			txtTanque.ConsultaUrl = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelTanque.aspx";
			txtTanque.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtTanque.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
			txtBomba.SetDataColumn(() => entityInstance.Bomba);
			txtBomba.DefaultTextControl = txtBombaDescricao;
			txtBomba.ConsultaUrl = "~/Consultas/PostoCombustivel/FrmConsulta_FrmPostoCombustivelBomba.aspx";
			txtBomba.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtBomba.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
			txtDescricao.SetDataColumn(() => entityInstance.Descricao);
			txtBico.SetDataColumn(() => entityInstance.Bico);
		}

		private void Master_OnManualFillEntity(ManualOperationEventArgs args)
		{
			var entity = (PostoCombustivelBombaBicoVO)args.EntityInstance;
			var tanqueVO = new PostoCombustivelTanqueVO();
			// The tank is read with only its Id, Descricao and Produto.Id; the other three fields
			// come straight from their bound controls.
			entity.Tanque = txtTanque.GetEntity<PostoCombustivelTanqueVO>(ExpressionList.New(() => tanqueVO.Id, () => tanqueVO.Descricao, () => tanqueVO.Produto.Id));
			entity.SetEntityValue(txtBomba);
			entity.SetEntityValue(txtDescricao);
			entity.SetEntityValue(txtBico);
			
			args.EntityManager.Save(entity);
			// Reached only if Save returns without throwing.
			args.IsOperationOk = true; 
		}

		private PelnoDexEntity Master_GetCustomEntity(string primaryKey) => GetBico(primaryKey);

		private PostoCombustivelBombaBicoVO Bico { get; set; }

		private PelnoDexEntity GetBico(string primaryKey)
		{
			// Once Bico is loaded, later calls return it without querying again, whatever key is
			// passed.
			Bico = Bico ?? new PostoCombustivelBombaBicoVO();
			if (!Bico.IsLoaded)
			{
				var bicoVO = new PostoCombustivelBombaBicoVO();
				// The query fetches only these columns, including the Empresa Id of the tank and
				// of the pump.
				var expressions = ExpressionList.New(() => bicoVO.Id, () => bicoVO.Tanque.Id, () => bicoVO.Tanque.Empresa.Id, () => bicoVO.Bomba.Id, () => bicoVO.Bomba.Empresa.Id, () => bicoVO.Descricao, () => bicoVO.Bico);
				Bico = bicoVO.GetEntityByCriteria(expressions, DetachedCriteria.NewFromKeys(bicoVO, primaryKey));
			}

			return Bico;
		}

		/// <summary>
		/// Retorna um ponteiro para a masterpage da página.
		/// </summary>
		public new  WMCadastroOperacao Master
		{
			get
			{
				// Throws InvalidCastException under any other master type.
				return (WMCadastroOperacao)base.Master;
			}
		}
	}
}

/*
 * Edit page for a natural person. It combines a person control with address and phone controls on
 * one tab panel and runs them through the master's manual fill and save events. On form load the
 * master's automatic filling is turned off and the save is marked manual. Filling passes the
 * Pessoa primary key to the address and phone controls. Validation checks the person form first,
 * then a default address, then a default phone, and stops at the first failure. Saving stores the
 * PessoaFisicaVO, updates a conversion log, and then saves addresses and phones against the
 * Pessoa.
 */
using System;
using Ext.Net;
using PelnoDex.Business.Services.Pessoa.Results;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Resources;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.UserControls.Cadastros.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public partial class FrmCad_PessoaFisicaOperacao : WPGenerica
	{
		/// <summary>
		/// These flags are reset to true on every Page_Load. While true, validation requires a
		/// default address or a default phone.
		/// </summary>
		private bool enderecoObrigatorio;
		private bool telefoneObrigatorio;

		#region Gets

		public new WMCadastroOperacao Master
		{
			get { return ((WMCadastroOperacao) base.Master); }
		}

		#endregion

		#region Events

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			Master.OnFrmLoad += Master_OnFrmLoad;
			Master.OnSaveEntityDependences += Master_SaveEntityDependences;
			Master.OnManualFillForm += Master_OnManualFillForm;
			Master.OnManualSaveEntity += Master_OnManualSaveEntity;
			Master.OnValidateFormFields += Master_OnValidateFormFields;

			cadPessoaFisica.Master = Master;
			// Requests from the person control to load address and phone lists go straight to the
			// handlers of those two controls.
			cadPessoaFisica.FillConsultaPessoaEndereco += cadPessoaEndereco.FillConsultaPessoaEndereco;
			cadPessoaFisica.FillConsultaPessoaTelefone += cadPessoaFone.FillConsultaPessoaTelefone;
			// Any non-null PessoaVO counts as an existing parent, so only null returns false.
			cadPessoaFisica.FatherEntityAlreadyExists += CadPessoaFisica_FatherEntityAlreadyExists;

			cadPessoaEndereco.Master = Master;
			cadPessoaFone.Master = Master;

			enderecoObrigatorio = true;
			telefoneObrigatorio = true;
		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// This turns off the master's automatic entity and form filling and marks the save as
			// manual, so the manual handlers on this page do that work.
			args.IsAutomaticallyFillEntity = false;
			args.IsAutomaticallyFillForm = false;
			args.IsManualSave = true;

			cadPessoaFisica.OnLoad(this, args);
		}

		#region AutomaticoOperations

		private void Master_OnManualFillForm(ManualOperationEventArgs args)
		{
			var filter = (PessoaFisicaVO) args.EntityInstance;

			// Addresses and phones are keyed by the Pessoa primary key, not by a key on
			// PessoaFisicaVO.
			cadPessoaEndereco.FatherEntityKeyValuesSerialized = filter.Pessoa.PrimaryKey;
			cadPessoaFone.FatherEntityKeyValuesSerialized = filter.Pessoa.PrimaryKey;

			// The code box is set from Pessoa.Id before FillForm fills the other fields.
			cadPessoaFisica.txtCodigo.SetTextValue(filter.Pessoa.Id);
			cadPessoaFisica.FillForm(filter);
		}

		private bool CadPessoaFisica_FatherEntityAlreadyExists(PessoaVO pessoa)
		{
			return pessoa != null;
		}

		private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
		{
			var tabPanelValidationArgs = new SpecificValidationEventArgs();
			tabPanelValidationArgs.TabPanel = tabPessoa;
			// Validation starts with the first tab active, so errors from the person form appear
			// on that tab.
			tabPanelValidationArgs.TabPanel.ActiveTabIndex = 0;

			// If the person form is invalid, the save is cancelled before the address and phone
			// checks run.
			if (!cadPessoaFisica.ValidateForm(tabPanelValidationArgs))
			{
				args.IsCanceled = true;
				return;
			}

			if (enderecoObrigatorio)
			{
				var result = cadPessoaEndereco.HasEnderecoPadrao();
				if (!result.Success)
				{
					var notification = new UI.Validation.ValidationNotification();
					notification.Message = result.Message;
					notification.ShowMassage = true;
					notification.Bottom = -60;
					UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
					// The tab index comes from the check result, so the user is sent to the
					// address tab that failed, and the master is given this tab panel.
					tabPessoa.ActiveIndex = result.TabIndex;
					Master.MainTabPanel = tabPessoa;
					args.IsCanceled = true;
					return;
				}
			}

			if (telefoneObrigatorio)
			{
				var result = cadPessoaFone.HasFonePadrao();
				// The phone check runs only after the address check has passed, and it cancels and
				// shows a notification the same way.
				if (!result.Success)
				{
					var notification = new UI.Validation.ValidationNotification();
					notification.Message = result.Message;
					notification.ShowMassage = true;
					notification.Bottom = -60;
					UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(notification);
					tabPessoa.ActiveIndex = result.TabIndex;
					Master.MainTabPanel = tabPessoa;
					args.IsCanceled = true;
					return;
				}
			}
		}

		private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
		{
			var fatherEntity = (PessoaFisicaVO) args.EntityInstance;
			// FillEntity returns the entity that is then saved, so the reassignment here matters.
			fatherEntity = cadPessoaFisica.FillEntity(args.EntityManager, fatherEntity, args.Operation);

			args.EntityManager.Save(fatherEntity);
			args.IsOperationOk = true;

			// If the conversion log update fails, only a message box is shown; the save has
			// already happened and IsOperationOk stays true.
			if (!Business.Operacoes.Conversao.ConversaoBusiness.PessoaEditada(args.EntityManager, fatherEntity.Pessoa, PageUtils.GetUsuarioLogado(Page)))
			{
				UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Log de conversão não atualizado.");
			}
		}

		private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
		{
			// Addresses and phones are saved against the inner Pessoa, the same entity whose key
			// was passed to their controls during fill.
			var fatherEntity = ((PessoaFisicaVO) args.FatherEntity).Pessoa;

			cadPessoaEndereco.SaveEntity(args.EntityManager, fatherEntity);
			cadPessoaFone.SaveEntity(args.EntityManager, fatherEntity);

			args.IsOperationOk = true;
		}
		#endregion

		#endregion
	}
}

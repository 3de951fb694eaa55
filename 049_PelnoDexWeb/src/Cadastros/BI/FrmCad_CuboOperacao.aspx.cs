/*
 * Registers one cube chosen from a combo box filled with the cubes held in ConfigBI. Page_Load
 * wires four master events. Form load turns off automatic binding and fills the combo, and fill
 * shows the stored name. Validation rejects an empty choice. Save refuses a name that is already
 * stored, then copies the name and description from the chosen ConfigBI cube. When BI is not
 * configured, the page shows a message and calls the script that destroys its parent control.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.Util;
using PelnoDex.Domain.Entities.Cadastro.Balanca;
using System.Web.UI.WebControls;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Enumeradores;
using System.Linq.Expressions;
using System.Web.UI;
using Veltatec.Common.Collections;
using PelnoDex.Domain.Entities.Cadastro.Chat;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Entities.Cadastro.BI;
using Veltatec.Data.Utils;
using Microsoft.AnalysisServices;
using Ext.Net;
using Veltatec.Data.Framework.SqlCommand;
using FastReport.Data;

namespace PelnoDex.Web.Cadastros.BI
{
	public class FrmCad_CuboOperacao : WPGenerica
	{
		protected PPanel pnlPrincipal;
		protected PComboBox cmbCubo;

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// Subscriptions are made on each request because the page instance is rebuilt per
			// request, and earlier subscriptions do not carry over.
			Master.OnFrmLoad += Master_OnFrmLoad;
			Master.OnManualFillForm += Master_OnManualFillForm;
			Master.OnValidateFormFields += Master_OnValidateFormFields;
			Master.OnManualSaveEntity += Master_OnManualSaveEntity;

			if (!ConfigBI.IsConfigured)
			{
				ControlUtils.ShowMessageBox("Configuração de BI não realizada.");
				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
			}

		}

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// With automatic binding off and manual save on, data moves between the combo and the
			// CuboVO through the fill and save handlers below.
			args.IsAutomaticallyFillEntity = false;
			args.IsAutomaticallyFillForm = false;
			args.IsManualSave = true;

			if (!IsPostBack)
			{
				foreach (Cube cube in ConfigBI.Cubes.Values)
				{
					Ext.Net.ListItem li = new Ext.Net.ListItem();
					// A cube without a description shows its name; the item value is always the
					// name, which is the key later used for ConfigBI.Cubes on save.
					li.Text = cube.Description ?? cube.Name;
					li.Value = cube.Name;

					this.cmbCubo.Items.Add(li);
				}

				this.cmbCubo.SelectedIndex = 0;
			}
		}

		private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
		{
			try
			{
				//Pega o valor do combobox
				CuboVO cubo = (CuboVO)args.EntityInstance;
				string cuboNome = this.cmbCubo.GetValue<string>();
				//Checa se o cubo já foi cadastrado
				bool existCubo = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(args.EntityManager, cubo, () => cubo.Nome == cuboNome) != null;

				// A stored record with the same Nome ends the save with a message and leaves
				// IsOperationOk unset, so a cube is registered only once.
				if (existCubo)
				{
					ControlUtils.ShowMessageBox("Cubo já cadastrado.");
					return;
				}
				Cube cubeSelectedByCombo = ConfigBI.Cubes[cuboNome];
				// Verifica se BI está configurado
				if (ConfigBI.IsConfigured)
				{
					cubo.Nome = cuboNome;
					cubo.Descricao = cubeSelectedByCombo.Description ?? cubeSelectedByCombo.Name;
					args.EntityManager.Save(cubo);
					args.IsOperationOk = true;
				}
				else
				{
					ControlUtils.ShowMessageBox("Configuração de BI não realizada.");
					ControlUtils.Call(ControlUtils.GetDestroyParentControl());
					return;
				}
			}
			catch
			{
				throw;
			}
		}

		private void Master_OnManualFillForm(ManualOperationEventArgs args)
		{
			try
			{
				CuboVO entityInstance = (CuboVO)args.EntityInstance;
				this.cmbCubo.SetTextValue(entityInstance.Nome);
				args.IsOperationOk = true;
			}
			catch
			{
				throw;
			}
		}

		private void Master_OnValidateFormFields(ValidateFormFieldsEventArgs args)
		{
			if (Veltatec.Base.Utils.StringUtils.IsEmpty(this.cmbCubo.GetValue<string>()))
			{
				args.IsCanceled = true;
				throw new Exception("O certificado não pode ser vazio.");
			}
		}

		public new WMCadastroOperacao Master
		{
			get { return (WMCadastroOperacao)base.Master; }
		}
	}
}

/*
 * Edit form for ProjetoVO that embeds the cadProjetoUsuario user control. Page_Load hooks three
 * master events. Form load ties the id and name boxes to the entity and turns off automatic
 * filling. Manual fill copies the project into those boxes and gives the child control the
 * project's key. Save-dependences saves the child control's rows through the master's entity
 * manager.
 */
using System;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Grade;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using Veltatec.Data.Framework.Manager;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Cadastros.Projeto
{
	public partial class FrmCad_ProjetoOperacao : WPGenerica
	{
		protected override void Page_Load(object sender, EventArgs e)
		{
				
			base.Page_Load(sender, e);

			//Páginas de operação/gerenciamento necessitam de ciclo de vida de controles na ordem entidade --> usuário
			Master.OnFrmLoad += new FrmLoadEventHandler(Master_OnFrmLoad);
			Master.OnSaveEntityDependences += new EntityDependencesEventHandler(Master_SaveEntityDependences);
			Master.OnManualFillForm += new ManualOperationEventHandler(Master_OnManualFillForm);

			// The child control shares this page's master and is given it on every load, after the
			// subscriptions.
			cadProjetoUsuario.Master = Master;
        }

		#region ANTES -> MANIPULAÇÃO DE CONTROLES DE USUÁRIO COM BASE NA ENTIDADE

		private void Master_OnFrmLoad(FrmLoadEventArgs args)
		{
			// With automatic filling off, the two text boxes get their values only from
			// Master_OnManualFillForm.
			args.IsAutomaticallyFillForm = false;
		    
			//Obtém entidade e controla sua inicialização
			ProjetoVO entityInstance = new ProjetoVO();

			txtId.SetDataColumn(() => entityInstance.Id);
			txtNome.SetDataColumn(() => entityInstance.Nome);
		}

		#endregion

		#region ANTES -> MANIPULAÇÃO DE CONTROLES DE USUÁRIO COM BASE NA ENTIDADE

		private void Master_OnManualFillForm(ManualOperationEventArgs args)
		{
			// The cast throws if the master passes anything other than a ProjetoVO.
			ProjetoVO projetoVO = (ProjetoVO)args.EntityInstance;
			cadProjetoUsuario.FatherEntityKeyValuesSerialized = projetoVO.PrimaryKey;
			
			projetoVO.SetTextValue(txtId);
			projetoVO.SetTextValue(txtNome);
    }

		#endregion

		#region DEPOIS -> MANIPULAÇÃO DE CONTROLE DE USUÁRIO COM BASE NA ENTIDADE (REGISTRO DE ALTERAÇÕES)

		private void Master_SaveEntityDependences(EntityDependencesEventArgs args)
		{
			try
			{
				ProjetoVO projetoVO = (ProjetoVO)args.FatherEntity;
				// IsOperationOk is set only when SaveEntity returns without throwing; any
				// exception is rethrown unchanged.
				cadProjetoUsuario.SaveEntity(args.EntityManager, projetoVO, true);
		    args.IsOperationOk = true;
    }
			catch
			{
				throw;
			}
		}

		#endregion

		#region PAGE/MASTER

		new public WMCadastroOperacao Master { get { return base.Master as WMCadastroOperacao; } }

	#endregion
}
}

/*
 * Builds the contact-agenda search listing. It sets the edit page's URL and hooks two callbacks on
 * the master's search panel: PrepareGridFiltersAfterXml supplies the filterable fields, and
 * AfterPrepareGrid sets the title, order, entity type, pagination and visible columns. Each
 * handler creates a fresh AgendaContatoVO only so that lambdas such as () => entityInstance.Id can
 * name its properties; its values are not read. The master raises these events, so the handlers
 * must be subscribed in Page_Load before it does.
 */
using System;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.Pessoa
{
	public class FrmCad_AgendaContato : WPCadastro
	{
		#region Methods

			protected override void OnPreInit(EventArgs e)
			{
				base.OnPreInit(e);
				// Runs after base.OnPreInit, so the base page's own pre-init work is done first,
				// and runs ahead of Page_Load, where the grid events are wired.
				UcGridPanel.SetLockingGridView(Context);
			}

			protected override void Page_Load(object sender, System.EventArgs e)
			{
				base.Page_Load(sender, e);

				// Page used for single-record operations from this listing;
				// FrmCad_AgendaContatoOperacao binds the fields of the same entity.
				Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Pessoa/FrmCad_AgendaContatoOperacao.aspx";
				// Handlers are attached to the master of the current request, so they are
				// subscribed again on every load.
				Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
				Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
			}

		#endregion

		#region Properties

			public new WMCadastro Master => (WMCadastro)base.Master;

		#endregion

		#region Events

			/// <summary>
			/// InitFilters ties the panel to the entity before any AddFilter call; each AddFilter
			/// names a property by lambda and gives the label shown for it.
			/// </summary>
			private void PrepareGridFiltersAfterXml()
			{
				AgendaContatoVO entityInstance = new AgendaContatoVO();

				Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Nome, "Nome", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Endereco, "Endereço", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Bairro, "Bairro", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Municipio, "Municipio", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Cep, "CEP", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Email, "Email", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Fone, "Fone", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Celular, "Celular", true);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.IsInativo, "Inativo", true);
			}

			private void AfterPrepareGrid(ConsultaEventArgs args)
			{
				AgendaContatoVO entityInstance = new AgendaContatoVO();

				Master.Master.Title = "Tipo Entrada Diversa Estoque";

				// Descending Id, so a record with Id 120 is listed above one with Id 7.
				args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);
				args.GridPanel.SearchConfig.EntityInstance = entityInstance;
				// The entity type is taken from the instance at run time, so it always matches the
				// instance handed to SearchConfig on the line before.
				args.GridPanel.EntityType = entityInstance.GetType();
				args.GridPanel.HasPagination = false;

				// Each column is keyed by a property lambda; text columns get a TextRenderer, and
				// all five are sortable.
				args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 100 });
				args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Nome, new ColumnMetaData { Sortable = true, Header = "Descrição", Width = 450, Renderer = new TextRenderer() });
				args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Fone, new ColumnMetaData { Sortable = true, Header = "Telefone", Width = 100, Renderer = new TextRenderer() });
				args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Celular, new ColumnMetaData { Sortable = true, Header = "Celular", Width = 100, Renderer = new TextRenderer() });
				args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Email, new ColumnMetaData { Sortable = true, Header = "Email", Width = 250, Renderer = new TextRenderer() });
			}

		#endregion
	}
}

/*
 * Configures the master page's consultation grid for fuel nozzle records and handles their
 * deletion. Page_Load points the grid at the page used for insert and edit, subscribes
 * PrepareGridFiltersAfterXml and AfterPrepareGrid to the master's grid events, and attaches a
 * yes/no confirmation to the delete menu that calls menuExcluir_Click. The two grid handlers
 * register filters, ordering, paging and columns against a new entity instance that serves only as
 * a target for property expressions. Deletion acts on the row selected in the grid and then
 * reloads the grid.
 */
using System;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.PostoCombustivel;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.Gui.Master.Pages;
using System.Linq.Expressions;
using PelnoDex.Web.Arguments;
using Ext.Net;
using MessageBox = Ext.Net.MessageBox;
using PelnoDex.Web.Delegates;

namespace PelnoDex.Web.Cadastros.PostoCombustivel
{
	public partial class FrmCad_PostoCombustivelBombaBico : WPCadastro
	{
		/// <summary>
		/// Runs in PreInit, ahead of Init and Load, so the locking grid setting is in place before
		/// the page's controls are built for this request.
		/// </summary>
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			UcGridPanel.SetLockingGridView(Context);
		}

	
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// Target page for insert and edit, whose code-behind is
			// FrmCad_PostoCombustivelBombaBicoOperacao.
			Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/PostoCombustivel/FrmCad_PostoCombustivelBombaBicoOperacao.aspx";
			Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
			Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;

			// eventos de botões 
			Master.CadastroConsulta.MenuExcluir.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente excluir o Bico?", menuExcluir_Click);
		}

		/// <summary>
		/// Called from the browser with the answer to the confirmation dialog; false means the user
		/// declined, so nothing is deleted and no message appears.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Cadastros.PostoCombustivel", ShowMask = true)]
		public void menuExcluir_Click(bool value)
		{
			try
			{
				if (!value)
				{
					return;
				}

				var bombaBico = new PostoCombustivelBombaBicoVO();
				// Only the Id of the selected row is read, which is enough to delete by key; null
				// comes back when no row is selected, and the thrown message reaches the user
				// through the catch block.
				bombaBico = Master.CadastroConsulta.GetSelectedEntity<PostoCombustivelBombaBicoVO>(ExpressionList.New(() => bombaBico.Id));
				if (bombaBico == null)
				{
					throw new Exception("É necessário selecionar uma linha do grid.");
				}

				// If the delete throws, the success notice and the grid reload are skipped and the
				// error is shown instead.
				EntityUtils.DeleteSingleOperation(bombaBico);
				ControlUtils.ShowNotification("Bico excluído com sucesso.", Icon.WorldAdd);
				Master.CadastroConsulta.ReloadGrid();
			}
			catch (Exception e)
			{
				ControlUtils.ShowNotificationError(e);
			}
		}

		private void PrepareGridFiltersAfterXml()
		{
			try
			{
				var entityInstance = new PostoCombustivelBombaBicoVO();

				// Filters are added after InitFilters; the Produto filter goes through Tanque, so
				// it filters on the tank's product.
				Master.CadastroConsulta.GridPanel.InitFilters(entityInstance,false,false, false);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Bico, "Automação");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Bomba, "Bomba", false);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Tanque, "Tanque", false);
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Tanque.Produto, "Produto", false);
			}
			catch (Exception e)
			{
				ControlUtils.ShowApplicationError(e.Message);
			}
		}

		private void AfterPrepareGrid(ConsultaEventArgs args)
		{
			try
			{
				var entityInstance = new PostoCombustivelBombaBicoVO();
				Master.Master.Title = "Consulta de Bicos de Combustível";

				// Results come in pages of 100 rows ordered by Id; the entity instance and its
				// type tell the grid which records to query.
				args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
				args.GridPanel.SearchConfig.EntityInstance = entityInstance;
				args.GridPanel.EntityType = entityInstance.GetType();
				args.GridPanel.HasPagination = true;
				args.GridPanel.PageSize = 100;

				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() => entityInstance.Id, new ColumnMetaData{Header = "Código", Width = 80});
				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() =>entityInstance.Descricao, new ColumnMetaData{Header = "Descrição", Width = 150});		
				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() => entityInstance.Bico, new ColumnMetaData{Header = "Automação", Width = 100});		
				// The Bomba, Tanque and Produto columns show the Descricao of the related records,
				// following Tanque.Produto for the product.
				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() =>entityInstance.Bomba.Descricao, new ColumnMetaData{Header = "Bomba", Width = 100});								
				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() =>entityInstance.Tanque.Descricao, new ColumnMetaData{Header = "Tanque", Width = 100});
				ControlUtils.AddColumn(args.GridPanel.SearchConfig,() =>entityInstance.Tanque.Produto.Descricao, new ColumnMetaData{Header = "Produto", Width = 150});
			}
			catch (Exception e)
			{
				ControlUtils.ShowApplicationError(e.Message);
			}
		}

		/// <summary>
		/// Retorna um ponteiro para a masterpage da página.
		/// </summary>
		public new WMCadastro Master
		{
			get
			{
				// Throws InvalidCastException if the page runs under a master that is not a
				// WMCadastro.
				return (WMCadastro)base.Master;
			}
		}
	}
}

/*
 * Sets up the search grid for ServicoGrupoVO records, in the same order as the other grid pages.
 * Page_Load sets the operation page and subscribes handlers on the master's CadastroConsulta. One
 * handler adds Código and Descrição filters. The other sets the title, sorts by Id, pages 100 rows
 * and defines two columns. Exceptions in either handler are caught and shown as error
 * notifications.
 */
using System;
using Ext.Net;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Cadastros.OrdemServico
{
	public partial class FrmCad_ServicoGrupo : WPCadastro
	{
		#region STTS

		public string TabPanelId { get; set; }
		#endregion

		#region Gets

		public new WMCadastro Master
		{
			get { return ((WMCadastro) base.Master); }
		}

		#endregion

		#region Events
		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);

			// This is called in pre-init, ahead of the Page_Load subscriptions, with the current
			// context.
			UcGridPanel.SetLockingGridView(Context);
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// The grid's search configuration gets the ServicoGrupo operation page as its create
			// and edit target.
			Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/OrdemServico/FrmCad_ServicoGrupoOperacao.aspx";

			// These subscriptions must be made on every load, because the master raises the events
			// after this method returns.
			Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
			Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
		}

		private void PrepareGridFiltersAfterXml()
		{
			try
			{
				// The new VO only anchors the lambdas that name the Id and Descricao properties to
				// filter on.
				var filter = new ServicoGrupoVO();

				Master.CadastroConsulta.GridPanel.InitFilters(filter);
				Master.CadastroConsulta.GridPanel.AddFilter(() => filter.Id, "Código");
				Master.CadastroConsulta.GridPanel.AddFilter(() => filter.Descricao, "Descrição");
			}
			catch (Exception exception)
			{
				ControlUtils.ShowNotificationError(exception);
			}
		}

		private void AfterPrepareGrid(ConsultaEventArgs args)
		{
			try
			{
				var filter = new ServicoGrupoVO();

				Master.Master.Title = "Consulta de Grupos de Serviços";
				// The default sort is by Id alone.
				args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => filter.Id);
				args.GridPanel.SearchConfig.EntityInstance = filter;
				args.GridPanel.EntityType = filter.GetType();
				args.GridPanel.HasPagination = true;
				// With pagination enabled, each page holds 100 rows.
				args.GridPanel.PageSize = 100;

				// The Id column is 70 wide and left-aligned, and the Descricao column is 500 wide
				// and uses a TextRenderer.
				args.GridPanel.SearchConfig.AddColumn(() => filter.Id, new ColumnMetaData { Header = "Código", Width = 70, Alignment = Alignment.Left });
				args.GridPanel.SearchConfig.AddColumn(() => filter.Descricao, new ColumnMetaData {Header = "Descrição", Width = 500, Renderer = new TextRenderer()});
			}
			catch (Exception exception)
			{
				ControlUtils.ShowNotificationError(exception);
			}
		}

		#endregion
	}
}

/*
 * Sets up the search page that lists services. Before the rest of the lifecycle, OnPreInit turns
 * on the locking grid view for this request. Page_Load sets the edit page URL and attaches two
 * handlers to the master's CadastroConsulta. The filter handler adds seven main filters and seven
 * extra ones for the tax codes and rates. The grid handler orders by Id, pages 100 rows and adds
 * seven columns, two taken from the related ServicoGrupo. Errors in both handlers are reported
 * through the ShowNotificationError extension.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;

using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Domain.Entities.Cadastro.OrdemServico;
using PelnoDex.Web.Gui.Master.Pages;


namespace PelnoDex.Web.Cadastros.OrdemServico
{
	/// <summary>
	///	Code behind do WebPage <see cref="FrmCad_Servico" />
	/// </summary>
	public partial class FrmCad_Servico : WPCadastro
	{
		#region Eventos da Página

		public string TabPanelId { get; set; }

		protected override void OnPreInit(EventArgs e)
		{
			// The base PreInit runs first, and the grid change follows at the earliest page stage,
			// before Load.
			base.OnPreInit(e);

			// The grid view mode is chosen here for the current request context, before any
			// handler below sets up the grid.
			UcGridPanel.SetLockingGridView(Context);
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// The grid's SearchConfig carries this path to the service edit page, so it must match
			// that page's location.
			Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/OrdemServico/FrmCad_ServicoOperacao.aspx";

			// Page objects are rebuilt per request, so both handlers are attached again on every
			// load.
			Master.CadastroConsulta.PrepareGridFiltersAfterXml += PrepareGridFiltersAfterXml;
			Master.CadastroConsulta.AferPrepareGrid += AfterPrepareGrid;
		}

		private void PrepareGridFiltersAfterXml()
		{
			try
			{
				var entityInstance = new ServicoVO();
				// The filter set is started for ServicoVO before any filter is added to it.
				Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
				
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Descricao, "Descrição");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.CodigoSPED, "Cod. SPED");

				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ValorUnitario, "Valor Uni.");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ValorBaseComissao, "Vlr Base");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Comissao, "Comissão");

				
				// Users filter on the whole ServicoGrupo reference, while the grid shows its Id
				// and Descricao as separate columns.
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.ServicoGrupo, "Grupo");

				
				// The tax code and rate fields go through AddFilterExtra, so they are kept apart
				// from the main filters above.
				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.Cfop, "Cód. CFOP");
				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.CstIssqn, "CST ISSQN");
				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.AliquotaIssqn, "Aliq. ISSQN");

				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.CstPis, "CST PIS");
				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.AliquotaPis, "Aliq. PIS");

				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.CstCofins, "CST COFINS");
				Master.CadastroConsulta.GridPanel.AddFilterExtra(() => entityInstance.AliquotaCofins, "Aliq. COFINS");
			}
			catch (Exception ex)
			{
				// The exception is passed to the notification extension instead of being thrown
				// again.
				ex.ShowNotificationError();
			}
		}

		private void AfterPrepareGrid(ConsultaEventArgs args)
		{
			try
			{
				var entityInstance = new ServicoVO();

				Master.Master.Title = "Consulta de Serviços";

				// The lambda only names Id, so the list is sorted by service code unless the user
				// changes it.
				args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
				args.GridPanel.SearchConfig.EntityInstance = entityInstance;
				args.GridPanel.EntityType = entityInstance.GetType();
				args.GridPanel.HasPagination = true;
				args.GridPanel.PageSize = 100;

				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Código", Width = 70, Alignment = Ext.Net.Alignment.Left });

				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Descrição", Width = 500, Renderer = new TextRenderer() });

				// The money columns use a DoubleRenderer, are fixed in width and have sorting
				// turned off.
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorUnitario, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Valor", Width = 90, Fixed = true, Alignment = Ext.Net.Alignment.Left, Renderer = new DoubleRenderer(null), Sortable = false });

				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorBaseComissao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Valor Base", Width = 90, Fixed = true, Alignment = Ext.Net.Alignment.Left, Renderer = new DoubleRenderer(null), Sortable = false });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Comissao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Comissão", Width = 90, Fixed = true, Alignment = Ext.Net.Alignment.Left, Renderer = new DoubleRenderer(null), Sortable = false });

				
				// The path through ServicoGrupo adds columns from the related group, and sorting
				// is turned off for both of them.
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ServicoGrupo.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Grupo", Width = 70, Fixed = true, Alignment = Ext.Net.Alignment.Left, Sortable = false });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ServicoGrupo.Descricao, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Descrição", Width = 300, Fixed = true, Renderer = new TextRenderer(), Sortable = false });
			}
			catch (Exception ex)
			{
				// Errors here are reported the same way as in the filter handler.
				ex.ShowNotificationError();
			}
		}

		#endregion

		/// <summary>
		/// This hides Page.Master with a typed cast, so using another master type throws
		/// InvalidCastException on first access.
		/// </summary>
		public new WMCadastro Master
		{
			get { return (WMCadastro)base.Master; }
		}
	}
}

/*
 * Sets up the search page that lists mobile device records. Each load points the master grid's
 * operation URL at the device edit page, then attaches two handlers to the master's
 * CadastroConsulta. The filter handler builds five filters. The grid handler sets the title,
 * orders by Id, pages 100 rows and adds five matching columns. Both handlers use a fresh
 * MobileDispositivoVO whose properties are named through lambdas. Any exception in either handler
 * is caught and only its message is shown.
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

using PelnoDex.Web.UI.Entity.Extensions;

using PelnoDex.Domain.Entities.Cadastro.Mobile;
using PelnoDex.Web.Gui.Master.Pages;


namespace PelnoDex.Web.Cadastros.Mobile
{
	/// <summary>
	///	Code behind do WebPage <see cref="FrmCad_MobileDispositivo" />
	/// </summary>
	public partial class FrmCad_MobileDispositivo : WPCadastro
	{
		#region Eventos da Página

		protected override void Page_Load(object sender, EventArgs e)
		{
			// The base load runs before the master's consulta is touched here.
			base.Page_Load(sender, e);
			// The grid's SearchConfig carries this path to the edit page, so it must match that
			// page's real location.
			Master.CadastroConsulta.GridPanel.SearchConfig.UrlCadastroOperacao = "~/Cadastros/Mobile/FrmCad_MobileDispositivoOperacao.aspx";

			// Page objects are rebuilt per request, so the handlers are attached again on every
			// load.
			Master.CadastroConsulta.PrepareGridFiltersAfterXml += CadastroConsulta_PrepareGridFiltersAfterXml;
			Master.CadastroConsulta.AferPrepareGrid += CadastroConsulta_AferPrepareGrid;
		}

		#endregion

		private void CadastroConsulta_AferPrepareGrid(ConsultaEventArgs args)
		{
			try
			{
				var entityInstance = new MobileDispositivoVO();
				Master.Master.Title = "Consulta de dispositivos cadastrados";

				// The lambda only names the Id property, so rows are sorted by code by default.
				args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.Id);
				args.GridPanel.SearchConfig.EntityInstance = entityInstance;

				args.GridPanel.EntityType = entityInstance.GetType();
				// With pagination on, at most 100 rows are shown per page.
				args.GridPanel.HasPagination = true;
				args.GridPanel.PageSize = 100;

				// The column headers match the filter labels below, so each grid column has a
				// filter.
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Código", Width = 20 });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Empresa", Width = 50 });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Usuario, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Usuário", Width = 50 });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Modelo", Width = 50 });
				ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Emei, new PelnoDex.Web.UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Emei", Width = 50 });
			}
			catch (Exception ex)
			{
				// Only the message text reaches the user, and the stack trace is dropped.
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		private void CadastroConsulta_PrepareGridFiltersAfterXml()
		{
			try
			{
				var entityInstance = new MobileDispositivoVO();
				// The filter set is started from the same entity type before any filter is added.
				Master.CadastroConsulta.GridPanel.InitFilters(entityInstance, false, false, false);

				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Código");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Usuario, "Usuário");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo");
				Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.Emei, "Emei");
			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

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

/*
 * Master page that connects its embedded search-grid control to the outer master pages. On every
 * load it gives the control the grand-master page, subscribes a grid-preparation handler and hands
 * over the hidden pre-filter field. When the control prepares its grid, the handler looks up the
 * current page's configuration by its app-relative path. If that page is flagged as not
 * auto-loading, the handler switches off automatic loading of the grid's primary store. The
 * preference button and the filter-preparation event simply forward to the parent master and the
 * search control.
 */
namespace PelnoDex.Web.Gui.Master.Pages
{
	using System;

	using PelnoDex.Business.Sistema;
	using PelnoDex.Core;
	using PelnoDex.Domain.Entities.Cadastro.Seguranca;
	using PelnoDex.Domain.Entities.Sistema;
	using PelnoDex.Web.Gui.Controls;
	using PelnoDex.Web.UI.Entity.Controls;
	using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
	using PelnoDex.Web.UI.Entity.Master.Pages;
    using PelnoDex.Web.UI.Utils;

	using Ext.Net;

    using Veltatec.Base.Utils;

    public partial class WMCadastro : WMGenericClass, IVeltatecMaster
    {
        public Button ButtonPreference
        {
            get { return this.Master.ButtonPreference; }
            set { this.Master.ButtonPreference = value; }
        }

        /// <summary>
        /// Subscriptions are forwarded directly to the control's event, so handlers are attached to
        /// CadastroConsulta and not to this master.
        /// </summary>
        public event Action PrepareGridFilters
        {
            add { CadastroConsulta.PrepareGridFilters += value; }
            remove { CadastroConsulta.PrepareGridFilters -= value; }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Send Grid configuration to Sub Component
                CadastroConsulta.Master = Master.Master;
                CadastroConsulta.PrepareGrid += CadastroConsultaFrmLoad;
                // The control's grid reads its pre-filters from this master's hidden field.
                CadastroConsulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        void CadastroConsultaFrmLoad(ConsultaEventArgs args)
        {
            // Pages missing from the repository keep whatever AutoLoad setting the grid already
            // has.
            if (!Repository.Paginas.ContainsKey(Request.AppRelativeCurrentExecutionFilePath))
            {
                return;
            }

            var currentPageVO = Repository.Paginas[Request.AppRelativeCurrentExecutionFilePath];

            // This handler only ever turns AutoLoad off and never sets it back to true.
            if(currentPageVO.IsNotAutoLoad)
            {
                CadastroConsulta.GridPanel.StorePrimary.AutoLoad = false;
            }
        }

        /// <summary>
        /// Hides the base Master with a typed cast, so an outer master that is not a
        /// WMGenericDefault throws InvalidCastException here.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}

/*
 * Hosts a page with a back button and two buttons that post back to server-side click handlers,
 * each reporting any failure through ShowApplicationError. Page_Load attaches those handlers on
 * every request; only on the first request does it make the back button close the container that
 * holds the page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Ext.Net;
using log4net;
using PelnoDex.Business;
using PelnoDex.Business.Utils;
using PelnoDex.Core;
using PelnoDex.Core.Enums;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Operacoes;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;

namespace PelnoDex.Web.Operacoes.EFD
{
    public partial class FrmPafEnvioFisco : Gui.Web.Pages.WPGenerica
    {
        #region Properties
        /// <summary>
        /// Shadows the inherited Master so callers get it typed as WMGenericBase; the cast throws
        /// InvalidCastException if the page runs under a master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master; }
        }
        #endregion

        #region Page events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Event subscriptions are not kept between requests, so they are attached on every
            // load, postbacks included, for a click to reach its handler.
            this.btnFiscoReducaoZ.DirectClick += BtnFiscoReducaoZ_DirectClick;
            this.btnFiscoEstoque.DirectClick += BtnFiscoEstoque_DirectClick;

            if (!this.IsPostBack)
            {
                // Appends the script from GetDestroyParentControl to the back button's client
                // click handler, so going back removes the enclosing container instead of loading
                // another page.
                this.btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
                this.btnVoltar.IsBlockScreen = false;                
            }
        }

        private void BtnFiscoReducaoZ_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                // A failure is shown by its message alone instead of propagating out of the click.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void BtnFiscoEstoque_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

       
        #endregion

       
    }
}

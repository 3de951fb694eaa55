/*
 * Hosts three CalreLia user controls, each in its own panel of a tab panel, and adds little logic
 * of its own. It switches the grid view mode in PreInit and wires the cancel button's client click
 * on the first request.
 */
using Ext.Net;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.EFD
{
    public class FrmCentralCalreLia : WPGenerica
    {
        protected Web.UI.Entity.Controls.PPanel panelButtons;
        protected Web.UI.Entity.Controls.PButton btnCancelar;
        protected Web.UI.Entity.Controls.PTabPanel tabPanelPrincipal;
        protected Web.UI.Entity.Controls.PPanel panelCalreLiaConsultaEmbalagens;
        protected Gui.UserControls.CalreLia.UcConsultaProdutosCalreLia UcConsultaProdutosCalreLia;
        protected Web.UI.Entity.Controls.PPanel panelCalreLiaSaneamento;
        protected Gui.UserControls.CalreLia.UcProdutoSaneamentoPorEanCalreLia UcProdutoSaneamentoPorEanCalreLia;
        protected Web.UI.Entity.Controls.PPanel panelCalreLiaSaneamentoPorDescricao;
        protected Gui.UserControls.CalreLia.UcProdutoSaneamentoPorDescricaoCalreLia UcProdutoSaneamentoPorDescricaoCalreLia;

        public new Gui.Master.Pages.WMGenericBase Master
        {
            get
            {
                return ((Gui.Master.Pages.WMGenericBase)base.Master);
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Running in PreInit, after the base call, sets the locking grid view for this context
            // before the page's controls go through Init.
            UcGridPanel.SetLockingGridView(this.Context);
        }
        
        /// <summary>
        /// Adds nothing beyond the base behaviour.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e); //Sempre a primeira chamada

            if (!IsPostBack)
            {
                // Appends the client script from ControlUtils.GetDestroyParentControl to the
                // cancel button's click handler; the guard limits this to the first request, so
                // postbacks do not append it again.
                btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl(); 
            }
        }
    }
}

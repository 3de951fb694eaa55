/*
 * Master page that forwards buttons, the resource manager and button-layout calls to
 * WMGenericBase. On the first load it prepares every form field on the page: it marks inactive
 * fields, adds the "*" label separator and sets the initial focus.
 */
using System;
using System.Collections.Generic;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Sistema;
using PelnoDex.Web.UI.Utils;
using Ext.Net;

namespace PelnoDex.Web.Mobile.Gui.Master.Pages
{
    public partial class WMGenericDefault : WMGenericDefaultClass
    {
        public ResourceManager ResourceManagerGenerico { get { return Master.ResourceManagerGenerico; } }

        public List<PButton> Buttons { get { return Master.Buttons; } }

        public string Title { get; set; }

        public void SetButtonsCancelarConfirmarSair() {
            Master.SetButtonsCancelarConfirmarSair();
        }
        public void SetButtonsCancelarConfirmar() {
            Master.SetButtonsCancelarConfirmar();
        }
        public void SetButtonsConfirmarSair() {
            Master.SetButtonsConfirmarSair();
        }
        public void SetButtonsSair() {
            Master.SetButtonsSair();
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Runs only on the initial request, so postbacks keep the focus and field state the
            // user already has.
            if (!IsPostBack)
            {
                ControlUtils.SetCamposInativosNoContainer(Page);
                ControlUtils.SetLabelSeparatorDoTextBox(Page, "*");

                //Seta o focus no campo principal ou no primeiro campo ativo
                if (!ControlUtils.SetFocusPrincipal(Page))
                {
                    ControlUtils.SetFocusNoPrimeiroCampoAtivo(Page);
                }
            }
        }

        /// <summary>
        /// Throws if the enclosing master is not a WMGenericBase.
        /// </summary>
        public WMGenericBase Master { get { return (WMGenericBase)base.Master; } }
    }
}

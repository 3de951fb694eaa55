/*
 * Calendar page whose load runs the base load, then subscribes to the WMOperacao master's
 * OnFrmLoad event.
 */
using System;
using PelnoDex.Business;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Presentation;

namespace PelnoDex.Web.Utilidades
{
    /// <summary>
    /// Página de gui do calendário
    /// </summary>    
    public partial class FrmCalendario : WPGenerica
    {
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmOperacaoLoadEventArgs args)
        {
        }

        public WMOperacao Master
        {
            // Hides the base Master and casts it; under any other master type the cast throws
            // InvalidCastException.
            get { return (WMOperacao)base.Master; }
        }
    }
}

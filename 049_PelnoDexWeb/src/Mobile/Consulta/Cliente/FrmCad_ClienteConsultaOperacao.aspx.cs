/*
 * Configures an operation page whose master raises a form-load event that carries flags. Page_Load
 * first runs the base load and then subscribes a handler to that event. The handler turns off the
 * master's automatic filling of both entity and form and marks saving as manual. It only sets
 * these three flags on the event arguments and loads or saves nothing itself.
 */
using System;
using System.Web;
using System.Web.UI;
using Ext.Net;
using System.Web.UI.WebControls;
using PelnoDex.Web.Arguments;
using Veltatec.Data.Utils;
using PelnoDex.Web;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Web.Mobile.Consulta.Cliente
{
    public partial class FrmCad_ClienteConsultaOperacao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        #region Controles ASP.Net

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        #endregion

        #region Propriedades
        /// <summary>
        /// Re-types the inherited Master as the mobile WMCadastroOperacao so that OnFrmLoad is
        /// reachable; the cast throws under any other master.
        /// </summary>
        public new PelnoDex.Web.Mobile.Gui.Master.Pages.WMCadastroOperacao Master
        {
            get { return (PelnoDex.Web.Mobile.Gui.Master.Pages.WMCadastroOperacao)base.Master; }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Evento de carregamento da página
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            //Adiciona evento ao form
            Master.OnFrmLoad += Master_OnFrmLoad;

        }

        /// <summary>
        /// Evento de preenchimento dos dados na tela
        /// </summary>
        /// <param name="args"></param>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            try
            {
                // With both fill flags false, the master is told not to copy data between the
                // entity and the form on its own.
                args.IsAutomaticallyFillEntity = false;
                args.IsAutomaticallyFillForm = false;
                args.IsManualSave = true;
            }
            catch
            {
                // Rethrows the same exception unchanged, so the catch adds no handling.
                throw;
            }
        }
        #endregion
    }
}

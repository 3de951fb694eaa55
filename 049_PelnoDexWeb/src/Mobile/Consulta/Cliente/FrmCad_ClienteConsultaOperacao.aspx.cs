using System;
using System.Web;
using System.Web.UI;
using Ext.Net;
using PelnoDex.Domain.Avaliacao;
using PelnoDex.Entity.Interface;
using System.Web.UI.WebControls;
using PelnoDex.Extensions;
using PelnoDex.Web.Arguments;
using PelnoDex.Business.Notificacao;
using PelnoDex.Business.Gestao;
using Veltatec.Data.Utils;
using PelnoDex.Data;
using PelnoDex.Entity;
using PelnoDex.Web.Utils;
using PelnoDex.Domain.Componente;
using PelnoDex.Business.Sistema.Parametro;
using PelnoDex.Entity.Parameter;
using PelnoDex.Business.Anexo;
using PelnoDex.Business.Avaliacao;
using PelnoDex.Domain.Entities.Anexo;
using PelnoDex.Web;
using PelnoDex.Domain.Entities.Avaliacao;
using PelnoDex.Domain.Entities.Gestao;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Notificacao;
using PelnoDex.Business.Cadastro;

namespace PelnoDex.Web.Mobile.Consulta.Cliente
{
    public partial class FrmCad_ClienteConsultaOperacao : PelnoDex.Web.Mobile.Gui.Web.Pages.WPGenerica
    {
        #region Controles ASP.Net

        protected global::Ext.Net.BorderLayout layoutPrincipal;

        #endregion

        #region Propriedades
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
                // With both automatic fills off, the master neither copies entity values into the
                // form nor copies form values back into the entity.
                args.IsAutomaticallyFillEntity = false;
                args.IsAutomaticallyFillForm = false;
                // Saving is switched to manual, so the page handles the save itself rather than
                // the master saving on its own.
                args.IsManualSave = true;
            }
            catch
            {
                // A bare throw rethrows with the original stack trace, so callers see the same
                // exception as without the try block.
                throw;
            }
        }
        #endregion
    }
}

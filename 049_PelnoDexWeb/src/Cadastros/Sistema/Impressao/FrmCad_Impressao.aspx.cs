/*
 * Handles deletion of a print record from the search screen by hooking the master's delete-menu
 * click. After confirmation it deletes the selected record by primary key, notifies the user and
 * reloads the grid.
 */
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;

namespace PelnoDex.Web.Cadastros.Sistema.Impressao
{
    public class FrmCad_Impressao : WPCadastro
    {

        #region [ Eventos ]
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            this.Master.CadastroConsulta.MenuExcluir.DirectEvents.Click.Event += MenuExcluir_Click;
        }

        #endregion

        #region [ Métodos Private ]

        private void MenuExcluir_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Only the exact string "true" goes on; any other value, including "True", leaves
                // the record untouched.
                if (e.ExtraParams["confirmaExclusao"] != "true") { return; }

                ImpressaoVO impressaoVO = new ImpressaoVO();
                // The key comes from the grid's selected row, and nothing else in the entity is
                // filled before deleting.
                Veltatec.Data.Framework.Util.ManagedEntityUtils.SetPrimaryKey(impressaoVO, this.Master.CadastroConsulta.GetSelectedId);

                Veltatec.Data.Utils.EntityUtils.DeleteSingleOperation(impressaoVO);

                ControlUtils.ShowNotification("Registro excluído com sucesso.", Ext.Net.Icon.ApplicationEdit);
                this.Master.CadastroConsulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // On failure only the message is shown, and the grid is not reloaded.
                ControlUtils.ShowNotificationError(ex.Message);
            }
        }

        #endregion

        #region [ Atributos ]
        /// <summary>
        /// Typed Master; the cast throws InvalidCastException if the page's master is not
        /// WMCadastro.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMCadastro Master { get { return (PelnoDex.Web.Gui.Master.Pages.WMCadastro)base.Master; } }

        #endregion
    }
}

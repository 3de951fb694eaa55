/*
 * Edit form for a PIS CST record whose own logic is binding the code, description, entry and taxed
 * controls to EfdCstPisVO properties when the master raises its form-load event. No manual fill or
 * save handlers are registered in this class, so it adds nothing beyond these bindings.
 */
using Veltatec.Data.Framework.Enum;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_CST_PISOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PCheckBox chkTributada;
        protected PCheckBox chkEntrada;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Attached on every load because each request gets new page and master objects, so
            // earlier subscriptions are gone.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }
        #region Eventos FORM
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Only the target of the property expressions that tell each control which entity
            // column it edits.
            EfdCstPisVO entityInstance = new EfdCstPisVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            chkEntrada.SetDataColumn(() => entityInstance.IsEntrada);
            chkTributada.SetDataColumn(() => entityInstance.IsTributada);
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Obtém a página mestre que contém os controles internos do formulário.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
        #endregion
    }
}

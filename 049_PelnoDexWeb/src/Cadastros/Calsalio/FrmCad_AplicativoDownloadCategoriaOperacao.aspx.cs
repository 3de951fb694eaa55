/*
 * Edit page for a download category. When the master raises its form-load event, it binds the code
 * and description text boxes to the category's Id and Descricao members. It leaves the form-load
 * arguments as they arrive, unlike the application-download edit page, which switches to manual
 * fill and save.
 */
namespace PelnoDex.Web.Cadastros.Calsalio
{
    using System;
    using PelnoDex.Domain.Entities.Cadastro.Calsalio;
    using PelnoDex.Web.Arguments;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls;

    public partial class FrmCad_AplicativoDownloadCategoriaOperacao : WPCadastroOperacao
    {
        #region Protected methods
        /// <summary>
        /// Evento chamado quando a página carregado
        /// </summary>
        /// <param name="sender">Objeto sender</param>
        /// <param name="e">Objeto EventArgs que contém os dados do evento</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The handler is subscribed during load, so it only sees an OnFrmLoad that the master
            // raises after this point.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }
        #endregion

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The new instance only gives the lambdas members to name; none of its values are read
            // here.
            AplicativoDownloadCategoriaVO entityInstance = new AplicativoDownloadCategoriaVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        /// <summary>
        /// Propriedade que obtém o master page.
        /// </summary>
        public WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}

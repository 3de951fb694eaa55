/*
 * Binds the two text boxes of a simple edit page to PessoaFisicaTrabalhoFuncaoVO. It subscribes to
 * the master's OnFrmLoad event on every page load, and the handler maps txtCodigo to Id and
 * txtDescricao to Descricao.
 */
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace PelnoDex.Web.Cadastros.Pessoa
{
    public partial class FrmCad_PessoaFisicaTrabalhoFuncaoOperacao : WPCadastroOperacao
    {
        #region WebPage Events

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscribed again on every request because each request builds a new page object and
            // handlers from earlier requests are gone.
            Master.OnFrmLoad += new Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        #endregion

        #region Private Methods

        private void Master_OnFrmLoad(Arguments.FrmLoadEventArgs args)
        {
            // The instance only supplies property selectors for SetDataColumn; its values are not
            // used.
            PessoaFisicaTrabalhoFuncaoVO entityInstance = new PessoaFisicaTrabalhoFuncaoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        #endregion

        #region Properties


        /// <summary>
        /// Typed view of Page.Master; a cast exception is thrown if the page is hosted in another
        /// master type.
        /// </summary>
        public WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion
    }
}

/*
 * Edit form for a product family (ProdutoFamiliaVO). Page_Load subscribes to the master's
 * OnFrmLoad, and that handler binds txtCodigo to Id and txtDescricao to Descricao, so reading and
 * saving go through the master's form machinery.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Utils;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;

namespace PelnoDex.Web.Cadastros.Produto.Tabelas
{
    public partial class FrmCad_ProdutoFamiliaOperacao : WPCadastroOperacao
    {
        #region CONTROLES DA PAGINA
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        #endregion

        #region Página
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Must be subscribed here, before the master raises OnFrmLoad; a later subscription
            // would leave the text boxes unbound.
            Master.OnFrmLoad += Master_OnFrmLoad;
        }
        #endregion

        #region Eventos
        /// <summary>
        /// The new entity only supplies typed property expressions; none of its values are read.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            ProdutoFamiliaVO entityInstance = new ProdutoFamiliaVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }
        #endregion

        #region Atributos
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }
        #endregion
    }
}

/*
 * Edit page for a bank record. Each Page_Load subscribes to the master's form-load event, and that
 * handler binds the code and description text boxes to the Id and Descricao columns of
 * FinanceiroBancoVO.
 */
using System;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Financeiro
{

    public partial class FrmCad_FinanceiroBancoOperacao : WPCadastroOperacao
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // The instance only supplies the property expressions for the bindings, and none of
            // its values are read here.
            var entityInstance = new FinanceiroBancoVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

        #endregion
        #region Delegates


        #endregion
        #region Metodos


        #endregion
    }
}

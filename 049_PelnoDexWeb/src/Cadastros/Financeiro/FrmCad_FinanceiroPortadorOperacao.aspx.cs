/*
 * Binds the portador edit form's code and description boxes to FinanceiroPortadorVO's Id and
 * Descricao when the operation master raises its form-load event.
 */
using System;
using System.Web.UI.WebControls;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Arguments;

namespace PelnoDex.Web.Cadastros.Financeiro
{
    public class FrmCad_FinanceiroPortadorOperacao : WPGenerica
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
        }

        /// <summary>
        /// The VO instance is only the target of the property expressions passed to SetDataColumn.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            var porador = new FinanceiroPortadorVO();
            txtCodigo.SetDataColumn(() => porador.Id);
            txtDescricao.SetDataColumn(() => porador.Descricao);
        }

        /// <summary>
        /// Casting base.Master to WMCadastroOperacao gives access to OnFrmLoad.
        /// </summary>
        public new WMCadastroOperacao Master { get { return (WMCadastroOperacao)base.Master; } }
    }
}

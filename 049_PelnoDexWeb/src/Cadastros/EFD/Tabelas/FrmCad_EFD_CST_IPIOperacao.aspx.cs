/*
 * Edit form for an IPI CST record whose own logic is binding the code, description, taxed and
 * entry controls to EfdCstIpiVO properties when the master raises its form-load event. Unlike the
 * ICMS form, this class registers no manual fill or save handlers, so it adds nothing beyond these
 * bindings.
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
    public partial class FrmCad_EFD_CAST_IPIOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PCheckBox chkEntrada;
        protected PCheckBox chkTributada;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Subscribed again on each request, since the page and master objects are rebuilt per
            // request.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
        }

        #region Eventos FORM
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Used only as the target of the property expressions; its field values are not read
            // here.
            EfdCstIpiVO entityInstance = new EfdCstIpiVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            chkTributada.SetDataColumn(() => entityInstance.IsTributada);
            chkEntrada.SetDataColumn(() => entityInstance.IsEntrada);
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

/*
 * Registration page for TipoEntradaDiversaEstoqueVO, inside a WMCadastroOperacao master. On each
 * request Page_Load subscribes to the master's form-load event. That handler binds the code,
 * description and two flag controls to entity properties. It also configures two search fields
 * that resolve related RegraTributariaVO and TipoSaidaDiversaEstoqueVO records. The page registers
 * no manual fill or save handlers, so everything else is left to the master and its base page.
 */
using Veltatec.Data.Framework.Criteria;
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using System;
using System.Linq;
using System.Web.UI;

namespace PelnoDex.Web.Cadastros.Estoque
{
    /// <summary>
    /// Derives from WPCadastroOperacao, so page behaviour beyond these bindings comes from that
    /// base.
    /// </summary>
    public class FrmCad_TipoEntradaDiversaEstoqueOperacao : WPCadastroOperacao
    {
        #region Controles

        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PEntitySearchField txtRegraTributaria;
        protected PTextBox txtRegraTributariaDescricao;
        protected PEntitySearchField txtTipoSaidaDiversaEstoque;
        protected PTextBox txtTipoSaidaDiversaEstoqueDescricao;
        protected PCheckBox chkIsSupervisionado;
        protected PCheckBox chkIsUtilizarPrecoVenda;

        #endregion

        #region Propriedades

        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion

        #region Page_Load

        /// <summary>
        /// The form-load handler is attached on every request because the master raises it during
        /// the current request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += new FrmLoadEventHandler(this.Master_OnFrmLoad);
        }

        #endregion

        #region Master_OnFrmLoad -- Evento OnFrmLoad da Master
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            #region Inicializando Entidades

            // Instance used only inside the binding expressions, which tie each control to a
            // property. Its values are not read.
            TipoEntradaDiversaEstoqueVO entityInstance = new TipoEntradaDiversaEstoqueVO();

            #endregion

            #region Objetos

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            this.chkIsSupervisionado.SetDataColumn(() => entityInstance.IsSupervisionado);
            this.chkIsUtilizarPrecoVenda.SetDataColumn(() => entityInstance.IsUtilizarPrecoVenda);

            this.txtRegraTributaria.SetDataColumn(() => entityInstance.RegraTributaria);
            this.txtRegraTributaria.DefaultTextControl = this.txtRegraTributariaDescricao;
            // The column list comes from the default text expressions of a fresh
            // RegraTributariaVO, so the search field fetches the same fields that entity uses for
            // its display text.
            this.txtRegraTributaria.ExpressionList = new RegraTributariaVO().DefaultTextExpressions.ToArray();
            this.txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            // The trigger click and special-key events go to shared handlers, which use the search
            // page named in ConsultaUrl.
            this.txtRegraTributaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRegraTributaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            // Set up exactly like the RegraTributaria field, but for TipoSaidaDiversaEstoqueVO and
            // its own search page.
            this.txtTipoSaidaDiversaEstoque.SetDataColumn(() => entityInstance.TipoSaidaDiversaEstoque);
            this.txtTipoSaidaDiversaEstoque.DefaultTextControl = this.txtTipoSaidaDiversaEstoqueDescricao;
            this.txtTipoSaidaDiversaEstoque.ExpressionList = new TipoSaidaDiversaEstoqueVO().DefaultTextExpressions.ToArray();
            this.txtTipoSaidaDiversaEstoque.ConsultaUrl = "~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx";
            this.txtTipoSaidaDiversaEstoque.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoSaidaDiversaEstoque.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            #endregion
        }
        #endregion
    }
}

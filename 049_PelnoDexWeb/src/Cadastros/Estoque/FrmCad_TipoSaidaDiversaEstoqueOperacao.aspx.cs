/*
 * Builds the edit form for a "tipo saida diversa" stock record on a WMCadastroOperacao master.
 * Page_Load subscribes Master_OnFrmLoad, which binds each form control to a property of
 * TipoSaidaDiversaEstoqueVO. Two lookup fields, RegraTributaria and TipoEntradaDiversaEstoque,
 * each get a description textbox, display expressions, a consulta page and trigger and key
 * handlers. With these, users can search for the related record on that record's own list page.
 */
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;

namespace PelnoDex.Web.Cadastros.Estoque
{
    public partial class FrmCad_TipoSaidaDiversaEstoqueOperacao : WPCadastroOperacao
    {
        #region Public

        /// <summary>
        /// Typed view of the master, needed to reach OnFrmLoad. The cast throws if the master is
        /// another type.
        /// </summary>
        public new WMCadastroOperacao Master
        {
            get { return (WMCadastroOperacao)base.Master; }
        }

        #endregion

        #region Life Cycle

        protected override void Page_Load(Object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            // Subscribed on every request, so the binding in Master_OnFrmLoad runs whenever the
            // master raises OnFrmLoad.
            this.Master.OnFrmLoad += Master_OnFrmLoad;
        }

        #endregion

        #region Events
        /// <summary>
        /// The empty VO exists only so the lambdas can name columns; the args parameter is not
        /// read.
        /// </summary>
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            TipoSaidaDiversaEstoqueVO entityInstance = new TipoSaidaDiversaEstoqueVO();

            this.txtCodigo.SetDataColumn(() => entityInstance.Id);
            this.txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            this.chkIsSupervisionado.SetDataColumn(() => entityInstance.IsSupervisionado);
            txtRegraTributaria.SetDataColumn(() => entityInstance.RegraTributaria);
            // The description textbox shows the text of the selected rule next to the code field.
            txtRegraTributaria.DefaultTextControl = txtRegraTributariaDescricao;
            // The display expressions come from a new RegraTributariaVO, read through the Entity
            // type, and are copied into an array.
            txtRegraTributaria.ExpressionList = ((Entity)new RegraTributariaVO()).DefaultTextExpressions.ToArray();
            txtRegraTributaria.ConsultaUrl = "~/Cadastros/EFD/FrmCad_RegraTributaria.aspx";
            // The shared handlers from UserControlsExtension open the consulta when the trigger is
            // clicked or a special key is pressed.
            this.txtRegraTributaria.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtRegraTributaria.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            this.txtTipoEntradaDiversaEstoque.SetDataColumn(() => entityInstance.TipoEntradaDiversaEstoque);
            this.txtTipoEntradaDiversaEstoque.DefaultTextControl = this.txtTipoEntradaDiversaEstoqueDescricao;
            this.txtTipoEntradaDiversaEstoque.ExpressionList = ((Entity)new TipoEntradaDiversaEstoqueVO()).DefaultTextExpressions.ToArray();
            // Opens the entry-type grid page so the user can pick the linked entry type.
            this.txtTipoEntradaDiversaEstoque.ConsultaUrl = "~/Cadastros/Estoque/FrmCad_TipoEntradaDiversaEstoque.aspx";
            this.txtTipoEntradaDiversaEstoque.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            this.txtTipoEntradaDiversaEstoque.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
        }
        #endregion
    }
}

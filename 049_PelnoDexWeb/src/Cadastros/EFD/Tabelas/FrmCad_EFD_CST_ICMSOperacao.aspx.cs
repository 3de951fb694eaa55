/*
 * Edit form for an ICMS CST record: code, description and four flags are bound to EfdCstIcmsVO,
 * while the IsEfetuaPartilhaIcms flag lives in a separate EfdCstIcmsParametrosVO keyed by the same
 * id. Page_Load subscribes three master-page events. The form-load handler sets the column
 * bindings, and the manual fill handler reads the parameters record into its checkbox. The manual
 * save handler writes the record back through the operation's entity manager and attaches it to
 * the CST entity.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Utils;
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
    public partial class FrmCad_EFD_CST_ICMSOperacao : WPCadastroOperacao
    {
        protected PPanel pnlPrincipal;
        protected PTextBox txtCodigo;
        protected PTextBox txtDescricao;
        protected PCheckBox chkTributada;
        protected PCheckBox chkReducao;
        protected PCheckBox chkSubstituicaoTributaria;
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkSimplesNacional;
        /// <summary>
        /// Not bound with SetDataColumn; the manual fill and save handlers below read and write its
        /// value.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.PCheckBox chkIsEfetuaPartilhaIcms;

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // Handlers are attached on every load because Web Forms builds new page and master
            // objects for each request.
            Master.OnFrmLoad += new PelnoDex.Web.Delegates.FrmLoadEventHandler(Master_OnFrmLoad);
            Master.OnManualFillForm += new PelnoDex.Web.Delegates.ManualOperationEventHandler(Master_ManualFillForm);
            Master.OnManualSaveEntity += new PelnoDex.Web.Delegates.ManualOperationEventHandler(Master_ManualSaveEntity);
        }

        #region Eventos FORM
        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // This instance is only the target of the property expressions that tell each control
            // which entity column it edits.
            EfdCstIcmsVO entityInstance = new EfdCstIcmsVO();
            txtCodigo.SetDataColumn(() => entityInstance.Id);
            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            chkTributada.SetDataColumn(() => entityInstance.IsTributada);
            chkReducao.SetDataColumn(() => entityInstance.IsReducao);
            chkSubstituicaoTributaria.SetDataColumn(() => entityInstance.IsCobrancaSubstituicaoTributaria);
            chkSimplesNacional.SetDataColumn(() => entityInstance.IsSimplesNacional);
        }
        private void Master_ManualFillForm(ManualOperationEventArgs args)
        {
            var cstIcms = (EfdCstIcmsVO)args.EntityInstance;

            var cstIcmsParametros = new EfdCstIcmsParametrosVO();
            // Finds the parameters record whose id equals the CST id, naming only
            // IsEfetuaPartilhaIcms in the expression list; unlike the save path, it passes no
            // entity manager.
            cstIcmsParametros = EntityUtils.GetEntityByCriteria(cstIcmsParametros,
              ExpressionList.New(() => cstIcmsParametros.IsEfetuaPartilhaIcms),
              DetachedCriteria.New(() => cstIcmsParametros.Id == cstIcms.Id));

            // A CST without a parameters record shows the box checked, so saving it unchanged
            // stores true.
            chkIsEfetuaPartilhaIcms.Checked = (cstIcmsParametros == null) ? true : cstIcmsParametros.IsEfetuaPartilhaIcms;
        }

        private void Master_ManualSaveEntity(ManualOperationEventArgs args)
        {
            var cstIcms = (EfdCstIcmsVO)args.EntityInstance;
            var cstIcmsParametros = new EfdCstIcmsParametrosVO();
            // Querying through args.EntityManager puts this read and the later save in the same
            // operation as the CST; the ?? supplies a blank instance when no record exists.
            cstIcmsParametros = EntityUtils.GetEntityByCriteria<EfdCstIcmsParametrosVO>(args.EntityManager, cstIcmsParametros,
               ExpressionList.New(() => cstIcmsParametros.IsEfetuaPartilhaIcms),
               DetachedCriteria.New(() => cstIcmsParametros.Id == cstIcms.Id))
               ?? new EfdCstIcmsParametrosVO();

            // Only a new instance needs the id; a loaded one already matched cstIcms.Id in the
            // query, so both records share one key.
            if (!cstIcmsParametros.IsLoaded)
                cstIcmsParametros.Id = cstIcms.Id;

            cstIcmsParametros.IsEfetuaPartilhaIcms = chkIsEfetuaPartilhaIcms.Checked;
            args.EntityManager.Save(cstIcmsParametros);

            cstIcms.CstIcmsParametros = cstIcmsParametros;
            // Reports to the master that the manual save succeeded.
            args.IsOperationOk = true;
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

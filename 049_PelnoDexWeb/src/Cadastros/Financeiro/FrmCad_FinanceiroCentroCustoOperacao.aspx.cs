/*
 * Edit page for a cost center that saves the record itself. The form-load handler binds the fields
 * to FinanceiroCentroCustoVO, wires the group and subgroup lookups and flags the save as manual.
 * The manual-save handler then copies the control values into the entity and saves it through the
 * master's entity manager. Only on the first request, the type combo is filled from
 * CentroDeCustoTipoEnum and set from the stored record named by the encrypted EntityKeyValues
 * query string, or to Receita when no record is found.
 */
using System;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Delegates;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Domain.Enums.Financeiro;

namespace PelnoDex.Web.Cadastros.Financeiro
{

    public partial class FrmCad_FinanceiroCentroCustoOperacao : WPGenerica
    {
        #region Eventos

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            Master.OnFrmLoad += Master_OnFrmLoad;
            Master.OnManualSaveEntity += Master_OnManualSaveEntity;
        }

        private void Master_OnFrmLoad(FrmLoadEventArgs args)
        {
            // Marks the save as manual, and the page then writes the entity itself in
            // Master_OnManualSaveEntity.
            args.IsManualSave = true;
            FinanceiroCentroCustoVO entityInstance = new FinanceiroCentroCustoVO();

            txtCodigo.SetDataColumn(() => entityInstance.Id);

            txtcCentroCustoGrupo.SetDataColumn(() => entityInstance.CentroCustoGrupo);
            // The group lookup pairs with txtNomeGrupo and points at the group listing page, and
            // the shared UserControlsExtension handlers react to its trigger click and special
            // key.
            txtcCentroCustoGrupo.DefaultTextControl = txtNomeGrupo;
            txtcCentroCustoGrupo.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoGrupo.aspx";
            txtcCentroCustoGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtcCentroCustoGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtcCentroCustoSubGrupo.SetDataColumn(() => entityInstance.CentroCustoSubGrupo);
            txtcCentroCustoSubGrupo.DefaultTextControl = txtNomeSubGrupo;
            txtcCentroCustoSubGrupo.ConsultaUrl = "~/Cadastros/Financeiro/FrmCad_FinanceiroCentroCustoSubGrupo.aspx";
            txtcCentroCustoSubGrupo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
            txtcCentroCustoSubGrupo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

            txtDescricao.SetDataColumn(() => entityInstance.Descricao);
            txtBalanco.SetDataColumn(() => entityInstance.Balanco);

            chkCompra.SetDataColumn(()=> entityInstance.IsCompra);
            chkInvestimento.SetDataColumn(()=> entityInstance.IsInvestimento);
            chkEmprestimo.SetDataColumn(()=> entityInstance.IsEmprestimo);

            // The combo is filled and preset only on the first request, so a postback does not
            // reset the type the user picked.
            if (!IsPostBack)
            {
                cmbTipoCentroDeCusto.FillFromEnum<CentroDeCustoTipoEnum>();

                FinanceiroCentroCustoVO centroDeCusto = new FinanceiroCentroCustoVO();
                // Loads only the Tipo column of the record whose keys come from the decrypted
                // EntityKeyValues query string.
                centroDeCusto = EntityUtils.GetEntityByCriteria<FinanceiroCentroCustoVO>(
                    centroDeCusto,
                    ExpressionList.New(() => centroDeCusto.Tipo),
                    DetachedCriteria.NewFromKeys<FinanceiroCentroCustoVO>(centroDeCusto, Request.QueryString["EntityKeyValues"].Decrypt()));

                // No record found means a new cost center, so the type defaults to Receita.
                // SetValueAndFireSelect also raises the select event, so anything that reacts to
                // the type runs on load.
                if (centroDeCusto != null)
                    cmbTipoCentroDeCusto.SetValueAndFireSelect((int)centroDeCusto.Tipo);
                else
                    cmbTipoCentroDeCusto.SetValueAndFireSelect((int)CentroDeCustoTipoEnum.Receita);
            }
        }

        private void Master_OnManualSaveEntity(ManualOperationEventArgs args)
        {
            // The master supplies the entity instance, and every bound field is copied back from
            // its control before the save, including Tipo read from the combo.
            var entityInstance = (FinanceiroCentroCustoVO)args.EntityInstance;
            entityInstance.SetEntityValue(txtcCentroCustoGrupo);
            entityInstance.SetEntityValue(txtcCentroCustoSubGrupo);
            entityInstance.Descricao = txtDescricao.Text;
            entityInstance.SetEntityValue(txtBalanco);
            entityInstance.SetEntityValue(chkCompra);
            entityInstance.SetEntityValue(chkInvestimento);
            entityInstance.SetEntityValue(chkEmprestimo);
            entityInstance.Tipo = cmbTipoCentroDeCusto.GetValue<CentroDeCustoTipoEnum>();
            args.EntityManager.Save(entityInstance);
            // Reported as successful right after Save returns, so if Save throws this line is
            // never reached.
            args.IsOperationOk = true;
        }

        public new WMCadastroOperacao Master => (WMCadastroOperacao)base.Master;

        #endregion
        #region Delegates


        #endregion
        #region Metodos


        #endregion
    }
}

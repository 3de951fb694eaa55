/*
 * Generates a monthly release password for a contract chosen in the txtContrato search field.
 * Choosing a contract fills cmbPeriodo with the periods of its valid addition. The confirm button
 * looks up the selected period and shows the LiberacaoCalsalioVO password in txtSenhaLiberacao.
 * Access depends on PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz and is checked both on
 * first load and on each confirm.
 */
using System;

using PelnoDex.Domain.Entities.Operacao.Calsalio;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;

using PelnoDex.Web.UI.Entity.Extensions;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Gui.Master.Pages;
using Veltatec.Base.Utils;
using PelnoDex.Business.Operacoes.Calsalio;
using System.Collections.Generic;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Business.Preferencias.Sistema.Liberacao;

namespace PelnoDex.Web.Operacoes.Calsalio
{
    public partial class FrmLiberacaoCalsalio : WPGenerica
    {
        #region [Eventos de Carregamento]

        public new WMGenericBase Master
        {
            get { return (WMGenericBase)base.Master; }
        }

        /// <summary>
        /// The search field is wired on every request. The permission check runs only on the first
        /// load; if it fails, the page shows "Acesso negado." and destroys its parent control.
        /// </summary>
        protected override void Page_Load(object sender, System.EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                ContratoCalsalioVO contrato = new ContratoCalsalioVO();
                
                txtContrato.SetDataColumn(() => contrato);

                txtContrato.DefaultTextControl = txtContratoDescricao;
                txtContrato.ConsultaUrl = "~/Consultas/Calsalio/FrmConsulta_FrmContratoCalsalio.aspx";
                txtContrato.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtContrato.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

                txtContrato.AddSearchComplete(contrato, TxtContrato_SearchComplete);

                if (!IsPostBack)
                {
                    mesPanel.Title = "Liberação Mensal Calsalio";

                    UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                    bool isActLikeAChampz = PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuarioLogado);

                    if (!isActLikeAChampz)
                    {
                        ControlUtils.ShowMessageBox("Acesso negado.");
                        ControlUtils.Call(ControlUtils.GetDestroyParentControl());
                    }                   
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills cmbPeriodo with one item per period, each labelled with its start and end dates,
        /// and uses the list index as the item's value. The combo is cleared first, so items from a
        /// previous contract do not remain.
        /// </summary>
        private void TxtContrato_SearchComplete(IEntity entity)
        {
            ContratoCalsalioVO contrato = (ContratoCalsalioVO)entity;
            ContratoAdicaoCalsalioVO contratoAditivo = ContratoCalsalioBusiness.GetContratoAdicaoValido(contrato);
            List<ContratoPeriodoCalsalio> periodos = ContratoCalsalioBusiness.GetPeriodos(contratoAditivo);
            int i = 0;

            cmbPeriodo.RemoveAll();

            foreach (ContratoPeriodoCalsalio periodo in periodos)
            {
                cmbPeriodo.AddItem(FormaterUtils.FormatDate(periodo.DataInical, "dd/MM/yyyy") + " - " + FormaterUtils.FormatDate(periodo.DataFinal, "dd/MM/yyyy"), i);
                i++;
            }

            // This sets the default selection. With 3 periods, i ends at 3 and index 2, the last
            // period, is selected. With 2 periods, i drops to 1 and index 0 is selected.
            if (periodos.Count == 2)
            {
                i--;
            }

            ControlUtils.Call(ExtHelper.SelectByIndex(cmbPeriodo, i - 1));
        }

        /// <summary>
        /// Repeats the permission check on every click. It then rebuilds the period list from the
        /// same contract and resolves the selected combo value as an index into that list.
        /// </summary>
        protected void btnConfirmarLiberacao_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                UsuarioVO usuarioLogado = PageUtils.GetUsuarioLogado(Page);

                if (!PreferenciaUsuarioLiberacaoBusiness.GetActLikeAChampz(PageUtils.GetEmpresaLogada(Page), usuarioLogado))
                    throw new Exception("Acesso negado.");

                ContratoCalsalioVO contrato = txtContrato.GetEntity<ContratoCalsalioVO>();
                ContratoAdicaoCalsalioVO contratoAditivo = ContratoCalsalioBusiness.GetContratoAdicaoValido(contrato);
                List<ContratoPeriodoCalsalio> periodos = ContratoCalsalioBusiness.GetPeriodos(contratoAditivo);
                // This assumes GetPeriodos returns the periods in the same order that was used to
                // fill the combo.
                ContratoPeriodoCalsalio periodoSelecionado = periodos[ConvertibleUtils.ToInteger(cmbPeriodo.SelectedItem.Value)];
                string msgLiberado = ContratoCalsalioBusiness.IsContratoLiberado(PageUtils.GetEmpresaLogada(Page), usuarioLogado, contratoAditivo);

                // A non-empty message from IsContratoLiberado is shown to the user, and execution
                // still continues to GetLiberacao.
                if (!StringUtils.IsEmpty(msgLiberado))
                {
                    ControlUtils.ShowMessageBox(msgLiberado);
                }

                LiberacaoCalsalioVO liberacao = ContratoCalsalioBusiness.GetLiberacao(PageUtils.GetUsuarioLogado(Page), contratoAditivo, periodoSelecionado.DataInical, periodoSelecionado.DataFinal);

                txtSenhaLiberacao.Text = liberacao.Senha;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        #endregion
    }
}

/*
 * Extends the master's NCM search view with two action menu items, a validity-date filter and two
 * validity-date grid columns. OnInit builds the menu items, and Page_Load subscribes to the search
 * control's grid preparation hooks. "Corrigir NCM" opens a separate correction page in a tab.
 * "Atualizar NCM" starts a long service call only after a yes/no confirmation calls back the
 * AtualizarNcmClick direct method. Each handler catches exceptions and shows the message as an
 * application error instead of letting it propagate.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.Arguments;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Web.UI.Rendering;
using Ext.Net;
using PelnoDex.Web.Util.Services;

namespace PelnoDex.Web.Cadastros.EFD.Tabelas
{
    public partial class FrmCad_EFD_NCM : WPCadastro
    {
        #region Eventos FORM
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            // The grid preparation hook supplies the grid whose search configuration receives the
            // two date columns; the XML hook is where the extra filter is registered.
            Master.CadastroConsulta.AferPrepareGrid += new ConsultaEventHandler(AfterPrepareGrid);
            Master.CadastroConsulta.PrepareGridFiltersAfterXml += new System.Action(PrepareGridFiltersAfterXml);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Built in OnInit with a fixed ID so the item exists with the same identity when a
            // later request delivers its click direct event.
            PMenuItem menuCorrigirNcm = new PMenuItem();
            menuCorrigirNcm.ID = "menuCorrigirNcm";
            menuCorrigirNcm.Text = "Corrigir NCM";
            menuCorrigirNcm.IconCls = "css-class-btnEditar";
            menuCorrigirNcm.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(MenuCorrigirNcm_Click);
            Master.CadastroConsulta.AddMenuItemAcoes(menuCorrigirNcm);

            PMenuItem menuAtualizarNcm = new PMenuItem();
            menuAtualizarNcm.ID = "menuAtualizarNcm";
            menuAtualizarNcm.Text = "Atualizar NCM";
            menuAtualizarNcm.IconCls = "css-class-icon-Atualizar";
            // Runs on the client: it shows a yes/no confirmation and passes the answer to
            // AtualizarNcmClick, so no server work starts until the user responds.
            menuAtualizarNcm.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atualizar NCM", "Essa operação levará alguns minutos. Deseja Continuar?", AtualizarNcmClick, null, Ext.Net.MessageBox.Icon.QUESTION);
            Master.CadastroConsulta.AddMenuItemAcoes(menuAtualizarNcm);
        }

        private void MenuCorrigirNcm_Click(object sender, DirectEventArgs e)
        {
            try
            {
                CorrigirNcm();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// The DirectMethod attribute exposes this method to client script under this namespace;
        /// ShowMask keeps a loading mask over the page while the update runs.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Cadastros.EFD.Tabelas", ShowMask = true)]
        public void AtualizarNcmClick(bool value)
        {
            try
            {
                // When value is false the method returns without updating or notifying.
                if (value)
                {
                    AtualizarNcmServiceUtils.AtualizarCestNcm();
                    ControlUtils.ShowNotification("Tabela de NCMs atualizada com sucesso.", Icon.Accept, 3500);
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void CorrigirNcm()
        {
            // Opens FrmCorrecaoNCM as a tab titled "Correção NCM" inside the search view's tab
            // panel, found by its client ID.
            ControlUtils.ShowTabCadOperacao(
                Master.CadastroConsulta.TabPanel.ClientID,
                null,
                "Correção NCM",
                this.Page,
                "~/Cadastros/EFD/FrmCorrecaoNCM.aspx");
        }

        private void PrepareGridFiltersAfterXml()
        {
            try
            {

                // InitFilters is called first, preparing the grid's filters for EfdNcmVO before
                // the extra one is added.
                EfdNcmVO entityInstance = new EfdNcmVO();
                Master.CadastroConsulta.GridPanel.InitFilters(entityInstance);
                // Keeps rows whose DataVigenciaFim is on or after the entered date: for a chosen
                // day D, an NCM ending on D or later is listed and one ending the day before is
                // not.
                Master.CadastroConsulta.GridPanel.AddFilter(() => entityInstance.DataVigenciaFim, OperatorEnum.GreaterThanOrEqual, "Data Vigência", filterName: "dataVigencia");

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void AfterPrepareGrid(ConsultaEventArgs args)
        {
            try
            {
                var ncm = new EfdNcmVO();

                // Both date columns are sortable, rendered as dates and given the same width of
                // 20.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => ncm.DataVigenciaInicio,
                          new ColumnMetaData() { Sortable = true, Header = "Vigência Inicio", Width = 20, Renderer = new DateRenderer() });

                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => ncm.DataVigenciaFim,
                          new ColumnMetaData() { Sortable = true, Header = "Vigência Final", Width = 20, Renderer = new DateRenderer() });
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        #endregion

        #region Propriedades
        /// <summary>
        /// Obtém a página mestre que contém os controles internos do formulário.
        /// </summary>
        public new WMCadastro Master
        {
            get { return (WMCadastro)base.Master; }
        }
        #endregion
    }
}

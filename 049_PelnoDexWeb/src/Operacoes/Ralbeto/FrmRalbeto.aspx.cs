/*
 * Lists the Ralbeto records of the logged-in company in a query grid and adds actions to the
 * grid's Acoes menu: resend, forward, reschedule and configuration. OnInit builds the menu items
 * and the operation control on every request. Page_Load hooks the grid's prepare events, which set
 * the columns, sort order and filters, including a fixed company pre-filter. Resend and forward
 * read the selected row and open ucRalbetoOperacao prefilled. Reschedule moves an Enviando or Erro
 * row back to AEnviar, saves three fields and reloads the grid.
 */
using Ext.Net;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Operacoes.Ralbeto;
using PelnoDex.Core.Utils;
using PelnoDex.Domain.Entities.Operacao.Ralbeto;
using PelnoDex.Domain.Enums.Servico.Ralbeto;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Data.Utils;
using PelnoDex.Web.Gui.Controls.Operacao.Ralbeto;
using PelnoDex.Web.UI.Utils;
using System;
using System.Web.UI;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Web.Gui;
using PelnoDex.Web.Gui.Web.Pages;

namespace PelnoDex.Web.Operacoes.Ralbeto
{
    /// <summary>
    /// The fields under Controles are never assigned in this class, so OnInit and Page_Load rely on
    /// them already being set when they run.
    /// </summary>
    public class FrmRalbeto : WPGenerica
    {
        /// <summary>
        /// Rebuilt in OnInit on every request and shared by EncaminharReenviar, which opens it, and
        /// ucRalbetoOperacao_RalbetoFinalizado, which hides it.
        /// </summary>
        protected UcRalbetoOperacao ucRalbetoOperacao { get; set; }

        #region Controles

        protected global::Ext.Net.BorderLayout layoutPrincipal1;
        protected global::PelnoDex.Web.UI.Entity.Controls.PPanel panelPrincipal;
        /// <summary>
        /// The grid's selected id drives resend, forward and reschedule, and its TabPanel hosts the
        /// configuration tab.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta GridConsultaRalbeto;
        /// <summary>
        /// Becomes the grid panel's HiddenPreFilters in Page_Load, so the company pre-filter added
        /// in GridConsultaRalbetoPrepareGridFilters has a field to live in.
        /// </summary>
        protected global::PelnoDex.Web.UI.Entity.Controls.PHidden HiddenRalbetoPreFilters;

        #endregion

        /// <summary>
        /// The menu items and their DirectEvents handlers are created on every request, including
        /// postbacks, because dynamically added controls must exist again before event handling for
        /// their click handlers to be found and run.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // The base initialization runs first, so WPGenerica's setup is done before any control
            // is added.
            base.OnInit(e);

            var menuReenvio = new PMenuItem
            {
                ID = "btnReenvio",
                Text = "Reenvio",
                IconCls = "css-class-icon-Send",
            };
            menuReenvio.DirectEvents.Click.Event += menuReenvio_DirectClick;
            // Items are appended in the order they are added, so the menu reads Reenvio,
            // Encaminhar, Reagendar, Configuração.
            GridConsultaRalbeto.AddMenuItemAcoes(menuReenvio);

            var menuEncaminhar = new PMenuItem
            {
                ID = "btnEncaminhar",
                Text = "Encaminhar",
                IconCls = "css-class-icon-Encaminhar",
            };
            menuEncaminhar.DirectEvents.Click.Event += menuEncaminhar_DirectClick;
            GridConsultaRalbeto.AddMenuItemAcoes(menuEncaminhar);

            var menuReagendar = new PMenuItem
            {
                ID = "menuReagendar",
                Text = "Reagendar",
                IconCls = "css-class-icon-clock"
            };
            menuReagendar.DirectEvents.Click.Event += menuReagendar_DirectClick;
            GridConsultaRalbeto.AddMenuItemAcoes(menuReagendar);
            
            // The operation control is created on every init, and its RalbetoFinalizado callback hides
            // it once a send finishes. It is added to panelPrincipal only after the menu items
            // exist.
            ucRalbetoOperacao = new UcRalbetoOperacao
            {
                ID = "ucRalbetoOperacao",
                RalbetoFinalizado = ucRalbetoOperacao_RalbetoFinalizado
            };

            var menuConfiguracao = new PMenuItem
            {
                ID = "menuConfiguracao",
                Text = "Configuração",
                IconCls = "css-class-Preferences",
            };
            menuConfiguracao.DirectEvents.Click.Event += menuConfiguracao_DirectClick;
            GridConsultaRalbeto.AddMenuItemAcoes(menuConfiguracao);
            // Adding the control to panelPrincipal during init puts it in the control tree before
            // the postback events that call Show or Hide on it.
            panelPrincipal.Controls.Add(ucRalbetoOperacao);
        }
        /// <summary>
        /// Opens the automatic-send configuration page as a new tab in the grid's TabPanel, titled
        /// "Configurar RALBETO"; it does not depend on a selected row.
        /// </summary>
        private void menuConfiguracao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var url = "~/Operacoes/Servicos/Ralbeto/FrmEnvioRalbetoAutomatico.aspx";
                ControlUtils.ShowTabCadOperacao(GridConsultaRalbeto.TabPanel.ClientID, null, "Configurar RALBETO", Page, url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Like the other handlers, any exception, including the no-selection message thrown by
        /// Reagendar, is turned into an error notification instead of failing the direct request.
        /// </summary>
        private void menuReagendar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                Reagendar();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Passed to UcRalbetoOperacao as RalbetoFinalizado and called by that control when it
        /// finishes.
        /// </summary>
        private void ucRalbetoOperacao_RalbetoFinalizado()
        {
            try
            {
                ucRalbetoOperacao.Hide();
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Resend: true copies the original recipient into the arguments.
        /// </summary>
        private void menuReenvio_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EncaminharReenviar(true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Forward: false leaves the recipient empty for the user to enter.
        /// </summary>
        private void menuEncaminhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                EncaminharReenviar(false);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowNotificationError(ex);
            }
        }
        /// <summary>
        /// Resend and forward share this path. With incluirPara true the original RalbetoTo is copied
        /// so the message goes back to the same number; with false RalbetoTo is left unset for the user
        /// to fill in. Message, Funcao, Empresa and the original key are copied in both cases.
        /// </summary>
        private void EncaminharReenviar(bool incluirPara)
        {
            // GetSelectedId is null when no grid row is selected, and that case is rejected before
            // any database read.
            var id = GridConsultaRalbeto.GetSelectedId;
            if (id == null)
            {
                throw new Exception("É necessário selecionar uma linha de Ralbeto.");
            }

            // The new instance only serves as a template for the key criteria and the field
            // expressions; it is replaced by the loaded entity on the next statement.
            var ralbeto = new RalbetoVO();
            // Only RalbetoTo, Mensagem, Funcao and Empresa are fetched; any other RalbetoVO property read
            // here would not be loaded.
            ralbeto = EntityUtils.GetEntityByCriteria(ralbeto, ExpressionList.New(() => ralbeto.RalbetoTo, () => ralbeto.Mensagem, () => ralbeto.Funcao, () => ralbeto.Empresa), DetachedCriteria.NewFromKeys(ralbeto, id));

            var args = new RalbetoArgs();
            if (incluirPara)
            {
                args.RalbetoTo = ralbeto.RalbetoTo;
            }

            args.Mensagem = ralbeto.Mensagem;
            args.Funcao = ralbeto.Funcao;
            args.PrimaryKey = ralbeto.PrimaryKey;
            args.Empresa = ralbeto.Empresa;
            // The control opens with these values filled in; the send itself and the later
            // RalbetoFinalizado callback happen inside the control.
            ucRalbetoOperacao.Show(args);
        }
        private void Reagendar()
        {
            var id = GridConsultaRalbeto.GetSelectedId;
            if (id == null)
            {
                throw new Exception("É necessário selecionar uma linha de Ralbeto.");
            }

            var entity = new RalbetoVO();
            // Only Id and Estado are loaded, which is enough for the state check and for the key
            // of the partial save below.
            var ralbeto = EntityUtils.GetEntityByCriteria(entity, ExpressionList.New(() => entity.Id, () => entity.Estado), DetachedCriteria.NewFromKeys(entity, id));
            // Reagendar is allowed from two states, Enviando and Erro, though the message names
            // only Enviando; a row in any other state (AEnviar, sent) throws before
            // anything is written.
            if (ralbeto.Estado != RalbetoEstadoEnum.Enviando && ralbeto.Estado != RalbetoEstadoEnum.Erro)
            {
                throw new Exception("Só é possivel reagendar Ralbeto no estado 'Enviando'.");
            }

            // MakeLoaded is called before the fields change, so the partial save operates on this
            // entity whose other fields were never fetched.
            ralbeto.MakeLoaded();
            ralbeto.Estado = RalbetoEstadoEnum.AEnviar;
            // IsErroEnvio and Erro are reset together with Estado, so a row rescheduled from Erro
            // no longer shows its old error.
            ralbeto.IsErroEnvio = false;
            ralbeto.Erro = "";
            // Only Estado, IsErroEnvio and Erro are written; the other columns of the row stay as
            // they were.
            EntityUtils.SaveSingleOperation(ralbeto, ()=> ralbeto.Estado, ()=> ralbeto.IsErroEnvio, ()=> ralbeto.Erro);

            // The grid is reloaded before the success notice so the row's new AEnviar state is
            // visible right away.
            GridConsultaRalbeto.ReloadGrid();
            ControlUtils.ShowNotification("Ralbeto reagendado com sucesso.");
        }

        /// <summary>
        /// The grid's prepare handlers are attached on every load; the grid raises them later to
        /// build its filters and columns.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Master.Master passes the master page's own master, read through the typed Master
                // property at the end of the class.
                GridConsultaRalbeto.Master = Master.Master;
                GridConsultaRalbeto.PrepareGrid += GridConsultaRalbetoPrepareGrid;
                GridConsultaRalbeto.PrepareGridFilters += GridConsultaRalbetoPrepareGridFilters;

                GridConsultaRalbeto.GridPanel.HiddenPreFilters = HiddenRalbetoPreFilters;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }
        /// <summary>
        /// The filters are built from a fresh RalbetoVO used only as a source of property
        /// expressions; the strings are the labels the user sees.
        /// </summary>
        private void GridConsultaRalbetoPrepareGridFilters()
        {
            RalbetoVO entityInstance = new RalbetoVO();

            // InitFilters is called before any AddPreFilter or AddFilter call, so it runs before
            // the filter set is filled.
            GridConsultaRalbeto.GridPanel.InitFilters(entityInstance, false, false, false);
            // The pre-filter limits the grid to the company the user is logged into. It is added
            // separately from the user-editable filters and is tied to HiddenRalbetoPreFilters in
            // Page_Load.
            GridConsultaRalbeto.GridPanel.AddPreFilter(() => entityInstance.Empresa.Id, PageUtils.GetEmpresaLogada(Page).Id);
            // Six user filters follow, in this order: sender, recipient, message body, sending
            // user, inclusion date (labelled "Data Envio") and state.
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.RalbetoFrom, "Ralbeto De");
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.RalbetoTo, "Ralbeto Para");
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.Mensagem, "Ralbeto Corpo");
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.UsuarioEnvio, "Usuário Envio");
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.DataInclusao, "Data Envio");
            GridConsultaRalbeto.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
        }
        /// <summary>
        /// Sets the grid's entity type, title, sort order and eight columns; each column is bound
        /// to a RalbetoVO property and given a renderer that matches its type.
        /// </summary>
        private void GridConsultaRalbetoPrepareGrid(ConsultaEventArgs args)
        {
            var entityInstance = new RalbetoVO();

            // AutoLoad makes the store fetch data as soon as the grid is built, with no explicit
            // search needed.
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.EntityType = entityInstance.GetType();
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.SearchConfig.Title = "Ralbeto";

            // Rows are sorted by Id descending, so with ids 7, 12 and 30 the row with id 30 is
            // listed first.
            args.GridPanel.SearchConfig.Order =
                OrderByDesc.NewList(() => entityInstance.Id);

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Id,
                new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RalbetoFrom,
                new ColumnMetaData { Sortable = true, Header = "Ralbeto de", Width = 20, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.RalbetoTo,
                new ColumnMetaData { Sortable = true, Header = "Ralbeto para", Width = 20, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Mensagem,
                new ColumnMetaData { Sortable = true, Header = "Mensagem", Width = 20, Renderer = new TextRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataInclusao,
                new ColumnMetaData { Sortable = true, Header = "Data Envio", Width = 20, Renderer = new DateTimeRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado,
                new ColumnMetaData { Sortable = true, Header = "Estado", Width = 20, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Erro,
                new ColumnMetaData { Sortable = true, Header = "Erro", Width = 20, Renderer = new TextRenderer() });
            // Funcao is shown under the header "Menu" with an integer renderer.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Funcao,
                new ColumnMetaData { Sortable = true, Header = "Menu", Width = 20, Renderer = new IntegerRenderer() });
        }

        /// <summary>
        /// This hides Page.Master with a typed cast, so the page throws InvalidCastException if it
        /// is ever hosted under a master page of another type.
        /// </summary>
        public global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master => (global::PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master;
    }
}

/*
 * Lists the logged-in company's e-mails in a grid and offers three row actions: open the selected
 * e-mail's attachments, send it again, or open the automatic e-mail configuration. OnInit adds the
 * action menu items. Page_Load attaches the grid's PrepareGrid and PrepareGridFilters callbacks,
 * which set the columns and order, the company pre-filter and the user filters. The attachments
 * action passes the selected key, encrypted, to FrmAnexo in a window, and FrmAnexo decrypts it to
 * filter its own grid. Resending goes through EmailUtils and then reloads the grid.
 */
using Veltatec.Data.Framework.Util;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Utils;
using PelnoDex.Domain.Entities.Operacao.Email;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Gui.Master.Pages;
using System;


namespace PelnoDex.Web.Operacoes.Email
{
    public partial class FrmEmail : Gui.Web.Pages.WPGenerica
    {
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //adiciona o menu de ações
            var menuBtnAnexos = new PMenuItem
            {
                ID = "btnAnexos",
                Text = "Visualizar Anexos",
                IconCls = "css-class-icon-Visualizar"
            };
            // Each item gets its click handler before AddMenuItemAcoes adds it; the three items
            // differ only in ID, text, icon and handler.
            menuBtnAnexos.DirectEvents.Click.Event += menuAnexo_DirectClick;
            this.GridConsultaEmail.AddMenuItemAcoes(menuBtnAnexos);

            var menuBtnReenvio = new PMenuItem
            {
                ID = "btnReenvio",
                Text = "Reenvio",
                IconCls = "css-class-btnDetalhar"
            };
            menuBtnReenvio.DirectEvents.Click.Event += menuReenvio_DirectClick;
            this.GridConsultaEmail.AddMenuItemAcoes(menuBtnReenvio);

            var menuMenuConfiguracao = new PMenuItem
            {
                ID = "menuConfiguracao",
                Text = "Configuração",
                IconCls = "css-class-Preferences"
            };
            menuMenuConfiguracao.DirectEvents.Click.Event += menuConfiguracao_DirectClick;
            this.GridConsultaEmail.AddMenuItemAcoes(menuMenuConfiguracao);
        }

        private void menuConfiguracao_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Opens the automatic e-mail configuration page in a new tab of the grid's tab
                // panel, passing a null value instead of a record key.
                String pathTela = "~/Operacoes/Servicos/Email/FrmEnvioEmailAutomatico.aspx";
                String value = null;
                ControlUtils.ShowTabCadOperacao(this.GridConsultaEmail.TabPanel.ClientID, value, "Configurar E-mail", this.Page, pathTela, true);
            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        private void menuAnexo_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridConsultaEmail.GridPanel.SelectionModel[0] as RowSelectionModel;
                // The check is on SelectedRows.Count, so at least one row must be selected, and
                // SelectedRecordID then supplies the key that is passed on.
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowNotificationError("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The key is encrypted into the EmailPrimaryKey query parameter, which FrmAnexo
                // decrypts in its Page_Load; both pages must use this name and EncryptUtils for
                // the attachment filter to apply.
                QueryStringArray qsParams = QueryStringArray.New(QueryString.New("EmailPrimaryKey",
                                                        EncryptUtils.Encrypt(sm.SelectedRecordID)));

                String tabPanelId = this.GridConsultaEmail.TabPanel.ClientID;

                // The window ID includes the tab panel's client ID, so grids in different tabs
                // open windows with distinct IDs.
                ControlUtils.ShowWindow(Page, "window_anexo_" + tabPanelId, "E-mail Anexo", qsParams.Url("~/Operacoes/Email/FrmAnexo.aspx", false), 700, 400);

            }
            catch (Exception exc)
            {
                ControlUtils.ShowNotificationError(exc);
            }
        }

        private void menuReenvio_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel sm = this.GridConsultaEmail.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (sm.SelectedRows.Count < 1)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                EmailVW entityInstance = new EmailVW();
                // Only the primary key is set on the view instance; ReenvioEmail receives it along
                // with the application root path from MapPath("~") and the logged-in user.
                entityInstance.SetPrimaryKey(sm.SelectedRecordID);

                String resultado = EmailUtils.ReenvioEmail(entityInstance, Server.MapPath("~"), PageUtils.GetUsuarioLogado(Page), true);

                // The grid is reloaded before the message is shown, so it displays the e-mail's
                // data as it stands after the resend.
                this.GridConsultaEmail.ReloadGrid();

                // The string returned by ReenvioEmail is shown to the user as the outcome of the
                // resend.
                ControlUtils.ShowMessageBox(resultado);
            }
            catch (Exception ex)
            {
                // Unlike the other two actions, a failure here goes to ShowApplicationError with
                // only its message.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Runs on every load, postbacks included: the grid takes the master two levels up,
                // the prepare callbacks are attached, and HiddenEmailPreFilters holds the grid's
                // pre-filters.
                this.GridConsultaEmail.Master = this.Master.Master;                
                this.GridConsultaEmail.PrepareGrid += GridConsultaEmailPrepareGrid;
                this.GridConsultaEmail.PrepareGridFilters += GridConsultaEmailPrepareGridFilters;
                this.GridConsultaEmail.GridPanel.HiddenPreFilters = this.HiddenEmailPreFilters;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        private void GridConsultaEmailPrepareGridFilters()
        {
            EmailVW e = new EmailVW();

            // Restricts the grid to e-mails whose Empresa.Id equals the logged-in company's Id;
            // this is added before InitFilters and the user filters.
            this.GridConsultaEmail.GridPanel.AddPreFilter(() => e.Empresa.Id, PageUtils.GetEmpresaLogada(Page).Id, true);

            // InitFilters on the view instance comes before the AddFilter calls, and each of those
            // exposes one EmailVW property under its label.
            this.GridConsultaEmail.GridPanel.InitFilters(e);

            this.GridConsultaEmail.GridPanel.AddFilter(() => e.EmailFrom, "E-Mail De", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.EmailTo, "E-Mail Para", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.EmailSubject, "E-Mail Assunto", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.EmailBody, "E-Mail Corpo", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.UsuarioEnvio, "Usuário Envio", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.DataEnvio, "Data Envio", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.isEnviado, "Enviado?", true);
            this.GridConsultaEmail.GridPanel.AddFilter(() => e.Erro, "Erro", true);
        }

        private void GridConsultaEmailPrepareGrid(ConsultaEventArgs args)
        {
            EmailVW t = new EmailVW();

            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.EntityType = t.GetType();
            args.GridPanel.SearchConfig.EntityInstance = t;

            args.GridPanel.SearchConfig.Title = "E-mails";
            // Newest e-mails come first, ordered by Id descending; Funcao is shown under the Menu
            // header as an integer.
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => t.Id);

            args.GridPanel.SearchConfig.AddColumn(() => t.Id, new ColumnMetaData { Sortable = true, Header = "Código", Width = 10, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.EmailFrom, new ColumnMetaData { Sortable = true, Header = "E-Mail de", Width = 20, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.EmailTo, new ColumnMetaData { Sortable = true, Header = "E-Mail para", Width = 20, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.DataEnvio, new ColumnMetaData { Sortable = true, Header = "Data Envio", Width = 20, Renderer = new DateTimeRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.EmailSubject, new ColumnMetaData { Sortable = true, Header = "Assunto", Width = 20, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.isEnviado, new ColumnMetaData { Sortable = true, Header = "Enviado?", Width = 20, Renderer = new BooleanRendererPtBr() });
            args.GridPanel.SearchConfig.AddColumn(() => t.Erro, new ColumnMetaData { Sortable = true, Header = "Erro", Width = 20, Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => t.Funcao, new ColumnMetaData { Sortable = true, Header = "Menu", Width = 20, Renderer = new IntegerRenderer() });
            // A lazy, fixed-width icon column over NumeroAnexos, where ContemAnexo decides for
            // each row whether the attachment image or an empty cell is rendered.
            args.GridPanel.SearchConfig.AddColumn(() => t.NumeroAnexos, new ColumnMetaData
            {
                Lazy = true,
                Sortable = true,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-anexo", Renderer = new EmptyRenderer() }, new EmptyRenderer(), ContemAnexo)
            });                      
        }

        /// <summary>
        /// Unboxes the cell value as Double, so it must arrive as a boxed double: 2 shows the icon
        /// and 0 leaves the cell empty, while another boxed type throws InvalidCastException and
        /// null throws NullReferenceException.
        /// </summary>
        public bool ContemAnexo(object obj)
        {
            Double anexo = (Double)obj;
            return (anexo > 0);
        }
        /// <summary>
        /// Typed master accessor, whose cast to WMGenericDefault fails if the page runs under a
        /// master of another type.
        /// </summary>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
    }
}

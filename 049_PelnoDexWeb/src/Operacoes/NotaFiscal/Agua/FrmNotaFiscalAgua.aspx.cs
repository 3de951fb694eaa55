/*
 * Lists water invoice records (NotaFiscalAguaVO) in the search grid hosted by the consulta control
 * and adds action menu items for creating, editing, cancelling, undoing a cancellation, viewing
 * details and billing. OnInit builds the menu items and binds their click handlers. Page_Load
 * hands consulta the callbacks that define the grid columns and filters, the Operacao lookup, and
 * the edit and detail handlers. Each handler reads the selected row from the grid's row selection
 * model. It then either changes the record's Estado and saves it, or opens another page in a new
 * tab with encrypted query-string values. Cancel and undo-cancel take a confirmation result that
 * client script computes at click time and sends as an extra parameter.
 */
namespace PelnoDex.Web.Operacoes.NotaFiscal.Agua
{
    using Veltatec.Base.Utils;
    using Veltatec.Data.Framework.Criteria;
    using Veltatec.Data.Framework.Manager;
    using Veltatec.Data.Utils;
    using Ext.Net;
    using PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal;
    using PelnoDex.Core;
    using PelnoDex.Domain.Entities.Operacao.Generic;
    using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Agua;
    using PelnoDex.Web.Gui.Enumeradores;
    using PelnoDex.Web.Gui.Master.Pages;
    using PelnoDex.Web.Gui.Web.Pages;
    using PelnoDex.Web.UI.Entity.Controls.Grids;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
    using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
    using PelnoDex.Web.UI.Entity.Controls.Utils;
    using PelnoDex.Web.UI.Rendering;
    using PelnoDex.Web.UI.Utils;
    using PelnoDex.Web.Util;
    using System;

    /// <summary>
    /// Search page for water invoices, built on WPGenerica. The consulta user control owns the
    /// grid, tab panel and action menu that the handlers below read and drive.
    /// </summary>
    public class FrmNotaFiscalAgua : WPGenerica
    {
        protected BorderLayout layoutPrincipal1;
        protected PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
        protected UcConsulta consulta;
        protected PelnoDex.Web.UI.Entity.Controls.PHidden HiddenPreFilters;

        /// <summary>
        /// Casts the page's master to WMGenericDefault, so it throws InvalidCastException if the
        /// page runs under another master type. Page_Load reads Master.Master from it, and
        /// ConsultaFrmLoad sets its Title.
        /// </summary>
        public WMGenericDefault Master
        {
            get { return (WMGenericDefault)this.Page.Master; }
        }

        /// <summary>
        /// The base PreInit runs first, then the locking grid view is set for this request's
        /// context. PreInit comes before OnInit, where consulta's menu is populated.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context);
        }

        /// <summary>
        /// Menu items are created and their DirectEvents bound again on every request, because
        /// dynamically added ASP.NET controls must exist on postback for the click to reach its
        /// server handler. The items are added in this order: Incluir, Editar, Cancelar, the
        /// optional Desfazer Cancelamento, Detalhar, Faturamento.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            #region LancarNota
            MenuItem btnLancarNota = new MenuItem();

            btnLancarNota.ID = "menuLancarNota";
            btnLancarNota.Text = "Incluir";
            btnLancarNota.IconCls = "css-class-btnIncluir";
            btnLancarNota.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuLancarNota_DirectClick);

            consulta.AddMenuItemAcoes(btnLancarNota);
            #endregion

            #region Editar
            MenuItem btnEditar = new MenuItem();

            btnEditar.ID = "btnEditar";
            btnEditar.Text = "Editar";
            btnEditar.IconCls = "css-class-btnEditar";
            btnEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);

            consulta.AddMenuItemAcoes(btnEditar);
            #endregion

            #region Cancelar
            MenuItem btnCancelar = new MenuItem();

            btnCancelar.ID = "btnCancelar";
            btnCancelar.Text = "Cancelar";
            btnCancelar.IconCls = "css-class-btnCancelar";
            btnCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuCancelar_DirectClick);
            // ParameterMode.Raw sends the expression unquoted, so the browser evaluates
            // confirmaCancelamento with the grid's client id when the item is clicked. The result
            // travels as "ConfirmaCancelamento", and menuCancelar_DirectClick returns early when
            // it converts to false.
            btnCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", string.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), ParameterMode.Raw));

            consulta.AddMenuItemAcoes(btnCancelar);
            #endregion

            #region Desfazer Cancelamento
            // The undo-cancel item is added only when the preference for the logged company and
            // user allows it. When the preference is off, no menu item leads to
            // menuDesfazerCancelamento_DirectClick.
            if (PreferenciaUsuarioNotaFiscalBusiness.DesfazerCancelamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(this.Page)))
            {
                MenuItem btnDesfazerCancelamento = new MenuItem();

                btnDesfazerCancelamento.ID = "btnDesfazerCancelamento";
                btnDesfazerCancelamento.Text = "Desfazer Cancelamento";
                btnDesfazerCancelamento.IconCls = "css-class-menu-Return";
                btnDesfazerCancelamento.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDesfazerCancelamento_DirectClick);
                // Same confirmation pattern as Cancelar: the browser's confirm result is posted as
                // "ConfirmaDesfazerCancelamento" and read as a bool by the handler.
                btnDesfazerCancelamento.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaDesfazerCancelamento", string.Format("confirmar('Deseja realmente Desfazer o Cancelamento?')"), ParameterMode.Raw));

                consulta.AddMenuItemAcoes(btnDesfazerCancelamento);
            }
            #endregion

            #region Detalhar
            MenuItem btnDetalhar = new MenuItem();

            btnDetalhar.ID = "btnDetalhar";
            btnDetalhar.Text = "Detalhar";
            btnDetalhar.IconCls = "css-class-btnDetalhar";
            btnDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);

            consulta.AddMenuItemAcoes(btnDetalhar);
            #endregion

            #region Menu Faturar

            // Unlike the other items this one is a PMenuItem, and its handler is attached with +=
            // instead of an explicit delegate.
            var btnFaturar = new PelnoDex.Web.UI.Entity.Controls.PMenuItem();

            btnFaturar.ID = "menuFaturar";
            btnFaturar.Text = "Faturamento";
            btnFaturar.IconCls = "css-class-icon-confirmar-faturamento";
            btnFaturar.DirectEvents.Click.Event += menuFaturar_Click;

            consulta.AddMenuItemAcoes(btnFaturar);

            #endregion

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Bound to consulta.GetOperacaoVO in Page_Load. It requires exactly one selected row. With
        /// zero or two or more rows, the thrown message is shown in a message box by its own catch
        /// and null is returned. Otherwise it loads the NotaFiscalAguaVO whose keys come from the
        /// selected record id, with the Operacao relation included, and returns that Operacao.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var rsm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rsm.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                if (rsm.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                var notaFiscalAguaVO = new NotaFiscalAguaVO();

                // The fresh instance only supplies the entity type and key layout to the criteria.
                // It is replaced by the loaded entity, whose Operacao was requested through the
                // expression list.
                notaFiscalAguaVO = EntityUtils.GetEntityByCriteria(notaFiscalAguaVO,
                    ExpressionList.New(() => notaFiscalAguaVO.Operacao), 
                    DetachedCriteria.NewFromKeys(notaFiscalAguaVO,
                    rsm.SelectedRecordID));

                return notaFiscalAguaVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens the billing page for the selected note. A missing selection or any Estado other
        /// than Autorizada raises an exception whose text is shown in a message box, and no tab is
        /// opened. For example, an Incompleta note stops at the second check.
        /// </summary>
        private void menuFaturar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var notaAgua = consulta.GetSelectedEntity<NotaFiscalAguaVO>();

                if (notaAgua == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                if (notaAgua.Estado != Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Autorizada)
                    throw new Exception("Apenas notas Autorizadas podem ser faturadas!");

                // Each value is encrypted separately: the tab panel id, the Operacao and Pessoa
                // keys, the total formatted as a decimal, and the NFAgua financial operation type
                // as its integer value. The page URL is then built with these parameters.
                string queryString = QueryStringArray.New(
                    QueryString.New("TabId", Veltatec.Base.Utils.EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                    UI.Entity.Controls.Utils.QueryString.New("Operacao", Veltatec.Base.Utils.EncryptUtils.Encrypt(notaAgua.Operacao.PrimaryKey)),
                    UI.Entity.Controls.Utils.QueryString.New("ValorTotal", Veltatec.Base.Utils.EncryptUtils.Encrypt(notaAgua.TotalNotaValor.FormatDecimal())),
                    UI.Entity.Controls.Utils.QueryString.New("TipoOperacaoFinanceira", Veltatec.Base.Utils.EncryptUtils.Encrypt(((int)Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.NFAgua).FormatInteger())),
                    UI.Entity.Controls.Utils.QueryString.New("Pessoa", Veltatec.Base.Utils.EncryptUtils.Encrypt(notaAgua.Pessoa.PrimaryKey))
                ).Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Faturamento", this.Page, queryString, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Cancels the selected note by setting Estado to Cancelada and saving it in a single
        /// operation. A declined confirmation returns silently. No selection (SelectedIndex below
        /// zero) shows a message. An already cancelled note is not saved again, and only a message
        /// is shown. Errors go to ShowApplicationError, not to a message box.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);

                if (!confirmaCancelamento)
                    return;

                var rsm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rsm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // The SelectedIndex check above ensures a row is selected before the entity is
                // fetched and its Estado read.
                var notaFiscalAgua = consulta.GetSelectedEntity<NotaFiscalAguaVO>();

                if (notaFiscalAgua.Estado != Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Cancelada)
                {
                    notaFiscalAgua.Estado = Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Cancelada;
                    EntityUtils.SaveSingleOperation(notaFiscalAgua);
                    ControlUtils.ShowMessageBox("Nota de Água cancelada com sucesso.");
                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Água já está cancelada.");
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reverses a cancellation, but only from Cancelada, and the note moves to Incompleta, not
        /// back to its earlier state. After saving, it opens the same edit tab as
        /// menuEditar_DirectClick so the note can be completed. Notes in any other state only get a
        /// message.
        /// </summary>
        protected void menuDesfazerCancelamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaDesfazerCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaDesfazerCancelamento"]);

                if (!confirmaDesfazerCancelamento)
                    return;

                var rsm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rsm.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var notaFiscalAgua = consulta.GetSelectedEntity<NotaFiscalAguaVO>();

                if (notaFiscalAgua.Estado == Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Cancelada)
                {
                    notaFiscalAgua.Estado = Domain.Enums.NotaFiscal.NotaFiscalAguaEstado.Incompleta;
                    EntityUtils.SaveSingleOperation(notaFiscalAgua);
                    ControlUtils.ShowMessageBox("Nota de Água modificada para Incompleta.");

                    #region Abrir Pagina Alteração
                    // The operation page is looked up in Repository.Paginas by its virtual path,
                    // and its Url is the base for the PrimaryKey query string.
                    var page = Repository.Paginas["~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx"];
                    // The selected record id is encrypted before it goes into the query string,
                    // the same as in menuEditar_DirectClick.
                    ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Água", this.Page, string.Format("{0}?PrimaryKey={1}", page.Url, Veltatec.Base.Utils.EncryptUtils.Encrypt(rsm.SelectedRecordID)), true);
                    #endregion
                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Água não está cancelada.");
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page with no PrimaryKey parameter, unlike Editar, so no existing
        /// note is named in the URL. No grid selection is needed.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Água", this.Page, page.Url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the selected note's operation page with its encrypted record id as PrimaryKey.
        /// Page_Load also hands this method to consulta as EditarCadastro, so consulta can call it
        /// outside the menu.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rsm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rsm.SelectedIndex < 0)
                {
                    UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Água", this.Page, string.Format("{0}?PrimaryKey={1}", page.Url, Veltatec.Base.Utils.EncryptUtils.Encrypt(rsm.SelectedRecordID)), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Targets the same operation page as Editar, but adds OperacaoTipo set to Detalhar, with
        /// both values encrypted. It opens the page through ControlUtils.AddTab rather than
        /// ShowTabCadOperacao. Page_Load also passes this method to consulta as DetalharCadastro.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rsm = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rsm.SelectedIndex < 0)
                {
                    UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var queryStrings = QueryStringArray.New(QueryString.New("PrimaryKey", Veltatec.Base.Utils.EncryptUtils.Encrypt(rsm.SelectedRecordID)), QueryString.New("OperacaoTipo", Veltatec.Base.Utils.EncryptUtils.Encrypt(OperacaoTipoEnum.Detalhar.FormatString())));

                UI.Entity.Controls.Utils.ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Detalhar Nota de Água", "~/Operacoes/NotaFiscal/Agua/FrmNotaFiscalAguaOperacao.aspx", queryStrings);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs the base load first, then wires consulta. PrepareGrid and PrepareGridFilters
        /// receive the column and filter builders below, and the hidden pre-filter field is shared
        /// with the grid panel. Any exception is reported through ShowApplicationError.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // consulta gets the outer master, the master of WMGenericDefault, not this page's
                // direct master.
                consulta.Master = (System.Web.UI.MasterPage)Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += ConsultaFrmLoadFilters;

                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

                consulta.GetOperacaoVO += GetOperacaoVO;
                consulta.IsEditarDetalharDuploClick = true;
                consulta.EditarCadastro = this.menuEditar_DirectClick;
                consulta.DetalharCadastro = this.menuDetalhar_DirectClick;

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Sets up the grid filters. InitFilters must run before the AddFilter calls, and the
        /// per-company user control is applied after every filter exists. The two date filters use
        /// the greater-or-equal operator and get default values computed at each call.
        /// </summary>
        private void ConsultaFrmLoadFilters()
        {
            NotaFiscalAguaVO entityInstance = new NotaFiscalAguaVO();

            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true, null, null, false, null, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true, null, null, false, null, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true, null, null, false, null, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true, null, null, false, null, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false, null, null, false, null, false);
            // The Emissão default is today's date with the time cleared.
            consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, Veltatec.Data.Framework.Enum.OperatorEnum.MAIOR_IGUAL, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao", false, null, false);
            // Lançamento gets two defaults, the first and last day of the current month. In a
            // 30-day month, for example, they are the 1st and the 30th.
            consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, Veltatec.Data.Framework.Enum.OperatorEnum.MAIOR_IGUAL, "Lançamento", false, new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) }, null, false, null, false);

            //Início - ControleGridUsuarioPorEmpresa
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
            //Fim - ControleGridUsuarioPorEmpresa
        }


        /// <summary>
        /// Defines the search shown by consulta: title, entity type, sort by DataEmissao, no
        /// pagination, and columns added in display order. With AutoLoad false, the store does not
        /// load when the grid renders.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalAguaVO entityInstance = new NotaFiscalAguaVO();

            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Água";

            args.GridPanel.SearchConfig.EntityInstance = entityInstance;

            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataEmissao);


            // Attachment indicator column, fixed at 25 pixels and not sortable. It shows a camera
            // icon when PrimeiroAnexo is non-null and nothing otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, columnMetaData: new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                                                new EmptyRenderer(),
                                                x => x != null
                                                )
            });

            // Empresa and Pessoa appear by their Id values through an integer renderer. Pessoa
            // also gets a separate NomeRazao column under the header "Nome".
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, columnMetaData: new ColumnMetaData { Alignment = Alignment.Left, Width = 60, Header = "Empresa", Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, columnMetaData: new ColumnMetaData { Width = 85, Header = "Emissão", Renderer = new UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, columnMetaData: new ColumnMetaData { Width = 85, Header = "Lançamento", Renderer = new UI.Rendering.DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, columnMetaData: new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 200, Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, columnMetaData: new ColumnMetaData { Sortable = true, Header = "Série", Width = 80, Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, columnMetaData: new ColumnMetaData { Header = "Número", Width = 80, Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, columnMetaData: new ColumnMetaData { Sortable = true, Header = "Emitente", Width = 60, Renderer = new UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, columnMetaData: new ColumnMetaData { Sortable = true, Header = "Nome", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, columnMetaData: new ColumnMetaData { Width = 150, Header = "Total", Renderer = new UI.Rendering.DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, columnMetaData: new ColumnMetaData { Width = 100, Header = "Estado", Renderer = new UI.Rendering.TextRenderer() });

            // The master page title is copied from the search title, so both read "Nota Fiscal de
            // Água".
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
    }
}

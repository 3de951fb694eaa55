/*
 * Builds the search page for telecommunication invoices around the UcConsulta grid named consulta.
 * OnInit fills the grid's actions menu with Incluir, Editar, Cancelar, an optional Desfazer
 * Cancelamento, Detalhar and Faturamento, and wires each item to a server-side direct-event
 * handler. Page_Load then hooks the grid's callbacks for column setup, filter setup, the operation
 * lookup and double-click edit or detail, so the grid asks this page for its configuration. Most
 * handlers read the selected row from the grid's first RowSelectionModel, then either change the
 * invoice state and save it, or open another page in a new tab with the record key encrypted into
 * the query string. Each handler catches its own exceptions and shows them as a message box
 * instead of letting them propagate.
 */
using System;
using System.Linq.Expressions;

using Veltatec.Base.Utils;

using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;

using Ext.Net;

using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;

using PelnoDex.Web.Gui.Enumeradores;

using PelnoDex.Domain.Enums.Financeiro;

using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;

using PelnoDex.Web.Util;

using PelnoDex.Web.UI.Entity.Controls;

using PelnoDex.Web.UI.Entity.Controls.Grids;

using PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal;

using PelnoDex.Web.UI.Utils;

using ModelNotaTelecomunicacao = PelnoDex.Domain.Entities.Operacao.NotaFiscal.Telecomunicacao.NotaFiscalTelecomunicacaoVO;
using ModelNotaTelecomunicacaoEstado = PelnoDex.Domain.Enums.NotaFiscal.NotaFiscalTelecomunicacaoEstado;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Core;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Telecomunicacao
{
    public partial class FrmNotaFiscalTelecomunicacao : WPGenerica
    {
        /// <summary>
        /// Hides the base Master property with the concrete master type; the cast throws
        /// InvalidCastException if the page runs under another master. Page_Load uses it to reach
        /// the outer master for the grid, and ConsultaFrmLoad sets its Title.
        /// </summary>
        public WMGenericDefault Master => (WMGenericDefault)base.Master;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Done in PreInit, ahead of OnInit, so the grid's locking view is configured from the
            // request context before any menu items are added to it.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The items are created during OnInit, ahead of Page_Load, so they already exist with
            // their handlers attached when a direct-event request is dispatched to one of them.
            var menuLancarNota = new Ext.Net.MenuItem()
            {
                ID = "menuLancarNota",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };

            menuLancarNota.DirectEvents.Click.Event += menuLancarNota_DirectClick;
            this.consulta.AddMenuItemAcoes(menuLancarNota);

            var menuEditar = new Ext.Net.MenuItem()
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };

            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;

            consulta.AddMenuItemAcoes(menuEditar);

            var menuCancelar = new Ext.Net.MenuItem()
            {
                ID = "btnCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };

            this.consulta.AddMenuItemAcoes(menuCancelar);

            // This raw parameter is JavaScript evaluated in the browser at click time;
            // confirmaCancelamento receives the grid's client ID, and its result is sent as
            // ConfirmaCancelamento and read back by menuCancelar_DirectClick through
            // Convert.ToBoolean.
            string confirmaMessage = string.Format("confirmaCancelamento('{0}')", this.consulta.GridPanel.ClientID);
            menuCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", confirmaMessage, ParameterMode.Raw));
            menuCancelar.DirectEvents.Click.Event += menuCancelar_DirectClick;

            // The undo item is added only when the preference for the logged-in company and user
            // allows it; for anyone else menuDesfazerCancelamento_DirectClick cannot be reached
            // from this menu.
            if (PreferenciaUsuarioNotaFiscalBusiness.DesfazerCancelamento(PageUtils.GetEmpresaLogada(Page), this.Page.GetUsuarioLogado()))
            {
                var menuDesfazerCancelamento = new Ext.Net.MenuItem()
                {
                    ID = "btnDesfazerCancelamento",
                    Text = "Desfazer Cancelamento",
                    IconCls = "css-class-menu-Return"
                };

                menuDesfazerCancelamento.DirectEvents.Click.Event += menuDesfazerCancelamento_DirectClick;

                // With no format arguments string.Format returns the literal as is; the browser's
                // answer to this confirm travels as ConfirmaDesfazerCancelamento.
                string confirmaMessageDesfazerCancelamento = string.Format("confirmar('Deseja realmente Desfazer o Cancelamento?')");
                menuDesfazerCancelamento.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaDesfazerCancelamento", confirmaMessageDesfazerCancelamento, ParameterMode.Raw));

                this.consulta.AddMenuItemAcoes(menuDesfazerCancelamento);
            }

            var menuDetalhar = new Ext.Net.MenuItem()
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };

            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;

            consulta.AddMenuItemAcoes(menuDetalhar);

            // Unlike the other items this is a PMenuItem, and it carries no confirmation
            // parameter, so menuFaturar_Click runs as soon as it is clicked.
            var menuFaturar = new PMenuItem()
            {
                ID = "menuFaturar",
                Text = "Faturamento",
                IconCls = "css-class-icon-confirmar-faturamento"
            };

            menuFaturar.DirectEvents.Click.Event += menuFaturar_Click;

            this.consulta.AddMenuItemAcoes(menuFaturar);

            consulta.SetMenuUpload();
        }


        /// <summary>
        /// Handed to the grid through consulta.GetOperacaoVO in Page_Load. Returns the Operacao
        /// linked to the selected invoice, or null after showing a message when the selection is
        /// empty, holds several rows, or the lookup throws, so whoever calls it must cope with
        /// null.
        /// </summary>
        private PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO GetOperacaoVO()
        {
            Domain.Entities.Operacao.Generic.OperacaoVO operacao;

            try
            {
                var rowSelectionModelFilaLiberacao = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                
                        // Exactly one row is required: zero rows and more than one row each throw,
                        // and the catch below turns the exception text into a message box.
                        if (rowSelectionModelFilaLiberacao.SelectedRows.Count < 1)
                        {
                            throw new Exception("É necessário selecionar uma linha do grid!");
                        }

                        if (rowSelectionModelFilaLiberacao.SelectedRows.Count > 1)
                        {
                            throw new Exception("Selecione apenas uma linha do grid.");
                        }

                        var entityVO = new Domain.Entities.Operacao.NotaFiscal.Telecomunicacao.NotaFiscalTelecomunicacaoVO();

                        // Loads the invoice from the keys of the selected record, requesting the
                        // Operacao association named in the expression list; entityVO serves both
                        // as the type template and as the root of that expression.
                        var notaFiscalTelecomunicacaoVO = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<Domain.Entities.Operacao.NotaFiscal.Telecomunicacao.NotaFiscalTelecomunicacaoVO>
                        (
                            entityVO,
                            ExpressionList.New(() => entityVO.Operacao),
                            DetachedCriteria.NewFromKeys(entityVO, rowSelectionModelFilaLiberacao.SelectedRecordID)
                        );

                        operacao = notaFiscalTelecomunicacaoVO.Operacao;
                    }
                    catch (Exception e)
                    {
                        ControlUtils.ShowMessageBox(e.Message);
                        operacao = null;
                    }

            return operacao;
        }

        /// <summary>
        /// Opens the payable-billing page in a new tab for the selected invoice, passing the grid's
        /// tab panel ID, the operation key, the total value, the financial operation type and the
        /// person key, each encrypted separately into the query string.
        /// </summary>
        private void menuFaturar_Click(object sender, DirectEventArgs e)
            {
                try
                {
                    // A null result from GetSelectedEntity is treated as no selection and reported
                    // through the catch below.
                    var notaFiscalTelecomunicacaoVO = this.consulta.GetSelectedEntity<ModelNotaTelecomunicacao>();

                    if (notaFiscalTelecomunicacaoVO == null)
                    {
					throw new Exception("É necessário selecionar uma linha do grid!");
                    }

                    // Only Gerada invoices go on to payable billing; any other state stops
                    // here with a message and no tab is opened.
                    if (notaFiscalTelecomunicacaoVO.Estado != ModelNotaTelecomunicacaoEstado.Gerada)
                    {
                        throw new Exception("Apenas notas Autorizadas podem ser faturadas!");
                    }

                    var queryString = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                    QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscalTelecomunicacaoVO.Operacao.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(notaFiscalTelecomunicacaoVO.TotalNotaValor.FormatDecimal())),
                    QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(TipoOperacaoFinanceiraEnum.NFTelecomunicacoes.ToInteger().FormatInteger())),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(notaFiscalTelecomunicacaoVO.Pessoa.PrimaryKey)));

                    var url = queryString.Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);

                    //Adiciona uma nova aba Autal
                    ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Faturamento", this.Page, url, true);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowMessageBox(ex.Message);
                }

        }


        /// <summary>
        /// Cancels the selected invoice once the browser confirmation returned true. Any state
        /// other than Cancelada is switched straight to Cancelada and saved; an invoice that is
        /// already cancelled only produces a message.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
            {
                try
                {
                    // A false answer ends the handler with nothing shown; text that is not a
                    // boolean makes Convert.ToBoolean throw FormatException, which the catch shows
                    // as an application error.
                    bool confirmaOperacao = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);

                    if (!confirmaOperacao)
                    {
                        return;
                    }

                    var rowSelectionModelFilaLiberacao = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                    // A SelectedIndex below zero means no row is selected. Unlike GetOperacaoVO,
                    // this check does not reject a selection of several rows; GetSelectedEntity
                    // supplies the record used.
                    if (rowSelectionModelFilaLiberacao.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    var notaFiscalTelecomunicacaoVO = consulta.GetSelectedEntity<ModelNotaTelecomunicacao>();
                    if (notaFiscalTelecomunicacaoVO.Estado != ModelNotaTelecomunicacaoEstado.Cancelada)
                    {

                        notaFiscalTelecomunicacaoVO.Estado = ModelNotaTelecomunicacaoEstado.Cancelada;

                        // The state is changed in memory first and then saved; if saving throws,
                        // the success message is skipped and the catch shows the error instead.
                        EntityUtils.SaveSingleOperation(notaFiscalTelecomunicacaoVO);

                        ControlUtils.ShowMessageBox("Nota de Telecomunicação cancelada com sucesso.");
                    }
                    else
                    {
                        ControlUtils.ShowMessageBox("Nota de Telecomunicação já está cancelada.");
                    }
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

        /// <summary>
        /// Reverses a cancellation after a browser confirm and, when it succeeds, opens the
        /// operation page for the same record in a new tab. The key in that URL comes from the
        /// selection model's SelectedRecordID.
        /// </summary>
        protected void menuDesfazerCancelamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                bool confirmaOperacao = Convert.ToBoolean(e.ExtraParams["ConfirmaDesfazerCancelamento"]);

                if (!confirmaOperacao)
                {
                    return;
                }

                var rowSelectionModelFilaLiberacao = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModelFilaLiberacao.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var notaFiscalTelecomunicacaoVO = consulta.GetSelectedEntity<ModelNotaTelecomunicacao>();
                // Only a cancelled invoice can be undone, and it goes back to Incompleta rather
                // than to its previous state, since that state is not kept here.
                if (notaFiscalTelecomunicacaoVO.Estado == ModelNotaTelecomunicacaoEstado.Cancelada)
                {

                    notaFiscalTelecomunicacaoVO.Estado = ModelNotaTelecomunicacaoEstado.Incompleta;

                    EntityUtils.SaveSingleOperation(notaFiscalTelecomunicacaoVO);

                    ControlUtils.ShowMessageBox("Nota de Telecomunicação modificada para Incompleta.");

                    var page = Repository.Paginas["~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacaoOperacao.aspx"];

                    // Builds the same PrimaryKey URL shape as menuEditar_DirectClick, so both
                    // paths open the operation page for the selected record in the same way.
                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Telecomunicação", Page, string.Format("{0}?PrimaryKey={1}", page.Url, EncryptUtils.Encrypt(rowSelectionModelFilaLiberacao.SelectedRecordID)), true);

                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Telecomunicação não está cancelada.");
                }
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page with no query string, unlike Editar and Detalhar, so it needs
        /// no row selection.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
            {
                try
                {
                    // Repository.Paginas is indexed by the app-relative path, and the entry's Url
                    // is what goes into the tab rather than the path itself.
                    var page = Repository.Paginas["~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacaoOperacao.aspx"];

                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Telecomunicação", Page, page.Url, true);

                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            /// <summary>
            /// Also assigned to consulta.EditarCadastro in Page_Load, so a double-click on a row
            /// reaches this handler as well as the menu item does.
            /// </summary>
            protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
            {
                try
                {
                    var rowSelectionModelMetrologia = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                    if (rowSelectionModelMetrologia.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    var page = (Repository.Paginas["~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacaoOperacao.aspx"]);

                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Telecomunicação", Page, string.Format("{0}?PrimaryKey={1}", page.Url, EncryptUtils.Encrypt(rowSelectionModelMetrologia.SelectedRecordID)), true);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            /// <summary>
            /// Differs from Editar by adding OperacaoTipo set to Detalhar to the encrypted query
            /// string, and by opening the tab through AddTab with the raw path and a
            /// QueryStringArray instead of ShowTabCadOperacao with a preformatted URL.
            /// </summary>
            protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
            {
                try
                {
                    var rowSelectionModelMetrologia = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                    if (rowSelectionModelMetrologia.SelectedIndex < 0)
                    {
                        ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                        return;
                    }

                    var queryString = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowSelectionModelMetrologia.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(OperacaoTipoEnum.Detalhar.FormatString())));

                    ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, "Detalhar Nota de Telecomunicação", "~/Operacoes/NotaFiscal/Telecomunicacao/FrmNotaFiscalTelecomunicacaoOperacao.aspx", queryString);
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            /// <summary>
            /// Runs on every request, direct-event requests included, so the grid's hooks are
            /// attached each time; ASP.NET builds a new page instance per request, so the +=
            /// subscriptions do not pile up.
            /// </summary>
            protected override void Page_Load(object sender, EventArgs e)
            {
                base.Page_Load(sender, e);
                try
                {
                    // this.Master is the concrete WMGenericDefault; the grid receives that
                    // master's own master, one level further out.
                    this.consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                    consulta.PrepareGrid += ConsultaFrmLoad;
                    consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                    // Hands the hidden field declared for this page to the grid, which uses it for
                    // its pre-filters.
                    consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                    consulta.GetOperacaoVO += GetOperacaoVO;
                    // With this flag set, a double-click on a row uses the EditarCadastro and
                    // DetalharCadastro delegates assigned below.
                    consulta.IsEditarDetalharDuploClick = true;
                    consulta.EditarCadastro = menuEditar_DirectClick;
                    consulta.DetalharCadastro = menuDetalhar_DirectClick;
                }
                catch (Exception ex)
                {
                    ControlUtils.ShowApplicationError(ex.Message);
                }
            }

            /// <summary>
            /// Called by the grid through PrepareGridFilters. InitFilters runs before any
            /// AddFilter, and the company control runs last, after the Empresa filter exists.
            /// </summary>
            private void consulta_PrepareGridFilters()
            {
                var entityInstance = new ModelNotaTelecomunicacao();

                this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

                this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
                this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true, null, null, false, null);
                this.consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true, null, null, false, null);
                this.consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true, null, null, false, null);
                this.consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true, null, null, false, null);
                this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false, null, null, false, null);
                // Emission is a Between filter seeded with today's date. Lançamento below is
                // seeded with the first and last day of the current month, so on the 15th of a
                // 30-day month its range runs from the 1st to the 30th.
                this.consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao", false, null);
                this.consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, OperatorEnum.Between, "Lançamento", false, new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) }, null, false, null);
                // Applied after all filters are in place, including the Empresa filter added
                // first.
                EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);

            }

            /// <summary>
            /// Called by the grid through PrepareGrid. It sets the search title and entity, orders
            /// results by emission date and defines the columns. With AutoLoad false the store
            /// stays empty until a search is run, and with pagination off each search loads every
            /// matching row in one go.
            /// </summary>
            private void ConsultaFrmLoad(ConsultaEventArgs args)
            {
                var entityInstance = new ModelNotaTelecomunicacao();

                args.GridPanel.SearchConfig.Title = "Nota Fiscal de Telecomunicação";
                args.GridPanel.SearchConfig.EntityInstance = entityInstance;
                args.GridPanel.StorePrimary.AutoLoad = false;
                args.GridPanel.HasPagination = false;
                args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataEmissao);
                // The attachment column shows a camera icon only when PrimeiroAnexo is not null,
                // and renders nothing otherwise.
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData() { Header = "Empresa", Renderer = new IntegerRenderer(), Alignment = Ext.Net.Alignment.Left, Width = 60 });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData() { Header = "Emissão", Width = 85, Renderer = new DateRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, new ColumnMetaData() { Header = "Lançamento", Width = 85, Renderer = new DateRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new ColumnMetaData() { Header = "Modelo", Width = 200, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new ColumnMetaData() { Header = "Série", Width = 80, Renderer = new IntegerRenderer(), Sortable = true });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData() { Header = "Número", Width = 80, Renderer = new IntegerRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Header = "Emitente", Width = 60, Renderer = new IntegerRenderer(), Sortable = true });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Nome", Width = 200, Sortable = true });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData() { Header = "Total", Width = 150, Renderer = new DoubleRenderer() });
                ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Header = "Estado", Width = 100, Renderer = new TextRenderer() });

                // Copies the grid title to the master page, so the page and the grid show the same
                // heading.
                Master.Title = args.GridPanel.SearchConfig.Title;
            }
        }
    }

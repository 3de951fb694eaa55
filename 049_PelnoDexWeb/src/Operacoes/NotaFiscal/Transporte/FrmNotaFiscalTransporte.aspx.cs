/*
 * Builds the search page for transport invoices around the consulta grid control, wiring its
 * action menu, filters and columns and handling actions on the selected row. OnInit adds the
 * action menu items and ties each to a server-side click handler. Page_Load then hooks the grid's
 * preparation callbacks, the hidden pre-filter field and the edit/detail delegates. Cancel and
 * undo-cancel change the invoice's Estado and save it; the other actions open a page in a tab of
 * the grid's TabPanel, passing encrypted query-string values. Each handler catches exceptions and
 * shows their message instead of letting them escape the request.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Transporte;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Transporte
{
    public partial class FrmNotaFiscalTransporte : WPGenerica
    {
        /// <summary>
        /// Hides the base Master with a typed cast so Master.Master and Master.Title can be used;
        /// if the page is placed in a master of another type, the cast fails when this property is
        /// read.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master => (Gui.Master.Pages.WMGenericDefault)base.Master;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs after the base PreInit and before OnInit builds the menu, passing the current
            // HTTP context to the grid panel's locking setup.
            UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            // The menu items are created on every request, postbacks included, so that a control
            // with the clicked ID and its Click handler exist when the direct event is dispatched.
            base.OnInit(e);

            // configurar menu ação
            var menuLancarNota = new Ext.Net.MenuItem
            {
                ID = "menuLancarNota",
                Text = "Incluir",
                IconCls = "css-class-btnIncluir"
            };
            menuLancarNota.DirectEvents.Click.Event += menuLancarNota_DirectClick;
            consulta.AddMenuItemAcoes(menuLancarNota);

            var menuAcaoEditar = new Ext.Net.MenuItem
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuAcaoEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuAcaoEditar);

            var menuCancelar = new Ext.Net.MenuItem
            {
                ID = "btnCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar"
            };
            menuCancelar.DirectEvents.Click.Event += menuCancelar_DirectClick;
            // Raw mode makes the browser evaluate the string as JavaScript. The result of
            // confirmaCancelamento, called with the grid's client ID, is posted as
            // ConfirmaCancelamento and parsed as a boolean in menuCancelar_DirectClick.
            menuCancelar.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("ConfirmaCancelamento", string.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), Ext.Net.ParameterMode.Raw));
            consulta.AddMenuItemAcoes(menuCancelar);

            // The undo item is added only when the preference for the logged-in company and user
            // allows it; otherwise no control with that ID exists on the page.
            if (PreferenciaUsuarioNotaFiscalBusiness.DesfazerCancelamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
            {
                var menuDesfazerCancelamento = new Ext.Net.MenuItem
                {
                    ID = "btnDesfazerCancelamento",
                    Text = "Desfazer Cancelamento",
                    IconCls = "css-class-menu-Return"
                };
                menuDesfazerCancelamento.DirectEvents.Click.Event += menuDesfazerCancelamento_DirectClick;
                // Same Raw pattern: the value returned by confirmar in the browser is posted as
                // ConfirmaDesfazerCancelamento and decides whether
                // menuDesfazerCancelamento_DirectClick does anything.
                menuDesfazerCancelamento.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("ConfirmaDesfazerCancelamento", string.Format("confirmar('Deseja realmente Desfazer o Cancelamento?')"), Ext.Net.ParameterMode.Raw));
                consulta.AddMenuItemAcoes(menuDesfazerCancelamento);
            }

            var menuAcaoDetalhar = new Ext.Net.MenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-btnDetalhar"
            };
            menuAcaoDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuAcaoDetalhar);

            // Built as a PMenuItem rather than an Ext.Net.MenuItem, and with no confirmation
            // parameter, so a click goes straight to menuFaturar_Click.
            var menuFaturar = new PMenuItem
            {
                ID = "menuFaturar",
                Text = "Faturamento",
                IconCls = "css-class-icon-confirmar-faturamento",
            };

            menuFaturar.DirectEvents.Click.Event += menuFaturar_Click;

            consulta.AddMenuItemAcoes(menuFaturar);


            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Registered in Page_Load as the consulta control's GetOperacaoVO callback. It resolves
        /// the single selected grid row to its NotaFiscalTransporteVO and returns only its
        /// Operacao. Selection errors and lookup failures are shown in a message box and produce
        /// null, so callers receive null rather than an exception.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                // obter registro selecionado
                var selRowModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                // Zero selected rows and more than one selected row both throw into the catch;
                // only exactly one selected row reaches the lookup.
                if (selRowModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");
                if (selRowModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");


                var entityFilter = new NotaFiscalTransporteVO();
                // The empty entityFilter supplies the entity type and the Operacao expression to
                // load, while the criteria are built from the selected record's ID.
                var notaFiscalTransporte = EntityUtils.GetEntityByCriteria<NotaFiscalTransporteVO>(entityFilter, ExpressionList.New(() => entityFilter.Operacao), DetachedCriteria.NewFromKeys(entityFilter, selRowModel.SelectedRecordID));
                return notaFiscalTransporte.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens the billing page for the selected invoice in a new tab, once the invoice passes
        /// the checks below.
        /// </summary>
        private void menuFaturar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // Uses GetSelectedEntity instead of reading the selection model; a null result is
                // treated as no selection and gets the same message as GetOperacaoVO.
                var notaFiscal = consulta.GetSelectedEntity<NotaFiscalTransporteVO>();

                if (notaFiscal == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // Only invoices in the Gerada state may be billed; any other state raises an
                // exception that the catch below turns into a message box, so no billing tab
                // opens.
                if(notaFiscal.Estado != NotaFiscalTransporteEstado.Gerada)
                {
                    throw new Exception("Apenas notas Autorizadas podem ser faturadas!");
                }

                // Every value sent to the billing page is encrypted separately: the tab panel's
                // client ID, the operation key, the invoice total formatted as decimal text, the
                // NFTransporte financial operation type converted to an integer and formatted, and
                // the person's key.
                var queyStings = QueryStringArray.New(
                   QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)),
                   QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscal.Operacao.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaFiscal.TotalNotaValor))),
                   QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(PelnoDex.Domain.Enums.Financeiro.TipoOperacaoFinanceiraEnum.NFTransporte)))),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(notaFiscal.Pessoa.PrimaryKey)));
                // Combines the query strings with the application-relative path of the billing
                // page to form the tab's address.
                var url = queyStings.Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx");

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Faturamento", Page, url);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Cancels the selected invoice after the browser-side confirmation has been accepted.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // verifica se a ação deve ser executada
                var executeAction = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);
                if (!executeAction)
                    return;

                // obter registro selecionado
                var selRowModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                // A SelectedIndex below zero means no row is selected. This check runs only after
                // the user confirmed, so an unselected confirm still reaches this message.
                if (selRowModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var entity = consulta.GetSelectedEntity<NotaFiscalTransporteVO>();

                // Cancelling means moving the invoice to Cancelada. An invoice already
                // in that state is not saved again, so repeated clicks only show a message.
                if (entity.Estado != NotaFiscalTransporteEstado.Cancelada)
                {
                    entity.Estado = NotaFiscalTransporteEstado.Cancelada;
                    // Saves the state change; the success message appears only if the save raised
                    // no exception.
                    EntityUtils.SaveSingleOperation(entity);
                    ControlUtils.ShowMessageBox("Nota de Transporte cancelada com sucesso.");
                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Transporte já está cancelada.");
                }

            }
            catch (Exception ex)
            {
                // Unexpected errors go to ShowApplicationError, while selection and state problems
                // above use the plain message box.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Restores a cancelled invoice after the browser-side confirmation, with the same parsing
        /// and selection checks as menuCancelar_DirectClick.
        /// </summary>
        protected void menuDesfazerCancelamento_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // verifica se a ação deve ser executada
                var executeAction = Convert.ToBoolean(e.ExtraParams["ConfirmaDesfazerCancelamento"]);
                if (!executeAction)
                    return;

                // obter registro selecionado
                var selRowModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (selRowModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var entity = consulta.GetSelectedEntity<NotaFiscalTransporteVO>();

                // Undoing a cancellation is only allowed from Cancelada. The invoice
                // goes back to Incompleta, is saved, and is then reopened in the edit page so it
                // can be completed again.
                if (entity.Estado == NotaFiscalTransporteEstado.Cancelada)
                {
                    entity.Estado = NotaFiscalTransporteEstado.Incompleta;
                    EntityUtils.SaveSingleOperation(entity);
                    ControlUtils.ShowMessageBox("Nota de Transporte modificada para Incompleta.");

                    // Looks up the page record by its application-relative path; its Url becomes
                    // the base of the tab address.
                    var pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporteOperacao.aspx"];

                    // The tab is opened only after the save succeeded, with the encrypted selected
                    // record ID as PrimaryKey, which is the same address and title that
                    // menuEditar_DirectClick builds.
                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Transporte", Page,
                        string.Format("{0}?PrimaryKey={1}", pageVO.Url, EncryptUtils.Encrypt(selRowModel.SelectedRecordID)));
                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Transporte não está cancelada.");
                }

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page with no PrimaryKey query value, so unlike edit and detail it
        /// needs no grid selection.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var recapPagina = Repository.Paginas["~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporteOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Transporte", Page, recapPagina.Url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reached from the Editar menu item and, through consulta.EditarCadastro, from the grid.
        /// It opens the operation page with the selected record ID, encrypted, as PrimaryKey.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // obter registro selecionado
                Ext.Net.RowSelectionModel selRowModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (selRowModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporteOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Transporte", Page,
                    string.Format("{0}?PrimaryKey={1}", pageVO.Url, EncryptUtils.Encrypt(selRowModel.SelectedRecordID)));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Reached from the Detalhar menu item and through consulta.DetalharCadastro. It opens the
        /// same operation page as edit, but adds OperacaoTipo and passes the path straight to
        /// AddTab instead of looking it up in Repository.Paginas.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                // obter registro selecionado
                Ext.Net.RowSelectionModel selRowModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
                if (selRowModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // OperacaoTipoEnum.Detalhar is formatted as a string before it is encrypted;
                // PrimaryKey carries the selected record ID as in edit.
                var queyStings = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(selRowModel.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))));

                ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, "Detalhar Nota de Transporte",
                    "~/Operacoes/NotaFiscal/Transporte/FrmNotaFiscalTransporteOperacao.aspx",
                    queyStings);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Subscribing with += on every load adds no duplicates, because ASP.NET builds a new page
        /// and a new consulta control for each request.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid gets the typed master's own master, one level above this page's master.
                consulta.Master = Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;
                // The flag is set together with the two delegates below, which reuse the Editar
                // and Detalhar menu handlers, so whatever the grid invokes through them runs the
                // same selection check and opens the same tab.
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
        /// Registered as consulta's PrepareGridFilters callback. InitFilters must receive the
        /// entity instance before the AddFilter calls, whose expressions all point at that same
        /// instance.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            // criar instância da entidade que será utilizada como filtro do grid
            var entityInstance = new NotaFiscalTransporteVO();

            consulta.GridPanel.InitFilters(entityInstance, false, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true);

            consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
            // Both date filters default to a Between range from the first to the last day of the
            // month that contains DateTime.Now, taken when this method runs; in a 30-day month
            // that is day 1 through day 30.
            consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false,
                new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) }
              , @"Emissao", false);
            consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento,OperatorEnum.Between, "Lançamento", false,
                new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) }
                );

            // Called after every filter has been added, with the grid panel as its only argument.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        // Carga inicial do formulario
        void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            // criar instância da entidade que será exibida no grid
            var entityInstance = new NotaFiscalTransporteVO();

            // configurar título e entidade para search
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Transporte";
            // The search's entity instance is the one that the ordering and column expressions
            // below refer to.
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;

            // configurar propriedades do grid
            args.GridPanel.StorePrimary.AutoLoad = false;
            // The store is not loaded automatically and results are not paged, so a search returns
            // every matching row at once.
            args.GridPanel.HasPagination = false;

            // configurar ordenacao do grid
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataEmissao);

            // definir colunas do grid
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });
            // The column before this one has no header and shows a camera icon only when
            // PrimeiroAnexo is not null, because ConditionalRenderer picks the ImageRenderer when
            // its predicate holds and an EmptyRenderer otherwise. Paths such as Empresa.Id and
            // Pessoa.NomeRazao read through related entities.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Alignment = Ext.Net.Alignment.Center, Header = "Empresa", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 85, Header = "Emissão", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 85, Header = "Lançamento", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Modelo", Width = 200, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Série", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Header = "Número", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Emitente", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Sortable = true, Header = "Nome", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 150, Header = "Total", Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new UI.Entity.Controls.Grids.Columns.ColumnMetaData { Width = 100, Header = "Estado", Renderer = new TextRenderer() });

            // The page title is copied from the grid's search title after all columns are defined.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
    }
}

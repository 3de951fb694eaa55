/*
 * Drives the search screen for self-issued service invoices: it puts action menu items on a shared
 * query control, sets up that control's grid columns and filters, and opens other pages in tabs
 * for inclusion, editing, detail and billing. Menu items are rebuilt in OnInit on every request,
 * while Page_Load hooks the grid-preparation and operation-lookup callbacks onto the query
 * control, which calls them back later. Every action reads the grid's current selection. Keys and
 * other values sent to other pages are encrypted before they go into query strings. Failures are
 * caught and shown to the user in message boxes instead of being thrown.
 */
using System;
using System.Linq;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Propria;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Domain.Enums.NotaFiscal;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Servico
{
    public class FrmNotaFiscalServicoPropria : WPGenerica
    {
        protected Ext.Net.BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Query control that owns the grid, its tab panel and the actions menu; every handler
        /// below reads the selection from its grid and opens new tabs in its tab panel.
        /// </summary>
        protected UcConsulta consulta;
        /// <summary>
        /// Hidden field that Page_Load gives to the grid as its pre-filter holder, so the grid can
        /// keep pre-filter state across direct events.
        /// </summary>
        protected PHidden HiddenPreFilters;

        /// <summary>
        /// Menu items are dynamic controls, so they must be created again on every request, before
        /// events are dispatched, so that direct clicks reach their handlers; the fixed IDs keep
        /// each click tied to the same item between requests.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Ext.Net.MenuItem menuIncluir = new Ext.Net.MenuItem();
            menuIncluir.ID = "menuLancarNota";
            menuIncluir.Text = "Incluir";
            menuIncluir.IconCls = "css-class-btnIncluir";
            menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuLancarNota_DirectClick);
            consulta.AddMenuItemAcoes(menuIncluir);

            Ext.Net.MenuItem menuEditar = new Ext.Net.MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            consulta.AddMenuItemAcoes(menuEditar);

            Ext.Net.MenuItem menuCancelarItem = new Ext.Net.MenuItem();
            menuCancelarItem.ID = "btnCancelar";
            menuCancelarItem.Text = "Cancelar";
            menuCancelarItem.IconCls = "css-class-btnCancelar";
            menuCancelarItem.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuCancelar_DirectClick);
            // The parameter is in Raw mode, so the browser runs the confirmaCancelamento script
            // against this grid's client ID and sends its result, not the literal text;
            // menuCancelar_DirectClick reads that result to know whether the user confirmed.
            menuCancelarItem.DirectEvents.Click.ExtraParams.Add(
                new Ext.Net.Parameter("ConfirmaCancelamento", 
                    string.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), 
                    ParameterMode.Raw));
            consulta.AddMenuItemAcoes(menuCancelarItem);
            
            Ext.Net.MenuItem menuDetalhar = new Ext.Net.MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(menuDetalhar);

            // Unlike the other items this is a PMenuItem; its handler opens the billing page for
            // the selected note.
            PMenuItem menuFaturar = new PMenuItem();
            menuFaturar.ID = "menuFaturar";
            menuFaturar.Text = "Faturamento";
            menuFaturar.IconCls = "css-class-icon-confirmar-faturamento";
            menuFaturar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuFaturar_Click);
            consulta.AddMenuItemAcoes(menuFaturar);
            
            // Adds the query control's upload entry to the menu after the actions above.
            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Callback given to the query control in Page_Load; it resolves the operation behind the
        /// one selected row, or shows a message and returns null when zero or several rows are
        /// selected or the lookup fails.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // Unlike the menu handlers, which only test SelectedIndex, this checks the count,
                // so a selection of several rows is refused here.
                if (rowSelectionModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (rowSelectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                // A fresh instance acts only as a template: the criteria are built from its type
                // and the selected record's key, and only the Operacao expression is loaded.
                NotaFiscalServicoPropriaVO notaFiscal = new NotaFiscalServicoPropriaVO();
                var operacao =
                    EntityUtils.GetEntityByCriteria(
                        notaFiscal,
                        ExpressionList.New(() => notaFiscal.Operacao),
                        DetachedCriteria.NewFromKeys(notaFiscal, rowSelectionModel.SelectedRecordID));

                return operacao.Operacao;
            }
            catch (Exception ex)
            {
                // Errors are shown to the user rather than thrown, so the caller must handle a
                // null return.
                ControlUtils.ShowMessageBox(ex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Opens billing for the selected note, and only when its state is Gerada; any other state,
        /// or no selection, ends in a message box and no tab opens.
        /// </summary>
        private void menuFaturar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var nfs = consulta.GetSelectedEntity<NotaFiscalServicoPropriaVO>();

                if (nfs == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (nfs.Estado != NotaFiscalServicoPropriaEstado.Gerada)
                {
                    throw new Exception("Apenas notas Geradas podem ser faturadas!");
                }

                // Every value the billing page needs is encrypted one by one: the tab to return
                // to, the operation key, the total as a formatted decimal, the financial operation
                // type as an integer (NFServico), and the person key.
                var queryString = QueryStringArray.New(
                                            QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)),
                                            QueryString.New("Operacao", EncryptUtils.Encrypt(nfs.Operacao.PrimaryKey)),
                                            QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(nfs.TotalNotaValor))),
                                            QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(TipoOperacaoFinanceiraEnum.NFServico.ToInteger()))),
                                            QueryString.New("Pessoa", EncryptUtils.Encrypt(nfs.Pessoa.PrimaryKey)));

                // The second argument to Url is false; the finished link is opened as a new tab
                // titled "Faturamento" in this query control's tab panel.
                string link = queryString.Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Faturamento", this.Page, link);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Marks the selected note as Cancelada and saves it, after the user confirms in the
        /// browser; a note already cancelled is left as it is, with a message.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var confirmDeleteObj = e.ExtraParams["ConfirmaCancelamento"];

                // Convert.ToBoolean accepts "true" or "false" in any case; other text throws a
                // FormatException, which the catch below shows as an application error.
                bool confirmDelete =
                    Convert.ToBoolean(confirmDeleteObj);

                // A negative answer returns silently, without a message box.
                if (!confirmDelete)
                {
                    return;
                }

                var rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                // The state is read from the entity loaded for the selection, not from the grid
                // row, so the duplicate-cancel check uses the stored state.
                var nfs = consulta.GetSelectedEntity<NotaFiscalServicoPropriaVO>();

                if (nfs.Estado == NotaFiscalServicoPropriaEstado.Cancelada)
                {
                    ControlUtils.ShowMessageBox("Nota de Serviço Própria já está cancelada.", null);
                    return;
                }
                
                // Only the state changes; SaveSingleOperation then stores the entity.
                nfs.Estado = NotaFiscalServicoPropriaEstado.Cancelada;

                EntityUtils.SaveSingleOperation(nfs);

                ControlUtils.ShowMessageBox("Nota de Serviço Própria cancelada com sucesso.", null);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page in a new tab with no key, so it starts empty for a new note;
        /// its URL comes from the page registry under the same path that menuEditar_DirectClick
        /// uses.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropriaOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Serviço Própria", this.Page, pageVO.Url);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Opens the same operation page as inclusion, but adds the selected record's key,
        /// encrypted, as PrimaryKey so the page loads that note for editing.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                var pageVO = Repository.Paginas["~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropriaOperacao.aspx"];
                // The key is appended with string.Format rather than QueryStringArray, so the
                // registered URL must not already carry a query string; the tab title is the same
                // as for inclusion.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null,
                    "Lançar Nota de Serviço Própria", this.Page,
                    string.Format("{0}?PrimaryKey={1}",
                        pageVO.Url,
                        EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the operation page in detail mode: the query string carries the encrypted key and
        /// OperacaoTipo set to Detalhar, so the target page can tell this apart from editing.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                var queryString = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))));

                // Unlike the other handlers, this uses AddTab with a literal page path and a
                // QueryStringArray, not the registered URL.
                ControlUtils.AddTab(this.Page,
                    consulta.TabPanel.ClientID,
                    null,
                    "Detalhar Nota de Serviço Própria",
                    "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoPropriaOperacao.aspx",
                    queryString);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        /// <summary>
        /// Event subscriptions are not kept between requests, so this wiring runs on every load,
        /// after base.Page_Load.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The query control needs the outer master page, two levels up from this page, not
                // this page's own master.
                consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                consulta.PrepareGrid += this.ConsultaFrmLoad;
                consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                // Lets the query control ask this page for the operation of the selected note; see
                // GetOperacaoVO.
                consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the grid's filter set from a template entity: Empresa, Pessoa, Número, Série,
        /// Modelo, Estado, and an Equal filter on emission date.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            NotaFiscalServicoPropriaVO entityInstance = new NotaFiscalServicoPropriaVO();

            // InitFilters must run before any AddFilter call, since it prepares the filter
            // container for this entity type.
            consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);

            consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa");

            consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número");

            consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série");

            consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo");

            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false);

            // Today's date with the time part dropped is passed as the filter value, so with the
            // Equal operator the default search shows only notes issued today.
            consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Equal, "Emissão", false, new object[] { DateTime.Now.Date }, filterName: "Emissao");

            // Adiciona filtros padrões relacionados à empresa no container de filtros do grid!
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Called by the query control to set the grid's columns and search settings; the template
        /// instance lets each column and the sort order name an entity property through a lambda.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalServicoPropriaVO entityInstance = new NotaFiscalServicoPropriaVO();
            
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Serviço Própria";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // With auto-load off, the grid stays empty until a search runs, and without pagination
            // every matching row comes back in one load.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            // Results are sorted by emission date.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataEmissao);

            // Narrow, fixed, unsortable column with no header: the ConditionalRenderer shows a
            // camera icon when PrimeiroAnexo is not null and nothing otherwise, so notes with an
            // attachment stand out.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.PrimeiroAnexo,
                       new ColumnMetaData()
                       {
                           Sortable = false,
                           Header = "",
                           Fixed = true,
                           Width = 25,
                           Renderer = new PelnoDex.Web.UI.Rendering.ConditionalRenderer(
                                                                new ImageRenderer()
                                                                {
                                                                    ImageClass = "css-class-icon-Camera",
                                                                    Renderer = new EmptyRenderer()
                                                                },
                                                                new EmptyRenderer(),
                                                                item => item != null),
                       });

            // Empresa and Pessoa are shown by their Id, rendered as integers; Pessoa also gets a
            // name column after it.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Empresa.Id,
                       new ColumnMetaData()
                       {
                           Alignment = Alignment.Left,
                           Sortable = true,
                           Header = "Empresa",
                           Width = 15,
                           Renderer = new IntegerRenderer(),
                       });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.DataEmissao,
                       new ColumnMetaData()
                       {
                           Width = 20,
                           Header = "Emissão",
                           Renderer = new DateRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Modelo,
                       new ColumnMetaData()
                       {
                           Sortable = true,
                           Header = "Modelo",
                           Width = 15,
                           Renderer = new IntegerRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Serie,
                       new ColumnMetaData()
                       {
                           Sortable = true,
                           Header = "Série",
                           Width = 15,
                           Renderer = new IntegerRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Numero,
                       new ColumnMetaData()
                       {
                           Header = "Número",
                           Width = 20,
                           Renderer = new IntegerRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Pessoa.Id,
                       new ColumnMetaData()
                       {
                           Sortable = true,
                           Header = "Emitente",
                           Width = 15,
                           Renderer = new IntegerRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Pessoa.NomeRazao,
                       new ColumnMetaData()
                       {
                           Sortable = true,
                           Header = "Emitente Desc.",
                           Width = 30
                       });
            
            // The grand total shown here is the same TotalNotaValor that menuFaturar_Click sends
            // to the billing page.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.TotalNotaValor,
                       new ColumnMetaData()
                       {
                           Width = 20,
                           Header = "Total",
                           Renderer = new DoubleRenderer(),
                       });
            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig,
                       () => entityInstance.Estado,
                       new ColumnMetaData()
                       {
                           Width = 20,
                           Header = "Estado",
                           Renderer = new TextRenderer(),
                       });

            // The page title follows the grid title, so the two stay the same.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Typed view of the base master page; the cast throws InvalidCastException if the page is
        /// placed in any other master type.
        /// </summary>
        public WMGenericDefault Master
        {
            get
            {
                return (WMGenericDefault)base.Master;
            }
        }
    }
}

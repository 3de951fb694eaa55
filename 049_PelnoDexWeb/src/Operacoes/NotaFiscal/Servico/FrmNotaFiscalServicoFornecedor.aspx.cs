/*
 * Lists supplier service invoices in a grid and offers action menu items that open other pages in
 * tabs or change a note's state. OnPreInit sets the grid view mode, OnInit adds the menu items to
 * the consulta control, and Page_Load hands consulta the callbacks that build its columns and
 * filters and resolve the selected operation. Each handler reads the grid's current selection at
 * click time, and every handler except Incluir requires a selected row first. Failures are
 * reported through message boxes rather than rethrown. Keys and values passed to other pages go
 * through EncryptUtils.Encrypt in the query string.
 */
using System;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Servico.Fornecedor;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Util;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Servico
{
    /// <summary>
    /// The page keeps no data between requests beyond its controls. Every action rebuilds what it
    /// needs from the grid selection when the click arrives.
    /// </summary>
    public class FrmNotaFiscalServicoFornecedor : WPGenerica
    {
        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// Query control that owns the grid panel, the tab panel and the actions menu. Every
        /// handler below reaches the grid and the tabs through it.
        /// </summary>
        protected PelnoDex.Web.UI.Entity.Controls.Grids.UcConsulta consulta;

        /// <summary>
        /// Hides the base Master with a typed cast. Page_Load uses Master.Master and
        /// ConsultaFrmLoad sets Master.Title, so a master page of another type fails with
        /// InvalidCastException here.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// Hidden field handed to the grid panel in Page_Load as its pre-filter holder.
        /// </summary>
        protected PHidden HiddenPreFilters;

        /// <summary>
        /// Runs before the controls are built, so the grid view mode is already set when the grid
        /// is created.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            //Define o Padrão de Exibição do Grid
            UcGridPanel.SetLockingGridView(Context);
        }

        /// <summary>
        /// The menu items are created on every request, including direct event requests, so their
        /// click handlers are attached again when the event is dispatched.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            MenuItem menuLancarNota = new MenuItem();
            menuLancarNota.ID = "menuLancarNota";
            menuLancarNota.Text = "Incluir";
            menuLancarNota.IconCls = "css-class-btnIncluir";
            menuLancarNota.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuLancarNota_DirectClick);
            consulta.AddMenuItemAcoes(menuLancarNota);


            MenuItem menuEditar = new MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);
            consulta.AddMenuItemAcoes(menuEditar);


            MenuItem menuCancelar = new MenuItem();
            menuCancelar.ID = "btnCancelar";
            menuCancelar.Text = "Cancelar";
            menuCancelar.IconCls = "css-class-btnCancelar";
            menuCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuCancelar_DirectClick);
            // ParameterMode.Raw sends the string as a JavaScript expression, not a literal. The
            // browser calls confirmaCancelamento with the grid's client ID and posts its result as
            // ConfirmaCancelamento, which menuCancelar_DirectClick converts to a boolean.
            menuCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", string.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), ParameterMode.Raw));
            consulta.AddMenuItemAcoes(menuCancelar);

            MenuItem menuDetalhar = new MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(menuDetalhar);

            // The billing item is a PMenuItem wired to menuFaturar_Click, which opens the payable
            // billing page for the selected note.
            PMenuItem menuImprimir = new PMenuItem()
            {
                ID = "menuFaturar",
                Text = "Faturamento",
                IconCls = "css-class-icon-confirmar-faturamento"
            };

            menuImprimir.DirectEvents.Click.Event += menuFaturar_Click;

            consulta.AddMenuItemAcoes(menuImprimir);

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Registered as consulta's GetOperacaoVO callback in Page_Load. It requires exactly one
        /// selected row and loads the note by that row's key, returning the note's Operacao. With
        /// zero or several rows, or any failure while loading, it shows the message and returns
        /// null instead of throwing.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                // If the primary selection model is not a RowSelectionModel, the as cast gives
                // null. The count check then throws NullReferenceException, which lands in the
                // catch below as a message box.
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (rowSelectionModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (rowSelectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var entityVO = new NotaFiscalServicoFornecedorVO();

                // The expression list names Operacao as the property to fetch. NewFromKeys builds
                // the filter from the selected record's ID, so the result is the single note
                // behind the selected row.
                var notaVO = EntityUtils.GetEntityByCriteria<NotaFiscalServicoFornecedorVO>
                (
                    entityVO,
                    Veltatec.Data.Framework.Criteria.ExpressionList.New(() => entityVO.Operacao),
                    Veltatec.Data.Framework.Criteria.DetachedCriteria.NewFromKeys(entityVO, rowSelectionModel.SelectedRecordID)
                );

                return notaVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Billing flow. It reads the selected note, requires the Gerada state, then opens
        /// FrmOperacaoRealizarFaturamentoPagar in a new tab with the note's data in the query
        /// string.
        /// </summary>
        private void menuFaturar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                var notaVO = this.consulta.GetSelectedEntity<NotaFiscalServicoFornecedorVO>();

                // A null entity means no row is selected. The exception is only a way to reach the
                // message box in the catch.
                if (notaVO == null)
                    throw new System.Exception("É necessário selecionar uma linha do grid!");

                // Billing is allowed only from the Gerada state. Any other state stops here,
                // before the URL is built, and the user sees the message.
                if (notaVO.Estado != NotaFiscalServicoFornecedorEstado.Gerada)
                    throw new System.Exception("Apenas notas Geradas podem ser faturadas!");

                // Each value is formatted as a string and then encrypted. ValorTotal carries the
                // note total as a decimal string, and TipoOperacaoFinanceira carries the integer
                // value of NFServico. TabId passes this query's tab panel client ID along with the
                // operation and person keys.
                var url = QueryStringArray.New
                    (
                        QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                        QueryString.New("Operacao", EncryptUtils.Encrypt(notaVO.Operacao.PrimaryKey)),
                        QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaVO.TotalNotaValor))),
                        QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(TipoOperacaoFinanceiraEnum.NFServico)))),
                        QueryString.New("Pessoa", EncryptUtils.Encrypt(notaVO.Pessoa.PrimaryKey))
                        
                    ).Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx");

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Faturamento", this.Page, url, true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Cancel flow. It stops silently if the user declined the confirmation, shows a message if
        /// no row is selected, and otherwise sets the selected note to Cancelada and saves it.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {

                // The parameter holds the browser's answer as text, such as "true" or "false". A
                // false answer returns before any selection check, and text that is not a boolean
                // throws FormatException, which is reported by the catch.
                var confirmaCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);
                if (!confirmaCancelamento)
                {
                    return;
                }


                var rowSelectionModel = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                // A negative SelectedIndex means no row is selected, so nothing is loaded or
                // saved.
                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                var notaVO = this.consulta.GetSelectedEntity<NotaFiscalServicoFornecedorVO>();

                // Cancelling is idempotent. A note that is already Cancelada is not saved again,
                // and only a message is shown.
                if(notaVO.Estado != NotaFiscalServicoFornecedorEstado.Cancelada)
                {
                    notaVO.Estado = NotaFiscalServicoFornecedorEstado.Cancelada;
                    // Only Estado is changed before SaveSingleOperation persists the whole note.
                    EntityUtils.SaveSingleOperation(notaVO);

                    ControlUtils.ShowMessageBox("Nota de Serviço Fornecedor cancelada com sucesso.", null);
                    return;
                }

                ControlUtils.ShowMessageBox("Nota de Serviço Fornecedor já está cancelada.", null);
            }
            catch (Exception ex)
            {
                // Errors here, including failures from the save, are shown as application errors
                // rather than plain message boxes.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Include flow. No selection is needed; the operation page opens without a key, which is
        /// how a new note is started.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The page is looked up in Repository.Paginas by its virtual path, and its Url is
                // used as the tab address.
                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedorOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao
                (
                    this.consulta.TabPanel.ClientID,
                    null,
                    "Lançar Nota de Serviço de Fornecedor",
                    this.Page,
                    page.Url,
                    true
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Edit flow. It opens the same operation page as Incluir, but with the selected record's
        /// encrypted key appended as PrimaryKey, so the page loads that note.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                var page = Repository.Paginas["~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedorOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao
                (
                    this.consulta.TabPanel.ClientID,
                    null,
                    "Lançar Nota de Serviço Fornecedor",
                    this.Page,
                    $"{page.Url}?PrimaryKey={EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)}",
                    true
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Detail flow. It opens the operation page through AddTab with the encrypted key and
        /// OperacaoTipo set to Detalhar. The mode value is the only thing that sets it apart from
        /// Editar in the parameters passed.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var rowSelectionModel = this.consulta.GridPanel.SelectionModel.Primary as RowSelectionModel;

                if (rowSelectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!", null);
                    return;
                }

                var querystring = QueryStringArray.New
                (
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowSelectionModel.SelectedRecordID)),
                    QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar)))
                );

                ControlUtils.AddTab(
                    this.Page,
                    this.consulta.TabPanel.ClientID,
                    null,
                    "Detalhar Nota de Serviço Fornecedor",
                    "~/Operacoes/NotaFiscal/Servico/FrmNotaFiscalServicoFornecedorOperacao.aspx",
                    querystring
                );
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Wires the consulta control on every load: the outer master page, the grid build and
        /// filter callbacks, the hidden pre-filter field and the operation lookup. base.Page_Load
        /// runs first, outside the try.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // Master.Master is the master of this page's master, that is, the outer page
                // layout.
                consulta.Master = (MasterPage)this.Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the grid's filter bar. InitFilters runs first, then one filter per field, then
        /// the company restriction.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            NotaFiscalServicoFornecedorVO entityInstance = new NotaFiscalServicoFornecedorVO();

            this.consulta.GridPanel.InitFilters(entityInstance, false, false);

            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true, null, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true, null, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true, null, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true, null, null, false, null, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false, null, null, false, null, false);
            // Emission date uses GreaterOrEqual with today's date as the default value. For
            // example, opened on any day, the filter starts at that day's midnight, so older notes
            // show only after the user changes it.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, Veltatec.Data.Framework.Enum.OperatorEnum.GreaterOrEqual, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao", false, null, false);
            
            // Applied after all filters are added, so it works on the finished filter set of the
            // grid.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// PrepareGrid callback. It sets the title, entity, ordering and columns of the search.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalServicoFornecedorVO entityInstance = new NotaFiscalServicoFornecedorVO();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Serviço de Fornecedor";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // With AutoLoad off and no pagination, the store stays empty until a search is run,
            // and then every matching row comes back in one load.
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            // Results are ordered by emission date.
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataEmissao);
            
            // Attachment marker column, 25 pixels wide, fixed, with no header and no sorting.
            // ConditionalRenderer shows the camera icon when PrimeiroAnexo is not null and an
            // empty cell otherwise.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, columnMetaData: new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData { Alignment = Alignment.Left, Sortable = true, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Modelo.Id, new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Serie, new ColumnMetaData { Sortable = true, Header = "Série", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Numero, new ColumnMetaData { Header = "Número", Width = 80, Renderer = new IntegerRenderer() });
            // Emitente shows the person's Id, and the next column shows the same person's
            // NomeRazao.
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Pessoa.Id, new ColumnMetaData { Sortable = true, Header = "Emitente", Width = 80, Renderer = new IntegerRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Pessoa.NomeRazao, new ColumnMetaData { Sortable = true, Header = "Emitente Desc.", Width = 300 });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.TotalNotaValor, new ColumnMetaData { Width = 110, Header = "Total", Renderer = new DoubleRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado, new ColumnMetaData { Width = 120, Header = "Estado", Renderer = new TextRenderer() });
            args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataEmissao, new ColumnMetaData { Width = 120, Header = "Emissão", Renderer = new DateRenderer() });

            // The page title is copied from the grid title set at the start of this method.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }
    }
}

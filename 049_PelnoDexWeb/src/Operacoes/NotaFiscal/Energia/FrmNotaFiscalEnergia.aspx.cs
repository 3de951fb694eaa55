/*
 * Builds the list page for energy invoices: a search grid (the consulta control) with filters,
 * columns and an actions menu whose items call back to the server as Ext.Net direct events. OnInit
 * adds the menu items and wires each one to a handler. Page_Load hooks the grid's preparation
 * callbacks and the edit and detail delegates again on every request. The handlers read the grid's
 * current selection, then either change the selected invoice's Estado and save it, or open a tab
 * on the operation or billing page with encrypted keys in the query string. All handlers share the
 * consulta control and its first selection model, which they cast to RowSelectionModel.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using System.Web.UI;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Energia;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using Ext.Net;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Energia
{
    public partial class FrmNotaFiscalEnergia : WPGenerica
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);

            // Runs in PreInit, after the base call and before OnInit adds controls and menu items,
            // so the locking grid view setting for this request is in place before the grid is
            // built.
            UcGridPanel.SetLockingGridView(HttpContext.Current);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            //------------------------------ Adiciona o botão Incluir ---------------------------------------

            MenuItem mnItemIncluir = new MenuItem();

            mnItemIncluir.ID = "menuLancarNota";
            mnItemIncluir.Text = "Incluir";
            mnItemIncluir.IconCls = "css-class-btnIncluir";
            // The handler is attached on the server, so a click posts back as a direct event and
            // runs menuLancarNota_DirectClick in this page instance.
            mnItemIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuLancarNota_DirectClick);

            consulta.AddMenuItemAcoes(mnItemIncluir);

            //------------------------------ Adiciona o botão Editar ---------------------------------------

            MenuItem mnItemEditar = new MenuItem();

            mnItemEditar.ID = "btnEditar";
            mnItemEditar.Text = "Editar";
            mnItemEditar.IconCls = "css-class-btnEditar";
            mnItemEditar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuEditar_DirectClick);

            consulta.AddMenuItemAcoes(mnItemEditar);

            //------------------------------ Adiciona o botão Cancelar ---------------------------------------

            MenuItem mnItemCancelar = new MenuItem();

            mnItemCancelar.ID = "btnCancelar";
            mnItemCancelar.Text = "Cancelar";
            mnItemCancelar.IconCls = "css-class-btnCancelar";
            mnItemCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuCancelar_DirectClick);

            // ParameterMode.Raw sends the text as a JavaScript expression that the browser
            // evaluates on click, passing the grid's client id. The result is posted under the
            // name ConfirmaCancelamento, which menuCancelar_DirectClick reads from e.ExtraParams.
            mnItemCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", string.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), ParameterMode.Raw));
            consulta.AddMenuItemAcoes(mnItemCancelar);

            //------------------------------ Adiciona o botão Desfazer Cancelamento ---------------------------------------

            if (PreferenciaUsuarioNotaFiscalBusiness.DesfazerCancelamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(this.Page)))
            {
                // This item is created only when the preference for the logged company and user
                // allows undoing a cancellation. Otherwise no menu item ever raises
                // menuDesfazerCancelamento_DirectClick.
                MenuItem menuItemDesfazerCancelar = new MenuItem();

                menuItemDesfazerCancelar.ID = "btnDesfazerCancelamento";
                menuItemDesfazerCancelar.Text = "Desfazer Cancelamento";
                menuItemDesfazerCancelar.IconCls = "css-class-menu-Return";
                menuItemDesfazerCancelar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDesfazerCancelamento_DirectClick);
                // string.Format with no arguments returns the text unchanged. The browser's answer
                // to the confirm call is posted as ConfirmaDesfazerCancelamento.
                menuItemDesfazerCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaDesfazerCancelamento", string.Format("confirmar('Deseja realmente Desfazer o Cancelamento?')"), ParameterMode.Raw));
                consulta.AddMenuItemAcoes(menuItemDesfazerCancelar);

            }

            //------------------------------ Adiciona o botão Detalhar ---------------------------------------

            MenuItem mnItemDetalhar = new MenuItem();

            mnItemDetalhar.ID = "btnDetalhar";
            mnItemDetalhar.Text = "Detalhar";
            mnItemDetalhar.IconCls = "css-class-btnDetalhar";
            mnItemDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuDetalhar_DirectClick);

            consulta.AddMenuItemAcoes(mnItemDetalhar);

            //------------------------------ Adiciona o botão Faturar ---------------------------------------

            PMenuItem btnNovoFaturar = new PMenuItem();

            btnNovoFaturar.ID = "menuFaturar";
            btnNovoFaturar.Text = "Faturamento";
            btnNovoFaturar.IconCls = "css-class-icon-confirmar-faturamento";
            btnNovoFaturar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuFaturar_Click);

            consulta.AddMenuItemAcoes(btnNovoFaturar);

            consulta.SetMenuUpload();
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        private OperacaoVO GetOperacaoVO()
        {
            // Handed to consulta.GetOperacaoVO in Page_Load. It requires exactly one selected row:
            // zero rows or more than one throws, and the catch shows the message and returns null,
            // so the caller gets null rather than an exception.
            try
            {
                RowSelectionModel grdSelection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (grdSelection.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (grdSelection.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var entityVO = new NotaFiscalEnergiaVO();
                // The empty entityVO only names the Operacao association to load with the entity.
                // The criteria is built from the selected record id, so the invoice comes back
                // with its Operacao filled.
                NotaFiscalEnergiaVO notaFiscalVO = EntityUtils.GetEntityByCriteria(entityVO, ExpressionList.New(() => entityVO.Operacao), DetachedCriteria.NewFromKeys(entityVO, grdSelection.SelectedRecordID));

                return notaFiscalVO.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                return null;
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        private void menuFaturar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Works from the selected entity, not from the selection model, so a missing
                // selection shows up as null here.
                var notaFiscal = consulta.GetSelectedEntity<NotaFiscalEnergiaVO>();

                if (notaFiscal == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                // Only invoices in the Gerada state can be sent to billing; every other state,
                // including Cancelada and Incompleta, is refused here.
                if (notaFiscal.Estado != NotaFiscalEnergiaEstado.Gerada)
                    throw new Exception("Apenas notas Autorizadas podem ser faturadas!");

                // Each value in the billing page's query string is encrypted on its own.
                // TipoOperacaoFinanceira carries the integer value of
                // TipoOperacaoFinanceiraEnum.NFEnergia formatted as text, and ValorTotal carries
                // the invoice total formatted as a decimal.
                string query =
                        QueryStringArray.New(
                            QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                            QueryString.New("Operacao", EncryptUtils.Encrypt(notaFiscal.Operacao.PrimaryKey)),
                            QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(notaFiscal.TotalNotaValor))),
                            QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(ConvertibleUtils.ToInteger(TipoOperacaoFinanceiraEnum.NFEnergia)))),
                            QueryString.New("Pessoa", EncryptUtils.Encrypt(notaFiscal.Pessoa.PrimaryKey))
                        ).Url(@"~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);

                // Opens the billing page in a tab titled Faturamento inside the grid's TabPanel,
                // instead of navigating away from the list.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Faturamento", this.Page, query);
            }
            catch (Exception ex)
            {
                // The validation exceptions thrown above end up here and appear as a plain message
                // box. The cancel, undo, edit and detail handlers report errors through
                // ShowApplicationError instead.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // confirma
                bool ConfirmaCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);

                // Convert.ToBoolean parses the text posted by the confirm expression. A "false"
                // answer leaves the method without a message and without any change.
                if (ConfirmaCancelamento == false) return;

                RowSelectionModel grdSelection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                // A negative SelectedIndex means no row is selected. Unlike GetOperacaoVO, this
                // handler does not check for more than one selected row.
                if (grdSelection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var notaFiscal = consulta.GetSelectedEntity<NotaFiscalEnergiaVO>();

                // Only the Estado field changes, and it is persisted through
                // EntityUtils.SaveSingleOperation. An invoice that is already Cancelada is not
                // saved again; the user only gets a notice.
                if (notaFiscal.Estado != NotaFiscalEnergiaEstado.Cancelada)
                {
                    notaFiscal.Estado = NotaFiscalEnergiaEstado.Cancelada;
                    EntityUtils.SaveSingleOperation(notaFiscal);
                    ControlUtils.ShowMessageBox("Nota de Energia cancelada com sucesso.");
                }
                else
                    ControlUtils.ShowMessageBox("Nota de Energia já está cancelada.");
             
            }
            catch (Exception ex)
            {
                // Any failure while reading the confirmation, the selection or saving is reported
                // as an application error.
                ControlUtils.ShowApplicationError(ex.Message); 
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected void menuDesfazerCancelamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // confirma
                bool confirmaDesfazerCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaDesfazerCancelamento"]);

                // Same confirmation gate as the cancel handler: a false answer returns without a
                // message.
                if (confirmaDesfazerCancelamento == false) return;

                RowSelectionModel grdSelection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (grdSelection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var notaFiscal = consulta.GetSelectedEntity<NotaFiscalEnergiaVO>();

                // Only a cancelled invoice can be reversed. It goes back to Incompleta rather than
                // to the state it had before it was cancelled, so an invoice that was Gerada
                // must be finished again before it can be billed.
                if (notaFiscal.Estado == NotaFiscalEnergiaEstado.Cancelada)
                {
                    notaFiscal.Estado = NotaFiscalEnergiaEstado.Incompleta;
                    EntityUtils.SaveSingleOperation(notaFiscal);
                    ControlUtils.ShowMessageBox("Nota de Energia modificada para Incompleta.");

                    // After the reversal the edit tab opens at once for the same record, so the
                    // user can complete the invoice that is now in Incompleta.
                    PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergiaOperacao.aspx"];
                    // Builds the same kind of URL that menuEditar_DirectClick builds: the
                    // operation page URL followed by the encrypted selected record id as
                    // PrimaryKey.
                    string url = string.Format("{0}?PrimaryKey={1}", page.Url, EncryptUtils.Encrypt(grdSelection.SelectedRecordID));
                    ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Energia", this.Page, url);                   

                }
                else
                    ControlUtils.ShowMessageBox("Nota de Energia não está cancelada.");
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // The operation page is looked up by its virtual path in Repository.Paginas. It is
                // opened without a PrimaryKey, unlike the edit and detail actions.
                PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergiaOperacao.aspx"];

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Energia", this.Page, page.Url);
                
            }
            catch(Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {                
                // Also serves as consulta.EditarCadastro, so this handler runs both from the
                // Editar menu item and from a double click on a row.
                RowSelectionModel grdSelection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (grdSelection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO page = Repository.Paginas["~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergiaOperacao.aspx"];

                // For example, if page.Url is U, the result is U?PrimaryKey= followed by the
                // encrypted id of the selected record.
                string url = string.Format("{0}?PrimaryKey={1}", page.Url, EncryptUtils.Encrypt(grdSelection.SelectedRecordID));

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Energia", this.Page, url);
                
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }
        
        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Also serves as consulta.DetalharCadastro for a double click on a row.
                RowSelectionModel grdSelection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

                if (grdSelection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Detail mode is signalled by passing OperacaoTipo=Detalhar, encrypted, next to
                // the encrypted PrimaryKey, to the same page the edit action opens.
                QueryStringArray qs = QueryStringArray.New(QueryString.New("PrimaryKey", EncryptUtils.Encrypt(grdSelection.SelectedRecordID)),
                                                         QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))));

                // Uses AddTab with the literal virtual path and the query string array, rather
                // than a Repository.Paginas lookup as the edit action does.
                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Detalhar Nota de Energia", "~/Operacoes/NotaFiscal/Energia/FrmNotaFiscalEnergiaOperacao.aspx", qs);

            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        protected override void Page_Load(object sender, EventArgs e)
        {
            // The base load runs first. The handler subscriptions below are made in code, and
            // ASP.NET does not keep those between requests, so they are set again on every load,
            // postbacks included.
            base.Page_Load(sender, e);

            try
            {
                // this.Master is the page's WMGenericDefault master, so this hands the grid the
                // master page one level above it.
                this.consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += this.consulta_PrepareGridFilters;

                // The grid takes its pre-filters from the HiddenPreFilters hidden control declared
                // on the page.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

                consulta.GetOperacaoVO += GetOperacaoVO;
                // With double click enabled, the grid calls the two delegates set below, so a
                // double click behaves like the Editar or Detalhar menu item.
                consulta.IsEditarDetalharDuploClick = true;
                consulta.EditarCadastro = menuEditar_DirectClick;
                consulta.DetalharCadastro = menuDetalhar_DirectClick;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        private void consulta_PrepareGridFilters()
        {
            var entityInstance = new NotaFiscalEnergiaVO();
            // Filters are registered against an empty entity instance. The lambdas only name the
            // properties and are never evaluated for their values.
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false);            
            // Both date filters default to the current month. On any day of a month, the Between
            // range runs from that month's first day to its last day.
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão", false, new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) }, "Emissao");
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, OperatorEnum.Between, "Lançamento", false, new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) });

            // Called after all filters are added, so the per-company user control of the grid
            // applies to the finished filter set.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------

        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalEnergiaVO();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Energia";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // AutoLoad is off, so the grid shows no rows until a search runs. HasPagination is
            // off, so the matching rows come back without paging. Rows are ordered by emission
            // date.
            args.GridPanel.StorePrimary.AutoLoad = false;

            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataEmissao);

            // Narrow fixed column with no header. The ConditionalRenderer uses the camera image
            // renderer when PrimeiroAnexo is not null and an empty renderer otherwise, so only
            // invoices with an attachment show an icon.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData()
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer()
                {
                    ImageClass = "css-class-icon-Camera",
                    Renderer = new EmptyRenderer()
                },
                    new EmptyRenderer(),
                    x => x != null)
            });

            // The columns reach into the related Empresa and Pessoa through property paths on the
            // same empty instance, which names the fields for the search query.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Left, Width = 60, Header = "Empresa", Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData() { Width = 85, Header = "Emissão", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, new ColumnMetaData() { Width = 85, Header = "Lançamento", Renderer = new DateRenderer() });            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new ColumnMetaData() { Sortable = true, Header = "Modelo", Width = 200, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new ColumnMetaData() { Sortable = true, Header = "Série", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData() { Header = "Número", Width = 80, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Sortable = true, Header = "Emitente", Width = 60, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Nome", Width = 200 });            
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData() { Width = 150, Header = "Total", Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Width = 100, Header = "Estado", Renderer = new TextRenderer() });            

            // Runs after the columns are set up and copies the grid's search title to the master
            // page title, so the page and the grid show the same caption.
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        //------------------------------------------------------------------------------------------------------------------------------------------------------


        public new WMGenericDefault Master
        {
            get
            {
                // Hides Page.Master with a typed view. The cast throws InvalidCastException if the
                // page uses a master page that is not a WMGenericDefault.
                return (WMGenericDefault)this.Page.Master;
            }
        }

    }
}

/*
 * Lists gas invoice notes in a searchable grid and turns the grid's action menu into server-side
 * handlers. OnInit builds the menu items, and Page_Load hooks the consulta control's grid-setup,
 * filter, operation-lookup and double-click delegates, which consulta then calls to build columns
 * and default filters. Most handlers read the selected row and then do one of two things: open the
 * note operation page in a tab with an encrypted key, or change the note's Estado and save it at
 * once. Billing sends the selected note's operation, total, counterpart and financial operation
 * type to the payables billing page.
 */
using System;
using Ext.Net;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Gas;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Web.UI.Rendering;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Gas
{
    public class FrmNotaFiscalGas : WPGenerica
    {

        protected BorderLayout layoutPrincipal1;
        protected PPanel PPanel1;
        /// <summary>
        /// The search control that every handler goes through for its grid, tab panel and selected
        /// entity.
        /// </summary>
        protected UcConsulta consulta;
        /// <summary>
        /// Handed to consulta's grid in Page_Load as its HiddenPreFilters.
        /// </summary>
        protected PHidden HiddenPreFilters;

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Runs in PreInit with the request context, ahead of OnInit and Page_Load, which add
            // menu items to consulta and configure its grid.
            UcGridPanel.SetLockingGridView(this.Context);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // The items are built in OnInit on every request, so their DirectEvents click handlers
            // are attached again before the postback event is dispatched. They appear in the
            // actions menu in the order they are added.
            var menuLancarNota = new MenuItem();
            menuLancarNota.ID = "menuLancarNota";
            menuLancarNota.Text = "Incluir";
            menuLancarNota.IconCls = "css-class-btnIncluir";
            menuLancarNota.DirectEvents.Click.Event += menuLancarNota_DirectClick;
            consulta.AddMenuItemAcoes(menuLancarNota);

            var menuEditar = new MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuEditar);

            var menuCancelar = new MenuItem();
            menuCancelar.ID = "btnCancelar";
            menuCancelar.Text = "Cancelar";
            menuCancelar.IconCls = "css-class-btnCancelar";
            menuCancelar.DirectEvents.Click.Event += menuCancelar_DirectClick;
            // In Raw mode the expression is evaluated in the browser on click, and its result is
            // sent as ConfirmaCancelamento. menuCancelar_DirectClick reads that value and stops
            // when it is false.
            menuCancelar.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaCancelamento", String.Format("confirmaCancelamento('{0}')", consulta.GridPanel.ClientID), ParameterMode.Raw));
            consulta.AddMenuItemAcoes(menuCancelar);

            // The undo-cancellation item exists only when the preference for the logged company
            // and user allows it. Without the item, its handler has no menu entry that reaches it.
            if (Business.Preferencias.Usuario.Operacoes.NotaFiscal.PreferenciaUsuarioNotaFiscalBusiness.DesfazerCancelamento(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page)))
            {
                var menuDesfazerCancelamento = new MenuItem();
                menuDesfazerCancelamento.ID = "btnDesfazerCancelamento";
                menuDesfazerCancelamento.Text = "Desfazer Cancelamento";
                menuDesfazerCancelamento.IconCls = "css-class-menu-Return";
                menuDesfazerCancelamento.DirectEvents.Click.Event += menuDesfazerCancelamento_DirectClick;
                // The browser's answer to the confirmation prompt travels as
                // ConfirmaDesfazerCancelamento and is read in
                // menuDesfazerCancelamento_DirectClick.
                menuDesfazerCancelamento.DirectEvents.Click.ExtraParams.Add(new Parameter("ConfirmaDesfazerCancelamento", String.Format("confirmar('Deseja realmente Desfazer o Cancelamento?')"), ParameterMode.Raw));
                consulta.AddMenuItemAcoes(menuDesfazerCancelamento);
            }

            var menuDetalhar = new MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            var menuFaturar = new PMenuItem();
            menuFaturar.ID = "menuFaturar";
            menuFaturar.Text = "Faturamento";
            menuFaturar.IconCls = "css-class-icon-confirmar-faturamento";
            menuFaturar.DirectEvents.Click.Event += menuFaturar_Click;
            consulta.AddMenuItemAcoes(menuFaturar);

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Given to consulta as its GetOperacaoVO delegate. Exactly one selected row is required:
        /// zero rows or two or more rows throw with different messages. Every exception, including
        /// these selection errors, is shown as a message box and turned into a null return, so the
        /// caller never receives the exception.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                var selection = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selection.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                if (selection.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var entityVO = new NotaFiscalGasVO();
                // The expression list limits the load to the Operacao association. The criteria
                // are built from the selected record's keys, so the lookup finds the note behind
                // the selected row.
                var notaFiscalGasVO = EntityUtils.GetEntityByCriteria(entityVO, ExpressionList.New(() => entityVO.Operacao), DetachedCriteria.NewFromKeys(entityVO, selection.SelectedRecordID));
                return notaFiscalGasVO.Operacao;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
                return null;
            }
        }

        /// <summary>
        /// Opens the payables billing page for the selected note. A missing selection and a state
        /// check each end in a message box instead of an error dialog.
        /// </summary>
        void menuFaturar_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // A null result means no row is selected and gets the same message that
                // GetOperacaoVO uses.
                var nota = consulta.GetSelectedEntity<NotaFiscalGasVO>();
                if (nota == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                // Only notes in the Gerada state may go on to payables billing. Every other
                // state, cancelled included, is rejected with a message.
                if (nota.Estado != NotaFiscalGasEstado.Gerada)
                {
                    throw new Exception("Apenas notas Autorizadas podem ser faturadas!");
                }

                // Every query string value is encrypted. The total goes through FormatDecimal, and
                // the financial operation type is sent as the integer value of
                // TipoOperacaoFinanceiraEnum.NFGas.
                var parametros = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)),
                    QueryString.New("Operacao", EncryptUtils.Encrypt(nota.Operacao.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(nota.TotalNotaValor))),
                    QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger((int)TipoOperacaoFinanceiraEnum.NFGas))),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(nota.Pessoa.PrimaryKey)));

                var url = parametros.Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);
                // The billing page opens as a tab titled Faturamento inside consulta's tab panel.
                ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Faturamento", Page, url);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Cancels the selected note after the client-side confirmation. The order is confirmation,
        /// then a selection check, then the state change. Errors go to ShowApplicationError rather
        /// than to a plain message box.
        /// </summary>
        protected void menuCancelar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // A "true" or "false" string converts directly. A value that does not parse
                // throws, and the catch below shows that error.
                var confirma = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);

                if (!confirma)
                {
                    return;
                }

                var selection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // A SelectedIndex below zero means no row is selected.
                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var nota = consulta.GetSelectedEntity<NotaFiscalGasVO>();
                // A note that is already Cancelada is left untouched and only reported, so
                // repeating the action saves nothing.
                if (nota.Estado != NotaFiscalGasEstado.Cancelada)
                {
                    nota.Estado = NotaFiscalGasEstado.Cancelada;
                    // The new state is persisted at once as a single operation, before the success
                    // message is shown.
                    EntityUtils.SaveSingleOperation(nota);
                    ControlUtils.ShowMessageBox("Nota de Gás cancelada com sucesso.");
                }
                else
                {
                    ControlUtils.ShowMessageBox("Nota de Gás já está cancelada.");
                }
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Restores a cancelled note and opens it for editing. It keeps the same guard order as
        /// cancelling: confirmation first, then the selection check, then the state test.
        /// </summary>
        protected void menuDesfazerCancelamento_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var confirma = Convert.ToBoolean(e.ExtraParams["ConfirmaDesfazerCancelamento"]);

                if (!confirma)
                {
                    return;
                }

                var selection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var nota = consulta.GetSelectedEntity<NotaFiscalGasVO>();
                // Undoing a cancellation always returns the note to Incompleta, whatever state it
                // had before it was cancelled. It is then saved before the edit tab opens, so the
                // opened page loads the reverted state.
                if (nota.Estado == NotaFiscalGasEstado.Cancelada)
                {
                    nota.Estado = NotaFiscalGasEstado.Incompleta;
                    EntityUtils.SaveSingleOperation(nota);
                    ControlUtils.ShowMessageBox("Nota de Gás modificada para Incompleta.");

                    PageVO paginaLancar = Repository.Paginas["~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGasOperacao.aspx"];
                    // The edit tab gets the encrypted selected record ID as PrimaryKey, the same
                    // URL shape that menuEditar_DirectClick builds.
                    ControlUtils.ShowTabCadOperacao(consulta.TabPanel.ClientID, null, "Lançar Nota de Gás", Page, string.Format("{0}?PrimaryKey={1}", paginaLancar.Url, EncryptUtils.Encrypt(selection.SelectedRecordID)));

                }
                else
                {
                    // A note in any other state is reported and not saved.
                    ControlUtils.ShowMessageBox("Nota de Gás não está cancelada.");
                }

            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Opens the operation page without a PrimaryKey, which is what separates Incluir from
        /// Editar and from undoing a cancellation. The page URL is looked up in Repository.Paginas
        /// by its virtual path.
        /// </summary>
        protected void menuLancarNota_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                PageVO pagina = Repository.Paginas["~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGasOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Gás", Page, pagina.Url);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Also runs on a grid double-click, because Page_Load assigns it to
        /// consulta.EditarCadastro. It opens the same page as Incluir but adds the selected row's
        /// encrypted key.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selection = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                PageVO pagina = Repository.Paginas["~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGasOperacao.aspx"];
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Lançar Nota de Gás", Page, string.Format("{0}?PrimaryKey={1}", pagina.Url, EncryptUtils.Encrypt(selection.SelectedRecordID)));
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                var selection = consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selection.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Both values are encrypted. OperacaoTipo set to Detalhar is the only thing that
                // separates this tab's parameters from an edit of the same page.
                var parametros = QueryStringArray.New(QueryString.New("PrimaryKey", EncryptUtils.Encrypt(selection.SelectedRecordID)), QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar))));

                // AddTab takes the query string array directly, while the other handlers format
                // the URL themselves before calling ShowTabCadOperacao.
                ControlUtils.AddTab(Page, consulta.TabPanel.ClientID, null, "Detalhar Nota de Gás", "~/Operacoes/NotaFiscal/Gas/FrmNotaFiscalGasOperacao.aspx", parametros);
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// The delegates and events are hooked again on every request, because these subscriptions
        /// live on the control instance built for that request. Any exception while wiring is shown
        /// as an application error.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);
            try
            {
                // consulta receives the master of this page's master, which is one level above
                // WMGenericDefault.
                consulta.Master = Master.Master;

                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += consulta_PrepareGridFilters;

                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;

                consulta.GetOperacaoVO += GetOperacaoVO;

                // With double-click enabled, consulta reuses the Editar and Detalhar handlers, so
                // the selection checks in those handlers apply to double-clicks as well.
                consulta.IsEditarDetalharDuploClick = true;
                consulta.EditarCadastro = menuEditar_DirectClick;
                consulta.DetalharCadastro = menuDetalhar_DirectClick;
            }
            catch (Exception exception)
            {
                ControlUtils.ShowApplicationError(exception.Message);
            }
        }

        /// <summary>
        /// Called by consulta through PrepareGridFilters. Each lambda names a property on a fresh
        /// NotaFiscalGasVO, so the filters are bound to that entity's properties.
        /// </summary>
        void consulta_PrepareGridFilters()
        {
            NotaFiscalGasVO entityInstance = new NotaFiscalGasVO();
            consulta.GridPanel.InitFilters(entityInstance, false, false, false);
            consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, "Pessoa", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Numero, "Número", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Serie, "Série", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Modelo, "Modelo", true);
            consulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado", false);
            // Emissão is pre-filled with today's date and uses the DateTimeBetweenFirstAndLastDay
            // operator.
            consulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.DateTimeBetweenFirstAndLastDay, "Emissão", false, new object[] { DateTime.Now.Date }, "Emissao", false);
            // Lançamento defaults to the current month. A request on the 15th of a 30-day month
            // pre-fills the 1st and the 30th of that month.
            consulta.GridPanel.AddFilter(() => entityInstance.DataLancamento, OperatorEnum.DateTimeBetweenFirstAndLastDay, "Lançamento", false, new object[] { DateTimeUtils.GetMonthFirstDayDate(DateTime.Now), DateTimeUtils.GetMonthLastDayDate(DateTime.Now) });

            // Runs after every filter is added, on the same grid panel.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Called by consulta through PrepareGrid. The primary store does not load automatically,
        /// pagination is off so the matching rows come back unpaged, and results are ordered by
        /// DataEmissao.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new NotaFiscalGasVO();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Gás";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataEmissao);

            // The ConditionalRenderer shows the camera icon when PrimeiroAnexo is not null and an
            // empty cell when it is null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() },
                    new EmptyRenderer(), x => x != null) });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Empresa.Id, new ColumnMetaData() { Alignment = Alignment.Left, Width = 60, Header = "Empresa", Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataEmissao, new ColumnMetaData() { Width = 85, Header = "Emissão", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataLancamento, new ColumnMetaData() { Width = 85, Header = "Lançamento", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Modelo, new ColumnMetaData() { Sortable = true, Header = "Modelo", Width = 200, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Serie, new ColumnMetaData() { Sortable = true, Header = "Série", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Numero, new ColumnMetaData() { Header = "Número", Width = 80, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.Id, new ColumnMetaData() { Sortable = true, Header = "Emitente", Width = 60, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Nome", Width = 200 });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.TotalNotaValor, new ColumnMetaData() { Width = 150, Header = "Total", Renderer = new DoubleRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Width = 100, Header = "Estado", Renderer = new TextRenderer() });

            // The master page title is taken from the search title, so both show "Nota Fiscal de
            // Gás".
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Hides Page.Master with a version cast to WMGenericDefault. A page running under any
        /// other master type throws InvalidCastException here.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }
    }
}

/*
 * Lists NotaFiscalFornecedorConferenciaCegaVO records in the grid control `consulta` and opens
 * other pages in new tabs to edit, detail or supervise the selected record. OnInit adds the action
 * menu items, with Supervisionar added only when the logged-in user's stock preference allows it.
 * Page_Load attaches the grid callbacks: ConsultaFrmPrepareGridFilters defines the filters,
 * ConsultaFrmLoad the columns and order, and GetOperacaoVO resolves the selected record's
 * Operacao. Every menu handler goes through GetSelectedRow, which requires exactly one selected
 * row, and passes encrypted query string values to the target page.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
    public partial class FrmNotaFiscalFornecedorConferenciaCega : WPGenerica
    {
        /// <summary>
        /// Hides base.Master with a typed cast, which throws InvalidCastException if the page's
        /// master is not a WMGenericDefault; Page_Load hands Master.Master on to the grid control.
        /// </summary>
        public new WMGenericDefault Master
        {
            get { return (WMGenericDefault)base.Master; }
        }

        /// <summary>
        /// The menu items are rebuilt on every request, so the Click handlers are attached again
        /// each time the page is created.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Popular Menu Ações do Grid
            var menuEditar = new Ext.Net.MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            consulta.AddMenuItemAcoes(menuEditar);

            var menuDetalhar = new Ext.Net.MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            consulta.AddMenuItemAcoes(menuDetalhar);

            // Checked per request for the logged-in company and user; when it returns false no
            // Supervisionar item exists, so menuSupervisionar_DirectClick cannot be reached from
            // this menu.
            var realizaConferenciaCega = PelnoDex.Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioEstoqueBusiness.RealizaConferenciaCega(
                PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page));
            if (realizaConferenciaCega)
            {
                var menuConferenciaCega = new Ext.Net.MenuItem();
                menuConferenciaCega.ID = "menuSupervisionar";
                menuConferenciaCega.Text = "Supervisionar";
                menuConferenciaCega.IconCls = "css-class-btnConfirmar";
                menuConferenciaCega.DirectEvents.Click.Event += menuSupervisionar_DirectClick;
                consulta.AddMenuItemAcoes(menuConferenciaCega);
            }

            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Reads the first selection model of the grid and rejects any selection other than exactly
        /// one row, for example two selected rows raise "Selecione apenas uma linha do grid.";
        /// callers catch these exceptions and show the message.
        /// </summary>
        private Ext.Net.RowSelectionModel GetSelectedRow()
        {
            var grid = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

            if (grid.SelectedRows.Count < 1)
                throw new Exception("É necessário selecionar uma linha do grid!");

            if (grid.SelectedRows.Count > 1)
                throw new Exception("Selecione apenas uma linha do grid.");

            return grid;
        }

        /// <summary>
        /// Assigned to consulta.GetOperacaoVO in Page_Load; loads only the Operacao property of the
        /// record keyed by the selected row ID, and on any failure, including a bad selection,
        /// shows a message box and returns null, so the consumer receives null instead of an
        /// exception.
        /// </summary>
        private Domain.Entities.Operacao.Generic.OperacaoVO GetOperacaoVO()
        {
            try
            {
                var grid = GetSelectedRow();
                var entityVO = new Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorConferenciaCegaVO();
                var notaConferenciaCega = EntityUtils.GetEntityByCriteria(entityVO,
                    ExpressionList.New(() => entityVO.Operacao),
                    DetachedCriteria.NewFromKeys(entityVO, grid.SelectedRecordID));

                return notaConferenciaCega.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex);
                return null;
            }
        }

        /// <summary>
        /// Errors from the selection check or the confirmed-record check reach the user as an
        /// application error showing only the exception message.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                AddTabOperacao(OperacaoTipoEnum.Editar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                AddTabOperacao(OperacaoTipoEnum.Detalhar);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Builds the tab for Editar or Detalhar from the selected record; the PrimaryKey sent is
        /// that of the related NotaFiscalFornecedor, not of the grid record itself.
        /// </summary>
        private void AddTabOperacao(OperacaoTipoEnum operacao)
        {
            // Validates the single selection before the entity is read, and keeps the selection
            // model for SelectedRecordID used in the Detalhar branch.
            var grid = GetSelectedRow();
            var entityVO = new Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorConferenciaCegaVO();
            // Loads only the listed properties: IsConfirmada for the edit check, plus the
            // NotaFiscalFornecedor fields read further on.
            var notaConferenciaCega = consulta.GetSelectedEntity<Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorConferenciaCegaVO>(
                ExpressionList.New(
                    () => entityVO.IsConfirmada,
                    () => entityVO.NotaFiscalFornecedor.Numero,
                    () => entityVO.NotaFiscalFornecedor.Pessoa.Id,
                    () => entityVO.NotaFiscalFornecedor.Modelo.Id,
                    () => entityVO.NotaFiscalFornecedor.Serie,
                    () => entityVO.NotaFiscalFornecedor.Empresa.Id));

            // Editing a confirmed record is refused, for example IsConfirmada = true with Editar
            // throws "Esta devolução já está Confirmada.", which menuEditar_DirectClick then
            // shows; Detalhar has no such check.
            if(operacao == OperacaoTipoEnum.Editar)
            {
                if (notaConferenciaCega.IsConfirmada)
                {
                    throw new Exception("Esta devolução já está Confirmada.");
                }
            }

            // Every query string value is encrypted with EncryptUtils; TabId carries the client ID
            // of this grid's tab panel.
            var parametros = QueryStringArray.New(
                QueryString.New("PrimaryKey", EncryptUtils.Encrypt(notaConferenciaCega.NotaFiscalFornecedor.PrimaryKey)),
                QueryString.New("OperacaoTipo", EncryptUtils.Encrypt(FormaterUtils.FormatString(operacao))),
                QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)));

            // Only Detalhar also sends the conferência record's own key, so the Editar page
            // receives just the invoice key, the operation type and the tab ID.
            if(operacao == OperacaoTipoEnum.Detalhar)
                parametros.Add(QueryString.New("ConferenciaCegaPrimaryKey", EncryptUtils.Encrypt(grid.SelectedRecordID)));

            ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID,
                                null, "Conferência Cega", "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaOperacao.aspx", parametros);
        }

        /// <summary>
        /// Unlike AddTabOperacao, the supervision tab receives the grid record's own ID as
        /// PrimaryKey and sends no OperacaoTipo.
        /// </summary>
        protected void menuSupervisionar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var grid = GetSelectedRow();

                var parametros = QueryStringArray.New(
                    QueryString.New("PrimaryKey", EncryptUtils.Encrypt(grid.SelectedRecordID)),
                    QueryString.New("TabId", EncryptUtils.Encrypt(consulta.TabPanel.ClientID)));

                ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID, null, "Supervisão Conferência Cega", "~/Operacoes/NotaFiscal/Fornecedor/FrmNotaFiscalFornecedorConferenciaCegaSupervisao.aspx", parametros);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Runs the base load first, then attaches the grid events; event subscriptions do not
        /// survive between requests, so this wiring happens on every load, and any failure is shown
        /// instead of thrown.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                consulta.Master = Master.Master;
                consulta.PrepareGrid += ConsultaFrmLoad;
                consulta.PrepareGridFilters += ConsultaFrmPrepareGridFilters;
                // HiddenPreFilters is the PHidden control declared for this page and is handed to
                // the grid panel.
                consulta.GridPanel.HiddenPreFilters = HiddenPreFilters;
                consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters are initialised against a fresh VO instance; the Empresa filter takes extra
        /// configuration arguments, and EmpresaUtils.ControleGridUsuarioPorEmpresa then adjusts the
        /// grid for the user's company access.
        /// </summary>
        private void ConsultaFrmPrepareGridFilters()
        {
            var entityInstance = new Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorConferenciaCegaVO();

            consulta.GridPanel.InitFilters(entityInstance);
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Numero, "Número");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Serie, "Série");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Modelo, "Modelo");
            consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalFornecedor.Pessoa, "Emitente");
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Defines the grid title, paging, automatic store load and the column set; rows are
        /// ordered by DataConfirmacao.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            var entityInstance = new Domain.Entities.Operacao.NotaFiscal.Fornecedor.NotaFiscalFornecedorConferenciaCegaVO();

            args.GridPanel.SearchConfig.Title = "Conferência Cega";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => entityInstance.DataConfirmacao);

            // Shows a camera icon only when PrimeiroAnexo is not null; otherwise the cell renders
            // empty.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo,
                new ColumnMetaData { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });

            // The Confirmada, Supervisionada and Aceita columns all use ConferenciaCegaFlag, so
            // each boolean shows as a coloured circle instead of text.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsConfirmada,
                new ColumnMetaData { Header = "Confirmada", Fixed = true, Width = 120, Renderer = new DelegateRenderer<bool>(ConferenciaCegaFlag) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsSupervisionada,
                new ColumnMetaData { Header = "Supervisionada", Fixed = true, Width = 120, Renderer = new DelegateRenderer<bool>(ConferenciaCegaFlag) });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.IsAceita,
                new ColumnMetaData { Header = "Aceita", Fixed = true, Width = 120, Renderer = new DelegateRenderer<bool>(ConferenciaCegaFlag) });

            // The Empresa, Emitente and NotaFiscalFornecedor key fields are shown as integers.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Empresa.Id,
                new ColumnMetaData { Alignment = Ext.Net.Alignment.Left, Sortable = true, Header = "Empresa", Width = 10, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Modelo,
                new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 15, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Pessoa.Id,
                new ColumnMetaData { Sortable = true, Header = "Emitente", Width = 15, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Serie,
                new ColumnMetaData { Sortable = true, Header = "Série", Width = 15, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Numero,
                new ColumnMetaData { Header = "Número", Width = 20, Renderer = new IntegerRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.Pessoa.NomeRazao,
                new ColumnMetaData { Sortable = true, Header = "Emitente Desc.", Width = 30 });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalFornecedor.DataEmissao,
                new ColumnMetaData { Width = 20, Header = "Emissão", Renderer = new DateRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataConfirmacao,
                new ColumnMetaData { Width = 20, Header = "Dt. Confirmação", Renderer = new DateRenderer() });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataSupervisao,
                new ColumnMetaData { Width = 20, Header = "Dt. DataSupervisão", Renderer = new DateRenderer() });


            // Copies the grid title, "Conferência Cega", to the master page so both show the same
            // text.
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Maps true to a green circle image and false to a red circle image, with an EmptyRenderer
        /// inside so no value text is drawn; it is public static so it can be passed to
        /// DelegateRenderer&lt;bool&gt;.
        /// </summary>
        public static Renderer ConferenciaCegaFlag(bool concluido)
        {
            return new ImageRenderer
            {
                ImageClass = concluido ? "css-class-icon-GreenCircle" : "css-class-icon-RedCircle",
                Renderer = new EmptyRenderer()
            };
        }
    }
}

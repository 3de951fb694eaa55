/*
 * Code-behind for a page that lists own-issued return invoices in the shared query grid control
 * `consulta` and offers Edit, Detail and Cancel actions on the selected row. OnInit adds the three
 * action menu items. Page_Load hooks callbacks that the grid calls back into: ConsultaFrmLoad
 * builds the columns, consulta_PrepareGridFilters builds the filters, and GetOperacaoVO resolves
 * the selected row's operation. Edit and Detail each open a tab on the operation page, passing the
 * encrypted record key in the query string. Cancel first asks for confirmation, and then either
 * updates an open return in place or hands a confirmed one to VendaEstornoBusiness.
 */
using System;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.Util;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Generic;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Core;
using PelnoDex.Web.Gui.Enumeradores;
using Veltatec.Base.Utils;
using Ext.Net;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Propria
{
    public partial class FrmNotaFiscalPropriaDevolucao : PelnoDex.Web.Gui.Web.Pages.WPGenerica
    {
        /// <summary>
        /// Text of the yes/no dialog that OnInit attaches to the Cancel menu item; the user's
        /// answer reaches menuCancelar_DirectClick.
        /// </summary>
        private const string MENSAGEM_CANCELAR = "Deseja realmente cancelar a Devolução? Caso ela tenha uma nota de devolução gerada, esta nota será cancelada ou inutilizada.";
        /// <summary>
        /// Raises the <see cref="E:System.Web.UI.Page.Init"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Edit and Detail use server-side DirectEvents click handlers, while Cancel uses a
            // client-side listener, because it must ask for confirmation first.
            MenuItem menuEditar = new MenuItem();
            menuEditar.ID = "btnEditar";
            menuEditar.Text = "Editar";
            menuEditar.IconCls = "css-class-btnEditar";
            menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
            this.consulta.AddMenuItemAcoes(menuEditar);

            MenuItem menuDetalhar = new MenuItem();
            menuDetalhar.ID = "btnDetalhar";
            menuDetalhar.Text = "Detalhar";
            menuDetalhar.IconCls = "css-class-btnDetalhar";
            menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
            this.consulta.AddMenuItemAcoes(menuDetalhar);

            MenuItem menuConferencia = new MenuItem();
            menuConferencia.ID = "menuCancelar";
            menuConferencia.Text = "Cancelar";
            menuConferencia.IconCls = "css-class-icon-Camera";
            // ConfirmYesNoConfigure produces the client click handler for this item. It is given
            // menuCancelar_DirectClick, a DirectMethod that takes the dialog's answer as a bool,
            // so a "No" reaches the server as false and is ignored there.
            menuConferencia.Listeners.Click.Handler = PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção", MENSAGEM_CANCELAR, menuCancelar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuConferencia);

            this.consulta.SetMenuUpload();

        }

        /// <summary>
        /// Registered as consulta.GetOperacaoVO in Page_Load. It requires exactly one selected row:
        /// zero or several rows throw, the catch below shows the exception text, and null is
        /// returned. For a single row it loads the return keyed by SelectedRecordID, fetching only
        /// its Operacao expression, and returns that operation.
        /// </summary>
        private OperacaoVO GetOperacaoVO()
        {
            try
            {
                RowSelectionModel selModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selModel.SelectedRows.Count < 1)
                {
                    throw new System.Exception("É necessário selecionar uma linha do grid!");
                }
                else if (selModel.SelectedRows.Count > 1)
                {
                    throw new System.Exception("Selecione apenas uma linha do grid.");
                }

                NotaFiscalPropriaDevolucaoVO vo = new NotaFiscalPropriaDevolucaoVO();
                vo = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria<NotaFiscalPropriaDevolucaoVO>(vo, ExpressionList.New(() => vo.Operacao), DetachedCriteria.NewFromKeys<NotaFiscalPropriaDevolucaoVO>(vo, selModel.SelectedRecordID));

                OperacaoVO op = vo.Operacao;
                
                return op;
            }
            catch (System.Exception ex)
            {
                // The validation messages thrown above end up here as a message box. Callers must
                // therefore handle a null result.
                ControlUtils.ShowMessageBox(ex.Message,null);
            }

            return null;
        }

        /// <summary>
        /// Menus the editar_ direct click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Ext.Net.DirectEventArgs"/> instance containing the event data.</param>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel selModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                // A SelectedIndex below zero means no row is selected. Unlike GetOperacaoVO, this
                // check does not reject a selection of several rows.
                if (selModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!",null);
                    return;
                }

                // Estado is read from the grid's selected entity rather than reloaded, so the
                // check below uses the row as last loaded into the grid.
                NotaFiscalPropriaDevolucaoVO devolucao = this.consulta.GetSelectedEntity<NotaFiscalPropriaDevolucaoVO>();

                // Only returns still in the Aberto state can be edited. Concluded and cancelled
                // ones are rejected before the tab opens.
                if (devolucao.Estado != DevolucaoEstadoEnum.Aberto)
                {
                    ControlUtils.ShowMessageBox("Esta devolução já está concluida ou cancelada.",null);
                    return;
                }

                // The target page is looked up in the repository by virtual path only to get its
                // Url for the link below.
                var page = PelnoDex.Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDevolucaoOperacao.aspx"];

                // Builds the tab URL from page.Url. For example, with Url "X.aspx", an encrypted
                // key "k9" and a tab client ID "tp1", it yields "X.aspx?PrimaryKey=k9&TabId=tp1".
                // No OperacaoTipo is sent here, whereas Detalhar sends one.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Devolução de Nota Própria", Page, "{0}?PrimaryKey={1}&TabId={2}".FormatWith(page.Url, selModel.SelectedRecordID.Encrypt(), this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Menus the detalhar_ direct click.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Ext.Net.DirectEventArgs"/> instance containing the event data.</param>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                Ext.Net.RowSelectionModel selModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!",null);
                    return;
                }

                // The key and the operation type are encrypted, while TabId is passed as the plain
                // client ID of the grid's tab panel.
                QueryStringArray queryArray = QueryStringArray.New(
                QueryString.New("PrimaryKey", selModel.SelectedRecordID.Encrypt()),
                QueryString.New("OperacaoTipo", FormaterUtils.FormatString(OperacaoTipoEnum.Detalhar).Encrypt()),
                QueryString.New("TabId", this.consulta.TabPanel.ClientID)
                );

                // Opens the same operation page as Edit, this time with OperacaoTipo Detalhar.
                // There is no state check, so a return in any state can be viewed.
                ControlUtils.AddTab(this.Page, this.consulta.TabPanel.ClientID, null, "Detalhar Nota de Devolução Própria", "~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaDevolucaoOperacao.aspx", queryArray);
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Called from the confirmation dialog built in OnInit. ShowMask masks the page while the
        /// call runs.
        /// </summary>
        [Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.NotaFiscal.Propria", ShowMask = true)]
        public void menuCancelar_DirectClick(bool value)
        {
            // False means the user answered "No", so nothing happens and the grid is not reloaded.
            if (!value) { return; }

            try
            {
                Ext.Net.RowSelectionModel selModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!",null);
                    return;
                }

                NotaFiscalPropriaDevolucaoVO notaFiscalPropriaDevolucao = this.consulta.GetSelectedEntity<NotaFiscalPropriaDevolucaoVO>();

                // The current state picks the action: Cancelado is refused, Aberto is updated
                // locally, and Confirmado is delegated to the business layer.
                switch (notaFiscalPropriaDevolucao.Estado)
                {
                    case DevolucaoEstadoEnum.Cancelado:
                        ControlUtils.ShowMessageBox("Esta devolução já está cancelada.",null);
                        return;
                    case DevolucaoEstadoEnum.Aberto:
                        // An open return has no generated invoice yet, so cancelling it only
                        // updates the record. It is marked cancelled with the current time and the
                        // logged-in user.
                        notaFiscalPropriaDevolucao.MakeLoaded();
                        notaFiscalPropriaDevolucao.Estado = DevolucaoEstadoEnum.Cancelado;
                        notaFiscalPropriaDevolucao.DataCancelamento = DateTime.Now;
                        notaFiscalPropriaDevolucao.UsuarioCancelamento = PageUtils.GetUsuarioLogado(this.Page);

                        // SaveSingleOperation is given just the three properties changed above.
                        EntityUtils.SaveSingleOperation(notaFiscalPropriaDevolucao, () => notaFiscalPropriaDevolucao.Estado, () => notaFiscalPropriaDevolucao.DataCancelamento, () => notaFiscalPropriaDevolucao.UsuarioCancelamento);
                        ControlUtils.ShowMessageBox("Devolução cancelada com sucesso.", null);
                        break;
                    case DevolucaoEstadoEnum.Confirmado:
                        // A confirmed return is linked to an own invoice through
                        // NotaPropriaPrimaryKey. That invoice is loaded with the listed fields
                        // (number, series, model, company, protocol, key, state, operation and
                        // others) before being handed to the business layer.
                        NotaFiscalPropriaVO notaFiscalPropriaVO = new NotaFiscalPropriaVO();
                        notaFiscalPropriaVO = EntityUtils.GetEntityByCriteria<NotaFiscalPropriaVO>(notaFiscalPropriaVO, ExpressionList.New(() => notaFiscalPropriaVO.Numero, () => notaFiscalPropriaVO.Serie, () => notaFiscalPropriaVO.Modelo.Id, () => notaFiscalPropriaVO.Empresa.Id, () => notaFiscalPropriaVO.NumeroProtocolo, () => notaFiscalPropriaVO.Chave, () => notaFiscalPropriaVO.Motivo, () => notaFiscalPropriaVO.Estado, () => notaFiscalPropriaVO.NumeroProtocoloCancelamento, () => notaFiscalPropriaVO.Cfop.IsDevolucao, () => notaFiscalPropriaVO.ChaveReferenciada, () => notaFiscalPropriaVO.Operacao.Id, () => notaFiscalPropriaVO.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys<NotaFiscalPropriaVO>(notaFiscalPropriaVO, notaFiscalPropriaDevolucao.NotaPropriaPrimaryKey));
                        // CancelarDevolucao receives the invoice, the logged-in user and the
                        // application's physical root path. It returns the text shown to the user,
                        // so the outcome message comes from the business layer.
                        String resposta = VendaEstornoBusiness.CancelarDevolucao(notaFiscalPropriaVO, PageUtils.GetUsuarioLogado(this.Page), this.Server.MapPath("~"));
                        ControlUtils.ShowMessageBox(resposta, null);
                        break;
                    // Any other state falls through to the grid reload without a message.
                    default:
                        break;
                }

                // Reached after the Aberto, Confirmado and default branches. The Cancelado branch
                // and the no-selection check return before this line, so they leave the grid as it
                // is.
                this.consulta.ReloadGrid();
            }
            catch (Exception ex)
            {
                // Errors here are shown as a notification, unlike the application-error dialog
                // used by Edit and Detail.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex);
            }

        }

        #region Events

        /// <summary>
        /// Handles the <see cref="E:System.Web.UI.Control.Load"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                // The grid control gets the master of this page's master, one level above the
                // Master property below.
                this.consulta.Master = (System.Web.UI.MasterPage)this.Master.Master;
                // The callbacks are attached on every load. The grid invokes them to build its
                // columns (ConsultaFrmLoad), its filters and the selected row's operation.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // The grid shares this page's hidden pre-filter field, declared in the designer
                // part.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                this.consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Filters are declared on properties of the linked NotaFiscalPropria. The Empresa filter
        /// takes extra arguments that the other three leave at their defaults.
        /// EmpresaUtils.ControleGridUsuarioPorEmpresa is applied only after all four filters have
        /// been added.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            NotaFiscalPropriaDevolucaoVO entityInstance = new NotaFiscalPropriaDevolucaoVO();
            this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);

            this.consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            this.consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Numero, "Número");
            this.consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Serie, "Série");
            this.consulta.GridPanel.AddFilter(() => entityInstance.NotaFiscalPropria.Modelo, "Modelo");

            EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Sets up the grid: it loads automatically, has no pagination and is sorted by
        /// DataUltimaAlteracao descending, so the most recently changed returns come first.
        /// </summary>
        private void ConsultaFrmLoad(ConsultaEventArgs args)
        {
            NotaFiscalPropriaDevolucaoVO entityInstance = new NotaFiscalPropriaDevolucaoVO();
            args.GridPanel.SearchConfig.Title = "Nota Fiscal de Devolução Própria";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = false;
            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.DataUltimaAlteracao);

            // A narrow, unsortable column that shows a camera icon when PrimeiroAnexo is non-null
            // and stays empty otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(new ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => (x != null))
            });

            // Estado is bound twice: this column shows an icon chosen per value by
            // NotaPropriaEstoqueConfirmado, and the next shows the enum as text.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData { Header = "", Fixed = true, Width = 25, Renderer = new DelegateRenderer<DevolucaoEstadoEnum>(NotaPropriaEstoqueConfirmado), Alignment = Alignment.Center });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData { Header = "Estado", Width = 30, Renderer = new EnumRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropria.Empresa.Id, new ColumnMetaData { Alignment = Alignment.Center, Sortable = true, Header = "Empresa", Width = 10, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropria.Modelo, new ColumnMetaData { Sortable = true, Header = "Modelo", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropria.Serie, new ColumnMetaData { Sortable = true, Header = "Série", Width = 15, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropria.Numero, new ColumnMetaData { Header = "Número", Width = 20, Renderer = new IntegerRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.NotaFiscalPropria.DataEmissao, new ColumnMetaData { Width = 20, Header = "Emissão", Renderer = new DateRenderer() });
            // The "Dt. Devolução" column displays DataUltimaAlteracao, the same field the grid is
            // sorted by.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataUltimaAlteracao, new ColumnMetaData { Width = 20, Header = "Dt. Devolução", Renderer = new DateRenderer() });
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeTotalDevolvida, new ColumnMetaData { Width = 20, Header = "Quantidade Devolvida", Renderer = new DecimalFlexRenderer(), Alignment = Alignment.Center});
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalDevolvido, new ColumnMetaData { Width = 20, Header = "Valor Total Devolvido", Renderer = new DoubleRenderer(), Alignment = Alignment.Center });
           
            // The page title reuses the grid title, so both read "Nota Fiscal de Devolução
            // Própria".
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }

        #endregion

        /// <summary>
        /// Maps a state to its icon: green for Confirmado, red for Cancelado, and an empty cell for
        /// Aberto or any other value.
        /// </summary>
        public static Renderer NotaPropriaEstoqueConfirmado(DevolucaoEstadoEnum estado)
        {
            // Wrapped in a DelegateRenderer by the icon column in ConsultaFrmLoad and called for
            // each row's Estado.
            if (estado == DevolucaoEstadoEnum.Confirmado)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            }
            else if (estado == DevolucaoEstadoEnum.Cancelado)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }

            return new EmptyRenderer();
        }

        #region Propriedades

        /// <summary>
        /// Gets the master.
        /// </summary>
        /// <value>The master.</value>
        public new PelnoDex.Web.Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                // Hides the base Master with a typed one. The cast throws InvalidCastException if
                // the page's master is not a WMGenericDefault. ConsultaFrmLoad uses it to set
                // Title, and Page_Load uses it to reach the outer master.
                return (PelnoDex.Web.Gui.Master.Pages.WMGenericDefault)this.Page.Master;
            }
        }

        #endregion
    }
}

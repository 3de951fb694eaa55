/*
 * Lists sale reversals in a paged, filterable grid and runs actions on the selected row: edit,
 * cancel, detail, dependency detail, print and file upload. OnInit adds the action menu items to
 * the shared query control. Page_Load hooks that control's grid setup, filter setup and operation
 * lookup callbacks, so columns and filters are built only when the control raises those events.
 * Each action reads the selected row's record ID from the grid's row selection model and loads the
 * reversal by key with only the fields it needs. It then checks the reversal's state before
 * opening another page in a tab, calling business code or showing a message. Cancelling also
 * recalculates stock for the affected products after the business call returns.
 */
using Ext.Net;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Enums;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Rendering;
using System;
using System.Linq;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Core;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Web.UI.Utils;
using System.Collections.Generic;

namespace PelnoDex.Web.Operacoes.Estorno
{
    public partial class FrmVendaEstorno : WPGenerica
    {
        /// <summary>
        /// Controls declared in the page markup; the code only reads them once the page has created
        /// them.
        /// </summary>
        protected BorderLayout layoutPrincipal1;
        protected UI.Entity.Controls.PPanel PPanel1;
        /// <summary>
        /// Hidden field handed to the grid panel in Page_Load as its pre-filter holder.
        /// </summary>
        protected UI.Entity.Controls.PHidden HiddenPreFilters;
        /// <summary>
        /// Query control that owns the grid, its tab panel and its action menu; every handler below
        /// reads the selected row from it.
        /// </summary>
        protected UI.Entity.Controls.Grids.UcConsulta consulta;

        /// <summary>
        /// Shadows Page.Master with the concrete master type so Page_Load can reach its own Master;
        /// the explicit cast throws InvalidCastException if the page runs under a master of another
        /// type.
        /// </summary>
        public new Gui.Master.Pages.WMGenericDefault Master
        {
            get
            {
                return (Gui.Master.Pages.WMGenericDefault)base.Master;
            }
        }

        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            // Called in PreInit, before OnInit builds the menu and before the controls initialize,
            // so the grid setting is in place for the whole request.
            PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel.SetLockingGridView(Context);
        }

        protected override void OnInit(EventArgs e)
        {
            // The menu items are created in code on every request, postbacks included, because
            // their server handlers are attached here and not in markup.
            base.OnInit(e);
            // Botao Editar Estorno 
            MenuItem mi1 = new MenuItem();
            mi1.ID = "btnEditar";
            mi1.Text = "Editar";
            mi1.IconCls = "css-class-btnEditar";
            // Edit uses a direct event, so clicking the item posts straight to
            // menuEditar_DirectClick on the server.
            mi1.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            consulta.AddMenuItemAcoes(mi1);

            // Botao Cancelar estorno
            MenuItem mi2 = new MenuItem();
            mi2.ID = "btnCancelar";
            mi2.Text = "Cancelar";
            mi2.IconCls = "css-class-btnCancelar";
            // Cancel first shows a Yes/No box on the client; the answer is sent to
            // menuCancelar_Click, which is public and marked as a DirectMethod so the client
            // script can call it with a bool.
            mi2.Listeners.Click.Handler = UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção!", "Deseja realmente cancelar o estorno?", menuCancelar_Click, icon: MessageBox.Icon.QUESTION);
            consulta.AddMenuItemAcoes(mi2);

            // Botao Detalhar Estorno
            MenuItem mi3 = new MenuItem();
            mi3.ID = "btnDetalhar";
            mi3.Text = "Detalhar";
            mi3.IconCls = "css-class-btnDetalhar";
            // Detail opens the operation page read-only; see menuDetalhar_DirectClick.
            mi3.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
            consulta.AddMenuItemAcoes(mi3);

            // Botao para detalhar a dependência do estorno.
            MenuItem menuDependencia = new MenuItem();
            menuDependencia.ID = "menuDetalharDependencia";
            menuDependencia.Text = "Detalhar Dependência";
            menuDependencia.IconCls = "css-class-btnDetalhar";
            // The dependency handler is private but still bound here through the delegate, so
            // access level does not matter for direct events.
            menuDependencia.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDetalharDependencia_Click);
            consulta.AddMenuItemAcoes(menuDependencia);

            // Impressão do estorno.
            MenuItem menuImprimir = new MenuItem();
            menuImprimir.ID = "menuImprimir";
            menuImprimir.Text = "Imprimir";
            menuImprimir.IconCls = "css-class-icon-print";
            // Printing is bound like Edit, but it is refused in menuImprimir_DirectClick unless
            // the reversal is invoiced.
            menuImprimir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuImprimir_DirectClick);
            consulta.AddMenuItemAcoes(menuImprimir);

            // Criando menu de upload de arquivos.
            consulta.SetMenuUpload();
        }

        /// <summary>
        /// Pega os dados do item selecionado no grid.
        /// </summary>
        /// <returns></returns>
        private OperacaoVO GetOperacaoVO()
        {
            RowSelectionModel selectionModel;
            VendaEstornoVO vendaEstornoConsulta;
            OperacaoVO localizarOperacao;
            try
            {
                // Obtém os dados do item selecionado no grid.
                selectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // Exactly one row must be selected; both zero and several rows throw and fall into
                // the catch below, which shows the text and returns null.
                if (selectionModel.SelectedRows.Count < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }
                else if (selectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Loads only the Operacao reference of the reversal whose keys come from the
                // selected record ID.
                vendaEstornoConsulta = vendaEstorno.GetEntityByCriteria<VendaEstornoVO>(ExpressionList.New(() => vendaEstorno.Operacao), DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, selectionModel.SelectedRecordID));
                localizarOperacao = vendaEstornoConsulta.Operacao;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowMessageBox(ex.Message);
                // On any failure the caller gets null instead of an exception, so the query
                // control must handle a null operation.
                localizarOperacao = null;
            }

            return localizarOperacao;
        }

        /// <summary>
        /// Cancela o estorno selecionado (answer of the confirmation): the reversal, its
        /// financial entries and its return invoice, if any, are cancelled by the business in one
        /// transaction; then the stock of its products is recalculated. An already cancelled
        /// reversal is refused.
        /// </summary>
        [DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Estorno")]
        public void menuCancelar_Click(bool resposta)
        {
            try
            {
                // false means the user answered No in the confirmation box; nothing is loaded or
                // changed.
                if (!resposta)
                {
                    return;
                }

                RowSelectionModel selectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                // A negative SelectedIndex means no row is selected.
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                VendaEstornoVO vendaEstornoVO = new VendaEstornoVO();
                // The loaded fields cover every later use: Estado for the cancelled check, the
                // generated invoice's company, model, series and number to find its items,
                // Operacao keys to find reversal items, and DataFaturamento for the stock
                // recalculation.
                VendaEstornoVO vendaEstorno = EntityUtils.GetEntityByCriteria(vendaEstornoVO, ExpressionList.New(
                                                                        () => vendaEstornoVO.Operacao.Id,
                                                                        () => vendaEstornoVO.Operacao.Empresa.Id,
                                                                        () => vendaEstornoVO.Estado,
                                                                        () => vendaEstornoVO.Venda.Id,
                                                                        () => vendaEstornoVO.Venda.Empresa.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Numero,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Empresa.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Modelo.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Serie,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Chave,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Id,
                                                                        () => vendaEstornoVO.NotaFiscalPropriaGerada.Operacao.Empresa.Id,
                                                                        () => vendaEstornoVO.DataFaturamento
                                                                    ),
                                                                    DetachedCriteria.NewFromKeys(vendaEstornoVO, selectionModel.SelectedRecordID));

                // A reversal that is already cancelled stops here, so the business cancellation
                // never runs twice for it.
                if (vendaEstorno.Estado == EstornoEstadoEnum.Cancelado)
                {
                    ControlUtils.ShowMessageBox("Este estorno já está cancelado.");
                    return;
                }

                UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
                // Server.MapPath("~") passes the physical root folder of the web application; the
                // returned text, if any, is an extra notice for the user.
                string mensagem = VendaEstornoBusiness.CancelarVendaEstorno(usuario, vendaEstorno, this.Server.MapPath("~"));

                // The grid is reloaded before the stock step, so the new state shows even if the
                // recalculation below throws; such a failure then appears as an application error
                // after the success message.
                this.consulta.ReloadGrid();

                // A non-empty business notice is shown first, then the success message, so the
                // user can get two boxes.
                if (!string.IsNullOrEmpty(mensagem)) ControlUtils.ShowMessageBox(mensagem);
                ControlUtils.ShowMessageBox("Estorno cancelado com sucesso.");

                // As the pre-sale page does: with a return invoice the stock comes back from its
                // items (own entry and reversal), otherwise from the reversed sale items.
                IEnumerable<double?> produtos;
                PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum[] tipo;
                // The generated invoice decides where product IDs come from and which stock
                // operation types are recalculated. With an invoice, the IDs come from its items
                // and both EntradaPropriaNFe and VendaEstorno are recalculated. Without one, the
                // IDs come from the reversal's own items and only VendaEstorno is recalculated.
                if (vendaEstorno.NotaFiscalPropriaGerada != null)
                {
                    NotaFiscalPropriaItemVO notaFiscalPropriaItemVO = new NotaFiscalPropriaItemVO();
                    // Invoice items are matched on the invoice's composite key (company, model,
                    // series and number), and only the packaging ID of each item is loaded.
                    var itens = EntityUtils.GetAll(notaFiscalPropriaItemVO, ExpressionList.New(() => notaFiscalPropriaItemVO.ProdutoEmbalagem.Id),
                        DetachedCriteria.New(() => notaFiscalPropriaItemVO.NotaFiscalPropria.Empresa.Id == vendaEstorno.NotaFiscalPropriaGerada.Empresa.Id,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Modelo.Id == vendaEstorno.NotaFiscalPropriaGerada.Modelo.Id,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Serie == vendaEstorno.NotaFiscalPropriaGerada.Serie,
                            () => notaFiscalPropriaItemVO.NotaFiscalPropria.Numero == vendaEstorno.NotaFiscalPropriaGerada.Numero));
                    // Packaging IDs are nullable doubles; ToList runs the query once here, not
                    // again when Distinct is applied below.
                    produtos = itens.Select(x => x.ProdutoEmbalagem.Id).ToList();
                    tipo = new[] { PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum.EntradaPropriaNFe, PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum.VendaEstorno };
                }
                else
                {
                    VendaEstornoItemVO vendaEstornoItem = new VendaEstornoItemVO();
                    // Reversal items are matched on the reversal operation's ID and company, the
                    // two key fields loaded above.
                    var itens = EntityUtils.GetAll(vendaEstornoItem, ExpressionList.New(() => vendaEstornoItem.AtendimentoItem.ProdutoEmbalagem.Id),
                        DetachedCriteria.New(
                            () => vendaEstornoItem.VendaEstorno.Operacao.Id == vendaEstorno.Operacao.Id,
                            () => vendaEstornoItem.VendaEstorno.Operacao.Empresa.Id == vendaEstorno.Operacao.Empresa.Id));
                    // The packaging ID is reached through each item's sale item (AtendimentoItem).
                    produtos = itens.Select(x => x.AtendimentoItem.ProdutoEmbalagem.Id).ToList();
                    tipo = new[] { PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum.VendaEstorno };
                }

                // Distinct drops repeated packaging IDs, so items with IDs 5, 5 and 8 send only 5
                // and 8. The recalculation uses the reversal operation's company and ID and the
                // billing date loaded earlier.
                EstoqueBusiness.ExecuteProcedureCalcularEstoque(vendaEstorno.Operacao.Empresa, vendaEstorno.Operacao.Id,
                    produtos.Distinct(), tipo, null, vendaEstorno.DataFaturamento);
            }
            catch (Exception ex)
            {
                // Any exception, from loading, cancelling or recalculating stock, ends here and is
                // shown as an application error.
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Edita a operação do estorno.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Same no-selection check as the other handlers; the selected record ID is used
                // below as the key.
                RowSelectionModel selectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Only the operation ID and the state are loaded, which is enough for the checks
                // below.
                VendaEstornoVO vendaEstornoConsulta = vendaEstorno.GetEntityByCriteria<VendaEstornoVO>(ExpressionList.New(() => vendaEstorno.Operacao.Id, () => vendaEstorno.Estado), DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, selectionModel.SelectedRecordID));
                // Invoiced reversals (Faturado or FaturadoNfe) and cancelled ones cannot be
                // edited; every other state, such as Aberto or EmFaturamento, reaches the editor.
                if (vendaEstornoConsulta.Estado == EstornoEstadoEnum.Faturado || vendaEstornoConsulta.Estado == EstornoEstadoEnum.FaturadoNfe)
                {
                    ControlUtils.ShowMessageBox("Não é possível editar devoluções faturada.");
                    return;
                }
                else if (vendaEstornoConsulta.Estado == EstornoEstadoEnum.Cancelado)
                {
                    ControlUtils.ShowMessageBox("Não é possível editar devoluções canceladas.");
                    return;
                }

                // The operation page is looked up by its application-relative path in the page
                // repository to get its URL.
                PageVO page = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx"];
                // The selected record ID is passed encrypted as PrimaryKey, and the tab panel's
                // client ID as TabId, in the URL of the new tab.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Estorno Venda", Page, String.Format("{0}?PrimaryKey={1}&TabId={2}", page.Url, Veltatec.Base.Utils.EncryptUtils.Encrypt(selectionModel.SelectedRecordID), this.consulta.TabPanel.ClientID));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Detalha a operação do estorno.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                // Detail does not check the state, so reversals in any state, cancelled ones
                // included, can be viewed.
                RowSelectionModel selectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                // Opens the same operation page as Edit, but adds OperacaoTipo set to the
                // encrypted, formatted Detalhar value next to the encrypted PrimaryKey.
                UI.Entity.Controls.Utils.QueryStringArray args = UI.Entity.Controls.Utils.QueryStringArray.New(
                                                                UI.Entity.Controls.Utils.QueryString.New("PrimaryKey", Veltatec.Base.Utils.EncryptUtils.Encrypt(selectionModel.SelectedRecordID)),
                                                                UI.Entity.Controls.Utils.QueryString.New("OperacaoTipo", Veltatec.Base.Utils.EncryptUtils.Encrypt(Veltatec.Base.Utils.FormaterUtils.FormatString(Gui.Enumeradores.OperacaoTipoEnum.Detalhar))),
                                                                UI.Entity.Controls.Utils.QueryString.New("TabId", this.consulta.TabPanel.ClientID));
                // Uses AddTab with query-string arguments, whereas Edit builds the URL itself and
                // uses ShowTabCadOperacao.
                UI.Entity.Controls.Utils.ControlUtils.AddTab(Page, this.consulta.TabPanel.ClientID, null, "Estorno Venda", "~/Operacoes/Estorno/FrmVendaEstornoOperacao.aspx", args);
            }
            catch(Exception ex)
            {
                UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Abre a janela para detalhar a dependência do estorno de venda.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuDetalharDependencia_Click(object sender, DirectEventArgs e)
        {
            try
            {
                // Counts selected rows through the query control, so zero rows and several rows
                // are both refused with one message.
                if (this.consulta.GetSelectedCount != 1)
                {
                    throw new Exception("É necessário selecionar apenas uma linha do grid!");
                }

                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Loads the selected reversal with its operation keys and the keys of the sale's
                // attendance and seller.
                vendaEstorno = this.consulta.GetSelectedEntity<VendaEstornoVO>(ExpressionList.New(
                    () => vendaEstorno.Operacao.Id,
                    () => vendaEstorno.Operacao.Empresa.Id,
                    () => vendaEstorno.Venda.Atendimento.Id,
                    () => vendaEstorno.Venda.Atendimento.Empresa.Id,
                    () => vendaEstorno.Venda.Atendimento.Vendedor.Id));

                // A null result means no entity came back for the selection.
                if (vendaEstorno == null)
                {
                    throw new Exception("É necessário selecionar uma venda.");
                }

                // The dependency page URL is looked up in the page repository like the operation
                // page in Edit.
                PageVO page = Repository.Paginas["~/Operacoes/Estorno/FrmVendaEstornoDetalharDependecia.aspx"];
                // TabId is sent with a "parent." prefix before the tab panel's client ID, and the
                // reversal's PrimaryKey is sent encrypted as VendaEstorno.
                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Detalhar Estorno Dependências", Page, String.Format("{0}?TabId={1}&VendaEstorno={2}",
                            page.Url, "parent." + this.consulta.TabPanel.ClientID, Veltatec.Base.Utils.EncryptUtils.Encrypt(vendaEstorno.PrimaryKey)));
            }
            catch (System.Exception ex)
            {
                // Unlike the other handlers, failures here appear as a plain message box and not
                // as an application error.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Imprimi o estorno com Nota Fiscal de Saída e Ticket.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuImprimir_DirectClick(object sender, DirectEventArgs e)
        {
            try
            {
                RowSelectionModel selectionModel;
                selectionModel = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;
                if (selectionModel.SelectedIndex < 0)
                {
                    ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                VendaEstornoVO vendaEstorno = new VendaEstornoVO();
                // Only the operation ID and the state are loaded; the state alone decides whether
                // printing goes ahead.
                VendaEstornoVO vendaEstornoConsulta = vendaEstorno.GetEntityByCriteria<VendaEstornoVO>(ExpressionList.New(() => vendaEstorno.Operacao.Id, () => vendaEstorno.Estado), DetachedCriteria.NewFromKeys<VendaEstornoVO>(vendaEstorno, selectionModel.SelectedRecordID));
                // Printing is the mirror of editing: it is allowed only for reversals in the
                // Faturado or FaturadoNfe state.
                if (vendaEstornoConsulta.Estado != EstornoEstadoEnum.Faturado && vendaEstornoConsulta.Estado != EstornoEstadoEnum.FaturadoNfe)
                {
                    ControlUtils.ShowMessageBox("Não é possível imprimnir estornos não faturado.");
                    return;
                }

                // The encrypted primary key of the loaded reversal is what the print page
                // receives.
                Imprimir(Veltatec.Base.Utils.EncryptUtils.Encrypt(vendaEstornoConsulta.PrimaryKey));
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Método que renderiza o ícone para o estado do estorno.
        /// </summary>
        /// <param name="estado"></param>
        /// <returns></returns>
        public static UI.Rendering.Renderer VendaEstornoEstado(EstornoEstadoEnum estado)
        {
            // Maps each state to a status icon: red circle for Aberto and EmFaturamento, green circle for
            // either invoiced state, red cross for Cancelado. Any other value renders nothing.
            if (estado == EstornoEstadoEnum.Aberto || estado == EstornoEstadoEnum.EmFaturamento)
            {
                // Static so it can be passed as a delegate to DelegateRenderer for the icon column
                // in ConsultaFrmLoad; each image renderer wraps an EmptyRenderer, so only the icon
                // appears.
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCircle", Renderer = new EmptyRenderer() };
            }
            else if (estado == EstornoEstadoEnum.Faturado || estado == EstornoEstadoEnum.FaturadoNfe)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-GreenCircle", Renderer = new EmptyRenderer() };
            }
            else if (estado == EstornoEstadoEnum.Cancelado)
            {
                return new ImageRenderer() { ImageClass = "css-class-icon-RedCross", Renderer = new EmptyRenderer() };
            }
            return new EmptyRenderer();
        }

        /// <summary>
        /// Método de impressão usando a janela flutuante de Impressões.
        /// </summary>
        /// <param name="vendaOperacaoPrimaryKeyEncrypt"></param>
        private void Imprimir(string vendaOperacaoPrimaryKeyEncrypt)
        {
            try
            {
                // Print page for reversals; it receives the key through the VendaEstornoPrimaryKey
                // argument built below.
                string url = "~/Operacoes/Impressoes/Atendimento/FrmVendaEstornoImpressoes.aspx";
                var args = UI.Entity.Controls.Utils.QueryStringArray.New(UI.Entity.Controls.Utils.QueryString.New("VendaEstornoPrimaryKey", vendaOperacaoPrimaryKeyEncrypt));
                var tabPanelClienteId = this.consulta.TabPanel.ClientID;
                // Opens the print page in the floating print window, titled for reversals and tied
                // to the query's tab panel.
                Gui.Master.Pages.Sistema.WMImpressoes.AbrirPaginaImpressoes(this.Page, "Impressões de Estorno", tabPanelClienteId, url, args);
            }
            catch (Exception ex)
            {
                // Errors while opening the print window are shown as a message box, so the
                // caller's catch never sees them.
                ControlUtils.ShowMessageBox(ex.Message);
            }
        }

        /// <summary>
        /// Liga os eventos da consulta.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void Page_Load(object sender, EventArgs e)
        {
            // Base loading runs first; the hooks below are then added on every request, which the
            // query control needs in order to raise its events.
            base.Page_Load(sender, e);
            try
            {
                // The query control gets the outer master page, the master of this page's own
                // master.
                this.consulta.Master = this.Master.Master;
                // PrepareGrid builds the columns and search settings in ConsultaFrmLoad, and
                // PrepareGridFilters builds the search filters in consulta_PrepareGridFilters.
                this.consulta.PrepareGrid += ConsultaFrmLoad;
                this.consulta.PrepareGridFilters += consulta_PrepareGridFilters;
                // The grid panel keeps its pre-filters in this page's hidden field.
                this.consulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;
                // Lets the query control ask this page for the selected reversal's operation;
                // GetOperacaoVO returns null after showing a message when the selection is
                // invalid.
                this.consulta.GetOperacaoVO += GetOperacaoVO;
            }
            catch (Exception ex)
            {
                ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Configura os filtros da caixa de pesquisa.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            // The instance only gives the filter expressions their property paths; its values are
            // never read.
            VendaEstornoVO entityInstance = new VendaEstornoVO();
            // InitFilters must run before the AddFilter calls that follow.
            this.consulta.GridPanel.InitFilters(entityInstance);
            // Only the company filter gets an explicit filter name, "Empresa".
            this.consulta.GridPanel.AddFilter(() => entityInstance.Venda.Empresa, header: "Empresa", filterName: "Empresa");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Pessoa, header: "Pessoa");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Venda.Id, header: "Código Venda");
            // The three date filters use Equal, so they match one exact date and not a range.
            this.consulta.GridPanel.AddFilter(() => entityInstance.Venda.Data, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Dt. Venda");
            this.consulta.GridPanel.AddFilter(() => entityInstance.Operacao.Data, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Dt. Estorno");
            this.consulta.GridPanel.AddFilter(() => entityInstance.DataFaturamento, Veltatec.Data.Framework.Enum.OperatorEnum.Equal, "Dt. Faturamento");

            //caso o usuario possua empresa dependencia ativa, aplica filtro para exibir apenas registros referente as regras de acesso por empresa dependencia
            Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
        }

        /// <summary>
        /// Configura o grid para chamar a entidade do estorno.
        /// </summary>
        /// <param name="args"></param>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            // As in the filter setup, the instance only supplies property paths for columns and
            // ordering.
            VendaEstornoVO entityInstance = new VendaEstornoVO();
            args.GridPanel.SearchConfig.Title = "Vendas Estornadas";
            args.GridPanel.SearchConfig.EntityInstance = entityInstance;
            // Pages of up to 100 rows, with paging turned on and the store loading as soon as the
            // grid is shown.
            args.GridPanel.SetPageLimit(100);
            args.GridPanel.StorePrimary.AutoLoad = true;
            args.GridPanel.HasPagination = true;
            // Rows are ordered by last change date, descending, so the most recently changed
            // reversals come first.
            args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderByDesc.NewList(() => entityInstance.DataUltimaAlteracao);

            // The attachment column shows a camera icon when PrimeiroAnexo is non-null and nothing
            // otherwise.
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new UI.Rendering.ConditionalRenderer(new UI.Rendering.ImageRenderer() { ImageClass = "css-class-icon-Camera", Renderer = new UI.Rendering.EmptyRenderer() }, new UI.Rendering.EmptyRenderer(), (x) => x != null) });
            // Estado appears twice: this narrow column shows the icon from VendaEstornoEstado, and
            // the next one shows the enum as text.
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new UI.Rendering.DelegateRenderer<EstornoEstadoEnum>(VendaEstornoEstado) });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Estado, new ColumnMetaData() { Header = "Estado", Width = 100, Alignment = Alignment.Center, Renderer = new UI.Rendering.EnumRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Empresa.Id, new ColumnMetaData() { Header = "Empresa", Width = 100, Alignment = Alignment.Left, Renderer = new UI.Rendering.IntegerRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Id, new ColumnMetaData() { Header = "Código", Width = 100, Alignment = Alignment.Left, Renderer = new UI.Rendering.IntegerRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Id, new ColumnMetaData() { Header = "Venda", Width = 100, Alignment = Alignment.Left, Renderer = new UI.Rendering.IntegerRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Pessoa.NomeRazao, new ColumnMetaData() { Header = "Pessoa", Width = 300, Alignment = Alignment.Center, Renderer = new UI.Rendering.TextRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Venda.Data, new ColumnMetaData() { Width = 100, Header = "Dt. Venda", Alignment = Alignment.Center, Renderer = new UI.Rendering.DateRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Operacao.Data, new ColumnMetaData() { Width = 100, Header = "Dt. Estorno", Alignment = Alignment.Center, Renderer = new UI.Rendering.DateRenderer() });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.DataFaturamento, new ColumnMetaData() { Width = 110, Header = "Dt. Faturamento", Alignment = Alignment.Center, Renderer = new UI.Rendering.DateRenderer() });
            // Quantities use a flexible decimal renderer, while the returned value in the next
            // column uses a double renderer.
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.QuantidadeTotalDevolvida, new ColumnMetaData() { Width = 110, Header = "Qtd. Devolvida", Renderer = new UI.Rendering.DecimalFlexRenderer(), Alignment = Alignment.Left });
            UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ValorTotalDevolvido, new ColumnMetaData() { Width = 110, Header = "Valor Devolvido", Renderer = new UI.Rendering.DoubleRenderer(), Alignment = Alignment.Left });
            // The page title is copied from the search title, so both read "Vendas Estornadas".
            this.Master.Title = args.GridPanel.SearchConfig.Title;
        }
    }
}

/*
 * Drives the list screen for non-fiscal stock entries (CompraNaoFiscal): a search grid of entries,
 * a south grid with the items of the one selected entry, and a strip of payment totals for that
 * entry. OnInit builds the action menu and the extra panels, and Page_Load wires the grid, filter
 * and CFOP-lookup events on every request. The row-selection handler fills the totals and stores
 * the selected key in a hidden field, which the items grid reads when it builds its filters.
 * Actions either open another page in a new tab with encrypted query values, or change records
 * inside an entity-manager transaction: confirming stock, cancelling an entry (with or without its
 * invoice) and generating one NFe from one or more confirmed entries. Three actions go through a
 * yes/no dialog that calls a DirectMethod with the answer.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.FaturamentoPagar;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Compra;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using ControlUtils = PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils;

namespace PelnoDex.Web.Operacoes.Compra
{
    public partial class FrmCompraNaoFiscal : WPGenerica
    {
        /// <summary>
        /// Hides the inherited Master with a typed view of it, so Page_Load can reach its own
        /// Master and ConsultaFrmLoad can set its Title. The explicit cast throws
        /// InvalidCastException if the page runs under a master page of another type.
        /// </summary>
        public Gui.Master.Pages.WMGenericDefault Master
        {
            get { return (Gui.Master.Pages.WMGenericDefault)base.Master; }
        }
        /// <summary>
        /// Items grid shown in the south panel. It is created in SouthLayout and filled only after
        /// exactly one entry is selected in the main grid.
        /// </summary>
        public UcGridPanel UcGridCompraNaoFiscalItens { get; set; }
        /// <summary>
        /// Carries the primary key of the single selected entry from GridConsulta_RowSelect to
        /// gridCompraNaoFiscalItens_PrepareGridFilters. It is set to an empty string whenever the
        /// selection is not exactly one row.
        /// </summary>
        public PHidden CompraNaoFiscalSelecionadoHiddenField { get; set; }
        /// <summary>
        /// Assigned as HiddenPreFilters of the items grid in Page_Load, so the items grid can keep
        /// its pre-filters.
        /// </summary>
        public PHidden GridCompraNaoFiscalItensHiddenPreFilters { get; set; }
        public PPanel PnlCompraNaoFiscalItem { get; set; }
        /// <summary>
        /// The five payment-total labels are built in ConfigureFaturamentoInfo and refreshed by
        /// CalculaFaturamento on each single-row selection.
        /// </summary>
        public PDynamicLabel LblDinheiro { get; set; }
        public PDynamicLabel LblCartao { get; set; }
        public PDynamicLabel LblPrazo { get; set; }
        public PDynamicLabel LblCheque { get; set; }
        public PDynamicLabel LblCredito { get; set; }

        /// <summary>
        /// Runs SetLockingGridView with the current HTTP context after the base PreInit, which is
        /// earlier in the page lifecycle than the point where OnInit creates the grids.
        /// </summary>
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            UcGridPanel.SetLockingGridView(this.Context); ;
        }

        /// <summary>
        /// Menu items, panels and labels are created here on every request, not only on the first
        /// one. ASP.NET needs dynamic controls to exist again before their postback events can be
        /// routed to the handlers attached below.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // DirectEvents items post straight to a private server handler. The items that use
            // Listeners with ConfirmYesNoConfigure show a dialog first and then call the matching
            // public DirectMethod with the user's answer.
            PMenuItem linkConferenciaEntrada = new PMenuItem
            {
                ID = "menuLancarCompra",
                Text = "Lançar Entrada de Estoque",
                IconCls = "css-class-btnIncluir"
            };
            linkConferenciaEntrada.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuLancarCompraNaoFiscal_DirectClick);
            this.consulta.AddMenuItemAcoes(linkConferenciaEntrada);

            PMenuItem menuEditar = new PMenuItem
            {
                ID = "btnEditar",
                Text = "Editar",
                IconCls = "css-class-btnEditar"
            };
            menuEditar.DirectEvents.Click.Event += new Ext.Net.ComponentDirectEvent.DirectEventHandler(this.menuEditar_DirectClick);
            this.consulta.AddMenuItemAcoes(menuEditar);

            PMenuItem menuFormacaoPreco = new PMenuItem
            {
                ID = "menuFormacaoPreco",
                Text = "Formação de Preço",
                IconCls = "css-class-icon-formacao-preco"
            };
            menuFormacaoPreco.DirectEvents.Click.Event += this.menuFormacaoPreco_Click;
            this.consulta.AddMenuItemAcoes(menuFormacaoPreco);

            PMenuItem menuFaturar = new PMenuItem
            {
                ID = "menuFaturar",
                Text = "Faturamento",
                IconCls = "css-class-icon-confirmar-faturamento"
            };
            menuFaturar.DirectEvents.Click.Event += this.menuFaturar_Click;
            this.consulta.AddMenuItemAcoes(menuFaturar);

            PMenuItem menuConfirmarEstoque = new PMenuItem
            {
                ID = "menuConfirmarEstoque",
                Text = "Confirmar Estoque",
                IconCls = "css-class-confirmar-estoque",
            };
            // The confirm dialog calls menuConfirmarEstoque_Click with true or false. That is why
            // the method is public, carries the DirectMethod attribute and returns early on false.
            menuConfirmarEstoque.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente confirmar o estoque desta entrada?", menuConfirmarEstoque_Click);
            this.consulta.AddMenuItemAcoes(menuConfirmarEstoque);

            PMenuItem menuExportarEtiquetas = new PMenuItem
            {
                ID = "menuExportarEtiquetas",
                Text = "Exportar Etiquetas",
                IconCls = "css-class-icon-exportar-etiqueta",
            };
            menuExportarEtiquetas.DirectEvents.Click.Event += this.menuExportarEtiquetas_Click;
            this.consulta.AddMenuItemAcoes(menuExportarEtiquetas);

            PMenuItem menuDetalhar1 = new PMenuItem
            {
                ID = "btnDetalhar",
                Text = "Detalhar",
                IconCls = "css-class-lancar-nfe",
            };
            menuDetalhar1.DirectEvents.Click.Event += this.menuDetalhar_DirectClick;
            this.consulta.AddMenuItemAcoes(menuDetalhar1);

            PMenuItem menuGerarNFe = new PMenuItem
            {
                ID = "menuGerarNFe",
                Text = "Gerar NFe",
                IconCls = "css-class-lancar-nfe",
            };
            menuGerarNFe.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente gerar um Documento Fiscal?", menuGerarNFe_Click);
            this.consulta.AddMenuItemAcoes(menuGerarNFe);

            // This item is a plain Ext.Net.MenuItem rather than a PMenuItem, but it is attached to
            // the same action menu and wired the same way as the others.
            Ext.Net.MenuItem menuImprimir = new Ext.Net.MenuItem
            {
                ID = "menuImprimir",
                Text = "Imprimir",
                IconCls = "css-class-icon-print-relatorio",
            };
            menuImprimir.DirectEvents.Click.Event += this.menuImprimir_DirectClick;
            this.consulta.AddMenuItemAcoes(menuImprimir);

            PMenuItem menuCancelar = new PMenuItem
            {
                ID = "btnCancelar",
                Text = "Cancelar",
                IconCls = "css-class-btnCancelar",
            };
            menuCancelar.Listeners.Click.Handler += MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente cancelar?", menuCancelar_Click);
            this.consulta.AddMenuItemAcoes(menuCancelar);

            this.consulta.SetMenuUpload();

            // SouthLayout runs before ConfigureFaturamentoInfo. Page_Load later reads
            // UcGridCompraNaoFiscalItens and GridCompraNaoFiscalItensHiddenPreFilters, so both
            // must already exist by then.
            this.SouthLayout();
            ConfigureFaturamentoInfo();
        }

        /// <summary>
        /// Places a fit-layout panel titled "Produtos" in the south region of the search control
        /// and puts the items grid inside it. The two hidden fields are added as children of that
        /// grid.
        /// </summary>
        private void SouthLayout()
        {
            PnlCompraNaoFiscalItem = new PPanel
            {
                ID = "pnlCompraNaoFiscalItem",
                Title = "Produtos",
                Layout = "FitLayout",
                Height = 220,
                Padding = 0
            };

            this.consulta.PanelSouth.ContentControls.Add(PnlCompraNaoFiscalItem);

            UcGridCompraNaoFiscalItens = new UcGridPanel
            {
                ID = "ucGridCompraNaoFiscalItens",
                Height = 220,
                Border = true,
                Layout = "FitLayout"
            };

            PnlCompraNaoFiscalItem.ContentControls.Add(UcGridCompraNaoFiscalItens);

            // Both hidden fields live inside the items grid, so their values travel with that
            // grid's requests. gridCompraNaoFiscalItens_PrepareGridFilters reads the first one.
            CompraNaoFiscalSelecionadoHiddenField = new PHidden
            {
                ID = "compraNaoFiscalSelecionadoHiddenField",
            };

            GridCompraNaoFiscalItensHiddenPreFilters = new PHidden
            {
                ID = "gridCompraNaoFiscalItensHiddenPreFilters",
            };

            UcGridCompraNaoFiscalItens.ContentControls.Add(CompraNaoFiscalSelecionadoHiddenField);
            UcGridCompraNaoFiscalItens.ContentControls.Add(GridCompraNaoFiscalItensHiddenPreFilters);
        }

        /// <summary>
        /// Builds five colored label/value pairs, each starting at "0,00". Each pair is wrapped in
        /// a cell with its own CSS class, and the table goes into the pre-config panel of the
        /// search control. Only CalculaFaturamento changes the values afterwards.
        /// </summary>
        private void ConfigureFaturamentoInfo()
        {
            this.LblDinheiro = new PDynamicLabel
            {
                ID = "lblDinheiro",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 55,
                TextWidth = 40,
                Label = "Dinheiro:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Ext.Net.Alignment.Center
            };

            this.LblCartao = new PDynamicLabel
            {
                ID = "lblCartao",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 45,
                TextWidth = 40,
                Label = "Cartão:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Ext.Net.Alignment.Center
            };

            this.LblPrazo = new PDynamicLabel
            {
                ID = "lblPrazo",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 40,
                TextWidth = 40,
                Label = "Prazo:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Ext.Net.Alignment.Center
            };

            this.LblCheque = new PDynamicLabel
            {
                ID = "lblCheque",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 50,
                TextWidth = 40,
                Label = "Cheque:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Ext.Net.Alignment.Center
            };

            this.LblCredito = new PDynamicLabel
            {
                ID = "lblCredito",
                LabelCls = "",
                TextCls = "",
                LabelWidth = 50,
                TextWidth = 40,
                Label = "Crédito:",
                Text = "0,00",
                IsColor = true,
                TextAlignment = Ext.Net.Alignment.Center
            };

            // The table is declared with six columns but only five cells are added below, so all
            // labels sit on one row with the last column left empty.
            var tblLayoutFaturamentoInfo = new Ext.Net.TableLayout
            {
                Columns = 6
            };
            tblLayoutFaturamentoInfo.Cls = "css-cell-table";

            var cellLabelTotalDupFaturamentoINfoDinheiro = new Ext.Net.Cell
            {
                CellCls = "css-cell-dinheiro"
            };
            cellLabelTotalDupFaturamentoINfoDinheiro.Items.Add(this.LblDinheiro);

            var cellLabelTotalDupFaturamentoINfoCartao = new Ext.Net.Cell
            {
                CellCls = "css-cell-cartao"
            };
            cellLabelTotalDupFaturamentoINfoCartao.Items.Add(this.LblCartao);


            var cellLabelTotalDupFaturamentoINfoPrazo = new Ext.Net.Cell
            {
                CellCls = "css-cell-prazo"
            };
            cellLabelTotalDupFaturamentoINfoPrazo.Items.Add(this.LblPrazo);

            var cellLabelTotalDupFaturamentoINfoCheque = new Ext.Net.Cell
            {
                CellCls = "css-cell-cheque"
            };
            cellLabelTotalDupFaturamentoINfoCheque.Items.Add(this.LblCheque);

            var cellLabelTotalDupFaturamentoINfoCredito = new Ext.Net.Cell
            {
                CellCls = "css-cell-credito"
            };
            cellLabelTotalDupFaturamentoINfoCredito.Items.Add(this.LblCredito);

            tblLayoutFaturamentoInfo.Cells.Add(cellLabelTotalDupFaturamentoINfoDinheiro);
            tblLayoutFaturamentoInfo.Cells.Add(cellLabelTotalDupFaturamentoINfoCartao);
            tblLayoutFaturamentoInfo.Cells.Add(cellLabelTotalDupFaturamentoINfoPrazo);
            tblLayoutFaturamentoInfo.Cells.Add(cellLabelTotalDupFaturamentoINfoCheque);
            tblLayoutFaturamentoInfo.Cells.Add(cellLabelTotalDupFaturamentoINfoCredito);

            // The totals strip is added to PanelPreConfig, not to the south panel, so it sits with
            // the search area rather than beside the items grid.
            this.consulta.PanelPreConfig.ContentControls.Add(tblLayoutFaturamentoInfo);
        }

        /// <summary>
        /// Called from the yes/no dialog. value is false when the user answers No, and then nothing
        /// happens. Every error, including the validation errors thrown below, ends up in one
        /// message box.
        /// </summary>
        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Compra")]
        public void menuCancelar_Click(bool value)
        {
            try
            {
                if(value == false)
                {
                    return;
                }

                // Cancellation works on exactly one entry: no selection and multiple selection are
                // both rejected before anything is loaded.
                if (this.consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }
                else if (this.consulta.GetSelectedCount > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var compraNaoFiscalFilter = new CompraNaoFiscalVO();
                // Loads the state and the invoice key fields (number, series, model, company).
                // CancelarEntradaDiversaEstoqueNfe needs those fields to find every entry that
                // shares the same invoice.
                var compraNaoFiscal = this.consulta.GetSelectedEntity<CompraNaoFiscalVO>(ExpressionList.New(() => compraNaoFiscalFilter.Id,
                                                                      () => compraNaoFiscalFilter.Empresa.Id,
                                                                      () => compraNaoFiscalFilter.Data,
                                                                      () => compraNaoFiscalFilter.Estado,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Numero,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Serie,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Modelo.Id,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Empresa.Id,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Operacao.Id,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.Cfop.Id,
                                                                      () => compraNaoFiscalFilter.NotaFiscalPropria.DataEmissao));

                // The state picks the path. Aberta and Confirmada cancel only this entry in its
                // own transaction. EmitidoNFe cancels the invoice and every entry linked to it.
                // Cancelada is rejected. Any other state falls to default and nothing is done or
                // shown.
                switch (compraNaoFiscal.Estado)
                {
                    case CompraNaoFiscalEstadoEnum.Aberta:
                    case CompraNaoFiscalEstadoEnum.Confirmada:
                        CancelarEntradaDiversaEstoque(compraNaoFiscal);
                        ControlUtils.ShowMessageBox("Entrada Diversa cancelada com sucesso.");
                        this.consulta.GridPanel.Reload();
                        break;
                    case CompraNaoFiscalEstadoEnum.EmitidoNFe:
                        // No message or reload follows here, because
                        // CancelarEntradaDiversaEstoqueNfe shows its own notification and reloads
                        // the grid. It also catches its own errors, so none of them reach the
                        // catch below.
                        CancelarEntradaDiversaEstoqueNfe(compraNaoFiscal);
                        break;
                    case CompraNaoFiscalEstadoEnum.Cancelada:
                        throw new Exception("Entrada Diversa já está cancelada.");
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Supplied to the search control through consulta.GetOperacaoVO in Page_Load. It returns
        /// the Operacao of the single selected entry, looked up by the selected record id. On no
        /// selection, multiple selection or a failed lookup it shows the message and returns null,
        /// so callers must handle null.
        /// </summary>
        private PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO GetOperacaoVO()
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count < 1)
                    throw new Exception("É necessário selecionar uma linha do grid!");
                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                var compraNaoFiscal = new CompraNaoFiscalVO();

                // Only the Operacao reference is fetched. The filter instance doubles as the
                // entity template for DetachedCriteria.NewFromKeys, which builds the key criteria
                // from the selected record id.
                var entity = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(
                    compraNaoFiscal,
                    () => compraNaoFiscal.Operacao,
                    DetachedCriteria.NewFromKeys(compraNaoFiscal, selectionModel.SelectedRecordID));

                return entity.Operacao;
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message, null);
                return null;
            }
        }

        /// <summary>
        /// Opens the label-export page in a new tab for one entry. Only entries in state Confirmada
        /// or EmitidoNFe are accepted.
        /// </summary>
        private void menuExportarEtiquetas_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                var filterEntity = new CompraNaoFiscalVO();

                CompraNaoFiscalVO compraNaoFiscal = consulta.GetSelectedEntity<CompraNaoFiscalVO>(ExpressionList.New(() => filterEntity.Estado));

                // The count check above only rejects more than one row. A null result from
                // GetSelectedEntity is what signals that no row is selected.
                if (compraNaoFiscal == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");
                if (!compraNaoFiscal.Estado.In(CompraNaoFiscalEstadoEnum.Confirmada, CompraNaoFiscalEstadoEnum.EmitidoNFe))
                    throw new Exception("Não é possível exportar etiquetas de uma entrada não concluída.");

                PelnoDex.Domain.Entities.Sistema.PageVO page = PelnoDex.Core.Repository.Paginas["~/Operacoes/Compra/FrmCompraNaoFiscalExportarEtiqueta.aspx"];
                // Both the entry key and the tab id are encrypted before they go into the query
                // string. The target URL comes from the page repository entry for the export page.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, "ExportarEtiquetas", "Exportar Etiquetas", this.Page,
                        string.Format("{0}?PrimaryKey={1}&TabId={2}",
                        page.Url,
                        EncryptUtils.Encrypt(compraNaoFiscal.PrimaryKey), EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)), true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Prints the one selected entry in a new tab through CompraNaoFiscalReportUtils. Only the
        /// Id is loaded, and no state check is made, so cancelled entries can be printed too.
        /// </summary>
        private void menuImprimir_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

                compraNaoFiscal = consulta.GetSelectedEntity<CompraNaoFiscalVO>(ExpressionList.New(() => compraNaoFiscal.Id));

                if (compraNaoFiscal == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var clientId = this.consulta.TabPanel.ClientID;
                CompraNaoFiscalReportUtils.PrintCompraNaoFiscalTab(this.Page, clientId, compraNaoFiscal);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the payables billing page for the selected entry's Operacao. It passes the net
        /// total, the supplier's person and the financial operation type CompraNaoFiscal, all
        /// encrypted. No state or prior-billing check is made here.
        /// </summary>
        private void menuFaturar_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                CompraNaoFiscalVO compraNaoFiscal = new CompraNaoFiscalVO();

                compraNaoFiscal = consulta.GetSelectedEntity<CompraNaoFiscalVO>(
                        ExpressionList.New(() => compraNaoFiscal.Fornecedor.Pessoa.Id,
                        () => compraNaoFiscal.Operacao,
                        () => compraNaoFiscal.ValorTotalLiquido));

                if (compraNaoFiscal == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                // The operation type is sent as the enum's integer value formatted as text, and
                // the total is sent as a formatted decimal. The billing page receives strings and
                // must parse them back.
                var queryString = QueryStringArray.New(
                    QueryString.New("TabId", EncryptUtils.Encrypt(this.consulta.TabPanel.ClientID)),
                    QueryString.New("Operacao", EncryptUtils.Encrypt(compraNaoFiscal.Operacao.PrimaryKey)),
                    QueryString.New("ValorTotal", EncryptUtils.Encrypt(FormaterUtils.FormatDecimal(compraNaoFiscal.ValorTotalLiquido))),
                    QueryString.New("TipoOperacaoFinanceira", EncryptUtils.Encrypt(FormaterUtils.FormatInteger(
                                        ConvertibleUtils.ToInteger(TipoOperacaoFinanceiraEnum.CompraNaoFiscal)))),
                    QueryString.New("Pessoa", EncryptUtils.Encrypt(compraNaoFiscal.Fornecedor.Pessoa.PrimaryKey))).Url("~/Operacoes/FaturamentoPagar/FrmOperacaoRealizarFaturamentoPagar.aspx", false);

                ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Faturamento", this.Page, queryString, true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message, null);
            }
        }

        /// <summary>
        /// Marks the stock of one entry as confirmed by the logged-in user. A second confirmation
        /// is refused, and the message names who confirmed the stock and when, formatted dd/MM/yyyy
        /// HH:mm.
        /// </summary>
        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Compra")]
        public void menuConfirmarEstoque_Click(bool value)
        {
            try
            {
                if (value == false)
                {
                    return;
                }

                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                // The entry is reloaded by id instead of taken from the grid row. This way the
                // IsEstoqueConfirmado check sees the stored value even if the grid is stale.
                var id = consulta.GetSelectedId;

                if (id == null)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var compraNaoFiscalFilter = new CompraNaoFiscalVO();
                var compraNaoFiscal = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(
                    compraNaoFiscalFilter,
                    ExpressionList.New(() => compraNaoFiscalFilter.Id,
                    () => compraNaoFiscalFilter.IsEstoqueConfirmado,
                    () => compraNaoFiscalFilter.UsuarioEstoqueConfirmado.Nome,
                    () => compraNaoFiscalFilter.DataHoraEstoqueConfirmado,
                    () => compraNaoFiscalFilter.Data),
                    DetachedCriteria.NewFromKeys(compraNaoFiscalFilter, id));

                if (compraNaoFiscal.IsEstoqueConfirmado)
                    throw new Exception(string.Format("O estoque desta entrada ja foi confirmado por [{0}] em {1:dd/MM/yyyy HH:mm}",
                                                       compraNaoFiscal.UsuarioEstoqueConfirmado.Nome,
                                                       compraNaoFiscal.DataHoraEstoqueConfirmado));

                var usuario = PageUtils.GetUsuarioLogado(this.Page);

                // ConfirmarEstoque receives the entity loaded above with Id, flag, confirming
                // user, timestamp and Data. The grid is not reloaded afterwards, so its "Estoque
                // Confirmado" column keeps the old value until the next search.
                CompraNaoFiscalBusiness.ConfirmarEstoque(usuario, compraNaoFiscal);
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Estoque confirmado com sucesso.", null);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex);
            }
        }

        /// <summary>
        /// Opens the price-formation page for the selected entry. Like label export, it accepts
        /// only states EmitidoNFe and Confirmada.
        /// </summary>
        private void menuFormacaoPreco_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = this.consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                {
                    throw new Exception("Selecione apenas uma linha do grid.");
                }

                var compraNaoFiscalFilter = new CompraNaoFiscalVO();
                var compraNaoFiscal = this.consulta.GetSelectedEntity<CompraNaoFiscalVO>(
                        ExpressionList.New(() => compraNaoFiscalFilter.Operacao.Id,
                        () => compraNaoFiscalFilter.Operacao.Empresa.Id,
                        () => compraNaoFiscalFilter.Estado));

                if (compraNaoFiscal == null)
                {
                    throw new Exception("É necessário selecionar uma linha do grid!");
                }

                if (!compraNaoFiscal.Estado.In(CompraNaoFiscalEstadoEnum.EmitidoNFe, CompraNaoFiscalEstadoEnum.Confirmada))
                {
                    throw new Exception(string.Format("Não é possível formar preço de uma entrada não confirmada."));
                }

                var page = "~/Operacoes/FormacaoPreco/FrmCompraNaoFiscalFormacaoPreco.aspx";

                // The key passed is the Operacao's primary key, not the entry's. The URL is a
                // literal path rather than a page repository lookup, and no TabId is sent.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID,
                    "FormacaoPreco",
                    "Formação de Preço",
                    this.Page,
                    string.Format("{0}?PrimaryKey={1}", page, EncryptUtils.Encrypt(compraNaoFiscal.Operacao.PrimaryKey)),
                    true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the entry form in insert mode. OperacaoTipo is the integer value of Incluir, and
        /// TabId is the tab panel's client id, sent as is without encryption.
        /// </summary>
        protected void menuLancarCompraNaoFiscal_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var page = Core.Repository.Paginas["~/Operacoes/Compra/FrmCompraNaoFiscalOperacao.aspx"];

                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID,
                   null, "Lançar Entrada de Estoque", this.Page,
                   string.Format("{0}?OperacaoTipo={1}&TabId={2}",
                   page.Url,
                   ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Incluir),
                   this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the entry form in edit mode after rejecting cancelled entries, entries with an
        /// issued NFe and entries that are already billed.
        /// </summary>
        protected void menuEditar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                // SelectedIndex below zero means no row is selected. It is checked after the
                // multiple-selection test, so two selected rows give the multiple-selection
                // message.
                if (selectionModel.SelectedIndex < 0)
                    throw new Exception("É necessário selecionar uma linha do grid!");

                var compraNaoFiscal = new CompraNaoFiscalVO();

                compraNaoFiscal = consulta.GetSelectedEntity<CompraNaoFiscalVO>(
                    ExpressionList.New(() => compraNaoFiscal.Operacao.Id,
                    () => compraNaoFiscal.Empresa.Id,
                    () => compraNaoFiscal.IsEstoqueConfirmado,
                    () => compraNaoFiscal.Estado));

                if (compraNaoFiscal.Estado == CompraNaoFiscalEstadoEnum.Cancelada)
                {
                    throw new Exception("Não é possível editar uma entrada cancelada.");
                }

                if (compraNaoFiscal.Estado == CompraNaoFiscalEstadoEnum.EmitidoNFe)
                {
                    throw new Exception("Não é possível editar uma entrada com emissão de NFe.");
                }

                // A billed entry only shows a message and returns, while the two state checks
                // above throw. Both paths end with a message box, but through different display
                // calls.
                if (CompraNaoFiscalBusiness.IsFaturada(compraNaoFiscal))
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Não é possível editar uma entrada já faturada.");
                    return;
                }

                // An entry with confirmed stock is still opened for editing. The message is shown
                // and execution continues to the tab below.
                if (compraNaoFiscal.IsEstoqueConfirmado)
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("Esta entrada teve seu estoque anulado.");
                }

                var page = Core.Repository.Paginas["~/Operacoes/Compra/FrmCompraNaoFiscalOperacao.aspx"];

                // Edit and detail both pass SelectedRecordID encrypted as PrimaryKey, along with
                // the integer value of the mode. The target form decides what it allows in each
                // mode.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Editar Entrada de Estoque", this.Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}",
                    page.Url,
                    EncryptUtils.Encrypt(selectionModel.SelectedRecordID),
                    ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Editar),
                    this.consulta.TabPanel.ClientID), true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Opens the same entry form in Detalhar mode. There is no state check, so any entry,
        /// cancelled ones included, can be viewed.
        /// </summary>
        protected void menuDetalhar_DirectClick(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;

                if (selectionModel.SelectedRows.Count > 1)
                    throw new Exception("Selecione apenas uma linha do grid.");

                if (selectionModel.SelectedIndex < 0)
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
                    return;
                }

                var page = Core.Repository.Paginas["~/Operacoes/Compra/FrmCompraNaoFiscalOperacao.aspx"];

                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(
                    this.consulta.TabPanel.ClientID, null, "Detalhar Entrada de Estoque", this.Page,
                    string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}",
                    page.Url,
                    EncryptUtils.Encrypt(selectionModel.SelectedRecordID),
                    ConvertibleUtils.ToInteger(Gui.Enumeradores.OperacaoTipoEnum.Detalhar),
                    this.consulta.TabPanel.ClientID),
                    true);
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// First stage of NFe generation, reached only after the user answers Yes. It validates
        /// every selected entry and then generates at once when the entry type has a tax rule, or
        /// opens the CFOP window otherwise. Unlike the other actions, it accepts many rows.
        /// </summary>
        [Ext.Net.DirectMethod(ShowMask = true, Namespace = "PelnoDex.Web.Operacoes.Compra")]
        public void menuGerarNFe_Click(bool value)
        {
            try
            {
                if (value == false)
                {
                    return;
                }
                if (this.consulta.GetSelectedCount < 1)
                {
                    throw new Exception("É necessário selecionar uma linha do grid.");
                }

                var entradaDiversaEstoqueList = new List<CompraNaoFiscalVO>();

                // Each selected row is reloaded from the database to get state, supplier person,
                // entry type with its tax rule and the stock flag, so the checks below use stored
                // values.
                foreach (var x in this.consulta.GridPanel.RowSelecionModel.SelectedRows)
                {
                    var entradaDiversaEstoque = new CompraNaoFiscalVO();
                    entradaDiversaEstoque = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(
                                                entradaDiversaEstoque,
                                                ExpressionList.New(() => entradaDiversaEstoque.Estado,
                                                () => entradaDiversaEstoque.Fornecedor.Pessoa.Id,
                                                () => entradaDiversaEstoque.Fornecedor.Pessoa.NomeRazao,
                                                () => entradaDiversaEstoque.TipoEntrada.Id,
                                                () => entradaDiversaEstoque.TipoEntrada.RegraTributaria.Id,
                                                () => entradaDiversaEstoque.IsEstoqueConfirmado),
                                                DetachedCriteria.NewFromKeys(entradaDiversaEstoque, x.RecordID));

                    entradaDiversaEstoqueList.Add(entradaDiversaEstoque);
                }

                // Every selected entry must be Confirmada and have confirmed stock, and all must
                // share one entry type. For example, with one Aberta entry among three selected,
                // nothing is generated.
                if (entradaDiversaEstoqueList.Any(o => o.Estado != CompraNaoFiscalEstadoEnum.Confirmada))
                {
                    throw new Exception("Apenas Entradas de Estoque concluidas podem gerar Nota Fiscal Própria!");
                }

                if (entradaDiversaEstoqueList.Any(o => !o.IsEstoqueConfirmado))
                {
                    throw new Exception("Apenas Entradas com o Estoque confirmardo podem gerar Nota Fiscal Própria!");
                }

                // Comparing each entry with the first one is enough to prove that all types are
                // equal. That is why the tax rule of the first entry later stands for all of them.
                if (entradaDiversaEstoqueList.Any(x => x.TipoEntrada.Id != entradaDiversaEstoqueList.First().TipoEntrada.Id))
                {
                    throw new Exception("Apenas Entradas de Estoque do mesmo Tipo podem gerar Nota Fiscal Própria!");
                }


                // The CFOP window's fields are cleared before each attempt, so a CFOP picked in an
                // earlier attempt is not reused.
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.LimpaTodosOsCamposNoContainer(this.windowGerarNfe);
                // Entries without a supplier person are allowed. All entries that have a person
                // must share the same one, and at least one entry must have a person.
                var hasPessoaNull = entradaDiversaEstoqueList.Any(x => x.Fornecedor.Pessoa == null);

                var pessoas = entradaDiversaEstoqueList.Where(x => x.Fornecedor.Pessoa != null).ToList();
                if (pessoas.Count > 0)
                {
                    // With persons A, A and null, hasPessoas is false and generation goes on. With
                    // A and B it is true and the request is rejected.
                    var hasPessoas = pessoas.Any(x => x.Fornecedor.Pessoa.Id != pessoas.First().Fornecedor.Pessoa.Id);

                    if (hasPessoas)
                    {
                        throw new Exception("Apenas Entradas de Estoque com o mesmo destinatário podem gerar Nota Fiscal Própria!");
                    }
                }
                else
                {
                    throw new Exception("Não há destinatário para a(s) entrada(s) selecionados.");
                }

                // This is only a notice. GerarNFe gives the whole invoice the one recipient found,
                // and it does not stop the flow.
                if (hasPessoaNull)
                {
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("As Entradas de Estoque sem destinatário serão alterados. Será adicionado o destinatário aos registros.");
                }

                // A tax rule on the entry type lets GerarNFe run with a null CFOP. Without a rule,
                // the user must pick a CFOP in the window, whose confirm button leads back to
                // GerarNFe through GerarNFe_Click.
                var hasTipoEntradaRegraTributaria = entradaDiversaEstoqueList.First().TipoEntrada.RegraTributaria != null;

                if (hasTipoEntradaRegraTributaria)
                {
                    GerarNFe(hasTipoEntradaRegraTributaria);
                }
                else
                {
                    this.windowGerarNfe.Show();
                }
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex, null);
            }
        }

        /// <summary>
        /// Handler of the CFOP window's confirm button, wired in Page_Load. It passes false so
        /// GerarNFe requires the CFOP chosen in txtCfop.
        /// </summary>
        public void GerarNFe_Click(object sender, Ext.Net.DirectEventArgs e)
        {
            GerarNFe(false);
        }

        /// <summary>
        /// Generates one own NFe from all selected entries in one transaction, marks each entry
        /// EmitidoNFe and recalculates stock. It is reached either straight from menuGerarNFe_Click
        /// or from the CFOP window.
        /// </summary>
        public void GerarNFe(bool hasTipoRegraTributaria)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    EfdCfopVO cfop = null;

                    // The CFOP is read before the transaction starts. An empty lookup returns from
                    // the method at once, so the window stays open with focus on the field, and
                    // the grid is not reloaded.
                    if (!hasTipoRegraTributaria)
                    {
                        cfop = new EfdCfopVO();
                        cfop = this.txtCfop.GetEntity<EfdCfopVO>(
                            ExpressionList.New(() => cfop.Id,
                            () => cfop.Descricao,
                            () => cfop.IsEntrada,
                            () => cfop.IsForaUF)
                        );

                        if (cfop == null)
                        {
                            this.txtCfop.Focus();
                            ControlUtils.ShowNotification("É necessário selecionar um CFOP.");
                            return;
                        }
                    }

                    // Everything from here to the commit uses this entity manager, so the entry
                    // updates and the generated invoice are stored together or not at all.
                    em.BeginTransaction();

                    var compraNaoFiscalList = new List<CompraNaoFiscalVO>();
                    var compraNaoFiscalItemList = new List<CompraNaoFiscalItemVO>();

                    // The entries are reloaded inside the transaction along with the packaging id
                    // of every one of their items. Those item lists are merged into one list and
                    // later drive the stock recalculation.
                    foreach (var x in this.consulta.GridPanel.RowSelecionModel.SelectedRows)
                    {
                        var compraNaoFiscalVO = new CompraNaoFiscalVO();
                        compraNaoFiscalVO = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(
                                                                 em,
                                                                 compraNaoFiscalVO,
                                                                 ExpressionList.New(() => compraNaoFiscalVO.Estado,
                                                                 () => compraNaoFiscalVO.Data,
                                                                 () => compraNaoFiscalVO.Fornecedor.Pessoa.Id,
                                                                 () => compraNaoFiscalVO.Fornecedor.Pessoa.NomeRazao,
                                                                 () => compraNaoFiscalVO.TipoEntrada.Id,
                                                                 () => compraNaoFiscalVO.TipoEntrada.RegraTributaria.Id,
                                                                 () => compraNaoFiscalVO.TipoEntrada.Descricao,
                                                                 () => compraNaoFiscalVO.Empresa.Id,
                                                                 () => compraNaoFiscalVO.Empresa.PessoaJuridica.Pessoa.Id),
                                                                 DetachedCriteria.NewFromKeys(compraNaoFiscalVO, x.RecordID));

                        compraNaoFiscalList.Add(compraNaoFiscalVO);

                        var compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();
                        var entities = em.GetAllList(
                                     compraNaoFiscalItemVO,
                                     ExpressionList.New(() => compraNaoFiscalItemVO.ProdutoEmbalagem.Id),
                                     DetachedCriteria.New(
                                        () => compraNaoFiscalItemVO.CompraNaoFiscal.Id == compraNaoFiscalVO.Id,
                                        () => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == compraNaoFiscalVO.Empresa.Id)
                                     );
                        compraNaoFiscalItemList.AddRange(entities);
                    }

                    // The checks from menuGerarNFe_Click are repeated on the freshly loaded data,
                    // because the selection or the records may have changed while the CFOP window
                    // was open. The stock flag is not checked again here.
                    if (compraNaoFiscalList.Any(o => o.Estado != CompraNaoFiscalEstadoEnum.Confirmada))
                    {
                        throw new Exception("Apenas Entradas de Estoque concluidas podem gerar Nota Fiscal Própria!");
                    }

                    if (compraNaoFiscalList.Any(x => x.TipoEntrada.Id != compraNaoFiscalList.First().TipoEntrada.Id))
                    {
                        throw new Exception("Apenas Entradas de Estoque do mesmo Tipo podem gerar Nota Fiscal Própria!");
                    }

                    // The inner First cannot fail: it is only evaluated when the current entry
                    // itself has a person, so at least one such entry exists.
                    if (compraNaoFiscalList.Any(x => x.Fornecedor.Pessoa != null && x.Fornecedor.Pessoa.Id != compraNaoFiscalList.First(y => y.Fornecedor.Pessoa != null).Fornecedor.Pessoa.Id))
                    {
                        throw new Exception("Apenas Entradas de Estoque com o mesmo destinatário podem gerar Nota Fiscal Própria!");
                    }

                    var notaFiscalModelo = new NotaFiscalModeloVO();
                    // The invoice model is looked up by the id "55". If no such model exists, the
                    // method returns with an error notification and generates nothing.
                    var notaFiscalModelo55 = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, notaFiscalModelo, ExpressionList.New(() => notaFiscalModelo.Id), DetachedCriteria.New(() => notaFiscalModelo.Id == "55"));
                    if (notaFiscalModelo55 == null)
                    {
                        ControlUtils.ShowNotificationError("É necessário selecionar um modelo.", null);
                        return;
                    }

                    // The series comes from the logged-in company's EFD preference for NFe sales.
                    // An empty series stops generation with a notification.
                    var serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(PageUtils.GetEmpresaLogada(this.Page));

                    if (serie.IsEmpty())
                    {
                        ControlUtils.ShowNotificationError("Série Padrão Nfe não configurada.", null);
                        return;
                    }

                    // The recipient is taken from the first entry that has a person. That is valid
                    // because the checks above require every entry with a person to share the same one.
                    var destinatario = compraNaoFiscalList.Select(x => x.Fornecedor.Pessoa).FirstOrDefault(p => p != null);

                    if (destinatario == null)
                    {
                        ControlUtils.ShowNotificationError("É necessário selecionar um destinatário.", null);
                        return;
                    }

                    var usuarioLogado = PageUtils.GetUsuarioLogado(this.Page);
                    var empresa = PageUtils.GetEmpresaLogada(this.Page);

                    // A null CFOP here means the type's tax rule is expected to supply it. The
                    // last argument is passed as null.
                    var notaFiscalPropria = NotaFiscalBusiness.GerarEntradaDiversaNotaFiscalPropria(em, compraNaoFiscalList, notaFiscalModelo55, serie, usuarioLogado, destinatario, cfop, null);

                    // Alteração em cada objeto do estoque para busca de NF correta via data emissão
                    foreach (var compraNaoFiscal in compraNaoFiscalList)
                    {
                        compraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.EmitidoNFe;
                        compraNaoFiscal.NotaFiscalPropria = notaFiscalPropria;
                        compraNaoFiscal.UsuarioNotaFiscalPropria = usuarioLogado;
                        compraNaoFiscal.DataNotaFiscalPropria = DateTime.Now;

                        em.Save(compraNaoFiscal, () => compraNaoFiscal.Estado,
                                              () => compraNaoFiscal.NotaFiscalPropria,
                                              () => compraNaoFiscal.UsuarioNotaFiscalPropria,
                                              () => compraNaoFiscal.DataNotaFiscalPropria);

                        // Runs once per entry inside the transaction, each time for the distinct
                        // packaging ids of all selected entries. The operation type is
                        // CompraNaoFiscal, and the start date is that entry's own Data.
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(em, empresa, null,
                                                                        compraNaoFiscalItemList.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                                                        new[] { PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum.CompraNaoFiscal },
                                                                        null,
                                                                        compraNaoFiscal.Data);
                    }

                    // The second recalculation below, for EntradaPropriaNFe at the invoice
                    // emission date, uses the overload without an entity manager, so it runs after
                    // and outside this committed transaction.
                    em.CommitTransaction();

                    if (notaFiscalPropria != null)
                    {
                        EstoqueBusiness.ExecuteProcedureCalcularEstoque(empresa, null,
                                                                        compraNaoFiscalItemList.Select(x => x.ProdutoEmbalagem.Id).Distinct(),
                                                                        new[] { PelnoDex.Domain.Enums.Estoque.TipoOperacaoEstoqueEnum.EntradaPropriaNFe },
                                                                        null,
                                                                        notaFiscalPropria.DataEmissao);

                        var page = Core.Repository.Paginas["~/Operacoes/NotaFiscal/Propria/FrmNotaFiscalPropriaOperacao.aspx"];

                        PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowTabCadOperacao(this.consulta.TabPanel.ClientID, null, "Nota Fiscal Própria", this.Page,
                            string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}&TabId={3}&MenuId={4}",
                            page.Url,
                            EncryptUtils.Encrypt(notaFiscalPropria.PrimaryKey),
                            EncryptUtils.Encrypt(PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Editar.GetValueAsString()),
                            this.consulta.TabPanel.ClientID, MenuId), true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure after BeginTransaction undoes the invoice and the entry updates.
                    // The method then still hides the window and reloads the grid below.
                    em.RollbackTransaction();
                    PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex, null);
                }
            }

            // Reached after both success and a caught error, but not after the early returns
            // inside the try block, which leave the window as it is.
            this.windowGerarNfe.Hide();

            this.consulta.ReloadGrid();
        }

        /// <summary>
        /// Runs on every request, postbacks included: event handlers attached in code are not kept
        /// between requests and must be attached again each time.
        /// </summary>
        protected override void Page_Load(object sender, EventArgs e)
        {
            base.Page_Load(sender, e);

            try
            {
                this.consulta.Master = this.Master.Master;
                // PrepareGrid and PrepareGridFilters point the search control at ConsultaFrmLoad
                // and consulta_PrepareGridFilters, which build its columns and its filter bar.
                this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(ConsultaFrmLoad);
                this.consulta.PrepareGridFilters += new Action(this.consulta_PrepareGridFilters);
                this.consulta.GridPanel.HiddenPreFilters = HiddenPreFilter;
                // Lets the search control obtain the selected entry's Operacao on demand. See
                // GetOperacaoVO for its null result on error.
                this.consulta.GetOperacaoVO += new Func<PelnoDex.Domain.Entities.Operacao.Generic.OperacaoVO>(this.GetOperacaoVO);

                var cfop = new EfdCfopVO();

                // Sets up the CFOP lookup: bind to EfdCfopVO, echo the description into
                // txtCfopDescricao, open the CFOP register page on trigger click or special key,
                // and move focus to the confirm button after a choice.
                txtCfop.SetDataColumn(() => cfop);
                txtCfop.DefaultTextControl = txtCfopDescricao;
                txtCfop.ConsultaUrl = "~/Cadastros/EFD/Tabelas/FrmCad_EFD_CFOP.aspx";
                txtCfop.DirectEvents.TriggerClick.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaClick_Event;
                txtCfop.DirectEvents.SpecialKey.Event += PelnoDex.Web.UI.Entity.Extensions.UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
                btnConfirmarWindow.DirectEvents.Click.Event += GerarNFe_Click;
                txtCfop.SetNextFocusComponent(btnConfirmarWindow);


                // On each selection change the client first blocks the screen and empties the
                // items store, then calls GridConsulta_RowSelect and unblocks when it returns.
                // This keeps items of an earlier entry from showing while a new one loads.
                this.consulta.GridPanel.ConfigMultiSelectionSelectionChange(
                    consulta.GridPanel.RowSelecionModel,
                    GridConsulta_RowSelect,
                    "blockScreen();" + PelnoDex.Web.UI.Entity.Utils.ExtHelper.StoreRemoveAll(UcGridCompraNaoFiscalItens.StorePrimary),
                    "unblockScreen();");

                // The items grid uses its own hidden pre-filter field and has no page id and no
                // pagination, so it lists all items of the selected entry at once.
                this.UcGridCompraNaoFiscalItens.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.gridCompraNaoFiscalItens_PrepareGrid);
                this.UcGridCompraNaoFiscalItens.HiddenPreFilters = GridCompraNaoFiscalItensHiddenPreFilters;
                this.UcGridCompraNaoFiscalItens.PrepareGridFilters += new Action(this.gridCompraNaoFiscalItens_PrepareGridFilters);
                this.UcGridCompraNaoFiscalItens.HasPageId = false;
                this.UcGridCompraNaoFiscalItens.HasPagination = false;



                // The hide script for the window's cancel button is added only on the first
                // request, so postbacks do not append the same handler again.
                if (!IsPostBack)
                {
                    btnCancelarWindow.Listeners.Click.Handler += ControlUtils.GetHideWindowScript(this.windowGerarNfe.ClientID);
                }
            }
            catch (Exception ex)
            {
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }


        /// <summary>
        /// Cancels the selected entry's own NFe and then cancels every entry linked to that
        /// invoice, all in one transaction. It shows its own success or error notification, so
        /// callers get no exception.
        /// </summary>
        public void CancelarEntradaDiversaEstoqueNfe(CompraNaoFiscalVO compraNaoFiscal)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var entradaDiversaEstoqueVO = new CompraNaoFiscalVO();

                    var notaFiscalPropria = compraNaoFiscal.NotaFiscalPropria;

                    // msgRetorno is the text returned by the invoice cancellation. It is appended
                    // to the success notification on a new line when it is not empty.
                    var msgRetorno = NotaFiscalBusiness.CancelarNotaFiscalPropria(em, notaFiscalPropria, PageUtils.GetUsuarioLogado(this.Page), Server.MapPath("~"));

                    EstoqueBusiness.EntradaSaidaEstoqueNfeCalcularEstoque(em, notaFiscalPropria, notaFiscalPropria.DataEmissao);

                    // Alteração em cada objeto do estoque para busca de NF correta.
                    var entradaDiversaEstoqueList = em.GetAllList(
                                                        entradaDiversaEstoqueVO,
                                                        ExpressionList.New(() => entradaDiversaEstoqueVO.Id,
                                                        () => entradaDiversaEstoqueVO.Empresa.Id,
                                                        () => entradaDiversaEstoqueVO.DataHoraEstoqueConfirmado,
                                                        () => entradaDiversaEstoqueVO.Data),
                                                        DetachedCriteria.New(
                                                            () => entradaDiversaEstoqueVO.NotaFiscalPropria.Numero == notaFiscalPropria.Numero,
                                                            () => entradaDiversaEstoqueVO.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
                                                            () => entradaDiversaEstoqueVO.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
                                                            () => entradaDiversaEstoqueVO.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id));

                    // Every entry linked to the same invoice number, series, model and company is
                    // cancelled, not only the selected one, because one invoice can come from
                    // several entries.
                    foreach (var entradaDiversaEstoqueItem in entradaDiversaEstoqueList)
                    {
                        CancelarEntradaDiversaEstoque(em, entradaDiversaEstoqueItem);
                    }

                    em.CommitTransaction();

                    ControlUtils.ShowNotification($"Entrada Diversa cancelada com sucesso.{(msgRetorno.IsEmpty() ? "" : "\n" + msgRetorno)}");
                    this.consulta.GridPanel.Reload();
                }
                catch (Exception ex)
                {
                    em.RollbackTransaction();
                    ControlUtils.ShowNotificationError(ex, null);
                }
            }
        }

        /// <summary>
        /// Cancels one entry in a transaction of its own. It rolls back and rethrows on failure, so
        /// menuCancelar_Click reports the error and skips its success message.
        /// </summary>
        private void CancelarEntradaDiversaEstoque(CompraNaoFiscalVO entradaDiversaEstoque)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    this.CancelarEntradaDiversaEstoque(em, entradaDiversaEstoque);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();

                    throw;
                }
            }
        }

        /// <summary>
        /// Shared cancellation step. It takes the caller's entity manager and leaves commit or
        /// rollback to the caller, so it can run for several entries inside one transaction.
        /// </summary>
        private void CancelarEntradaDiversaEstoque(IEntityManager em, CompraNaoFiscalVO compraNaoFiscal)
        {
            compraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.Cancelada;
            compraNaoFiscal.DataCancelamento = DateTime.Now;
            // The date, time-of-day and combined timestamp each come from their own DateTime.Now
            // call.
            compraNaoFiscal.HoraCancelamento = DateTime.Now.TimeOfDay;
            compraNaoFiscal.DataHoraCancelamento = DateTime.Now;
            compraNaoFiscal.UsuarioCancelamento = PageUtils.GetUsuarioLogado(this.Page);
            // The stock flag is cleared along with the state change. Only the six fields listed
            // are saved, and other columns of the entry are left as stored.
            compraNaoFiscal.IsEstoqueConfirmado = false;

            em.Save(compraNaoFiscal, () => compraNaoFiscal.Estado,
                                  () => compraNaoFiscal.DataCancelamento,
                                  () => compraNaoFiscal.HoraCancelamento,
                                  () => compraNaoFiscal.DataHoraCancelamento,
                                  () => compraNaoFiscal.UsuarioCancelamento,
                                  () => compraNaoFiscal.IsEstoqueConfirmado);

            // Stock is recalculated from the entry's Data onward. Every caller must load Data,
            // which both callers' queries do.
            EstoqueBusiness.EntradaEstoqueCalcularEstoque(em, compraNaoFiscal, compraNaoFiscal.Data, null, null);
        }

        #region Métodos auxiliares

        /// <summary>
        /// Builds the filter bar over the view CompraNaoFiscalVW. The Data filter defaults to
        /// "greater than or equal to today", so the first search lists only entries dated today or
        /// later.
        /// </summary>
        private void consulta_PrepareGridFilters()
        {
            var compraNaoFiscalFilter = new CompraNaoFiscalVW();

            consulta.GridPanel.InitFilters(compraNaoFiscalFilter);
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.Empresa, "Empresa", true, null, "Empresa", false, null, true);
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.Id, "Código");
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.Fornecedor, "Fornecedor");
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.TipoEntrada, "Tipo Entrada", false);
            consulta.GridPanel.AddFilterExtra(() => compraNaoFiscalFilter.NumeroPedido, "Número Pedido", true, null, null, false);
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.Observacoes, "Observação");
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.IsEstoqueConfirmado, "Est. Confirmado?");
            consulta.GridPanel.AddFilter(() => compraNaoFiscalFilter.Data, Veltatec.Data.Framework.Enum.OperatorEnum.EqualOrGreaterThan, "Data", false, new object[] { DateTime.Now.Date }, "Data");

            // Applied after the filters are defined, so the per-user company restriction is set on
            // the grid in its final form.
            EmpresaUtils.ControleGridUsuarioPorEmpresa(consulta.GridPanel);
        }

        /// <summary>
        /// Configures the main grid on the view CompraNaoFiscalVW: no automatic load,
        /// multi-selection, newest DataHora first, and the column set below.
        /// </summary>
        private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var compraNaoFiscal = new CompraNaoFiscalVW();

            args.GridPanel.SearchConfig.Title = "Entradas de Estoque";
            args.GridPanel.SearchConfig.EntityInstance = compraNaoFiscal;
            args.GridPanel.EntityType = compraNaoFiscal.GetType();
            args.GridPanel.StorePrimary.AutoLoad = false;

            // This repeats the selection-change wiring from Page_Load and adds a call to the
            // client function GridConsultaRowDeselect to the before-script.
            args.GridPanel.SetMultiSelection();
            args.GridPanel.SetMultiSelectionSelectionChange(GridConsulta_RowSelect,
                "blockScreen();" + PelnoDex.Web.UI.Entity.Utils.ExtHelper.StoreRemoveAll(UcGridCompraNaoFiscalItens.StorePrimary) + "GridConsultaRowDeselect();",
                "unblockScreen();");

            args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => compraNaoFiscal.DataHora);

            // Shows a camera icon when the entry has a first attachment (PrimeiroAnexo not null),
            // and nothing otherwise.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.PrimeiroAnexo, new ColumnMetaData
            {
                Sortable = false,
                Header = "",
                Fixed = true,
                Width = 25,
                Renderer = new ConditionalRenderer(
                            new ImageRenderer
                            {
                                ImageClass = "css-class-icon-Camera",
                                Renderer = new EmptyRenderer()
                            }, new EmptyRenderer(),
                            x => x != null
                           )
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Empresa.Id, new ColumnMetaData
            {
                Alignment = Ext.Net.Alignment.Left,
                Sortable = true,
                Header = "Empresa",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Estado, new ColumnMetaData
            {
                Sortable = true,
                Header = "Estado",
                Width = 100,
                Renderer = new EnumRenderer()
            });

            // The renderer casts the cell value to bool, so the view must return a non-null
            // boolean here.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.IsEstoqueConfirmado, new ColumnMetaData
            {
                Sortable = true,
                Header = "Estoque Confirmado",
                Width = 120,
                Renderer = RendererUtils.GreenCheck(
                    x => (bool)x
                )
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Fornecedor.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Fornecedor",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Fornecedor.Pessoa.NomeRazao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Nome/Razão",
                Width = 300
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Fornecedor.Pessoa.CpfCnpj, new ColumnMetaData
            {
                Sortable = true,
                Width = 110,
                Header = "CPF/CNPJ",
                Renderer = new CpfCnpjRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.TipoEntrada.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Tipo",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.TipoEntrada.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Tipo Desc.",
                Width = 200
            });

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => compraNaoFiscal.NumeroPedido, new ColumnMetaData
            {
                Sortable = true,
                Header = "Num. Pedido",
                Width = 100
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.Data, new ColumnMetaData
            {
                Width = 100,
                Header = "Data",
                Renderer = new DateRenderer()
            });

            ControlUtils.AddColumnExtra(args.GridPanel.SearchConfig, () => compraNaoFiscal.Observacoes, new ColumnMetaData
            {
                Width = 200,
                Header = "Obs",
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.ValorTotalLiquido, new ColumnMetaData
            {
                Width = 100,
                Header = "Total",
                Renderer = new DoubleRenderer(),
                Alignment = Ext.Net.Alignment.Left
            });

            // A billed mark appears when QuantidadeFaturamento is above zero. For example, 2 shows
            // the icon and 0 leaves the cell empty. The value is cast to int, so it must not be
            // null.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscal.QuantidadeFaturamento, new ColumnMetaData
            {
                Sortable = false,
                Fixed = true,
                Header = "Faturado?",
                ConfigLabel = "Quantidade Faturamento",
                Width = 70,
                Renderer = new ConditionalRenderer(
                            new ImageRenderer
                            {
                                ImageClass = "css-class-icon-confirmar-faturamento",
                                Renderer = new EmptyRenderer()
                            }, new EmptyRenderer(),
                            x => (int)x > 0
                           )
            });

            // The master page title follows the grid's search title, "Entradas de Estoque".
            Master.Title = args.GridPanel.SearchConfig.Title;
        }

        /// <summary>
        /// Server side of a selection change. When exactly one row is selected, it fills the
        /// payment totals, stores the row's key and reloads the items grid.
        /// </summary>
        private void GridConsulta_RowSelect(object sender, Ext.Net.DirectEventArgs e)
        {
            try
            {
                var selectionModel = consulta.GridPanel.RowSelecionModel;

                // With zero or several rows selected it returns at once. The items store was
                // already emptied by the client before-script, and the hidden key keeps its old
                // value until the items filter clears it.
                if (selectionModel.SelectedRows.Count != 1)
                {
                    return;
                }

                var compraNaoFiscalVW = new CompraNaoFiscalVW();

                // Only the keys and Operacao ids are loaded from the view. That is all
                // CalculaFaturamento and the primary key below need.
                compraNaoFiscalVW = Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(
                                compraNaoFiscalVW,
                                ExpressionList.New(() => compraNaoFiscalVW.Id,
                                () => compraNaoFiscalVW.Empresa.Id,
                                () => compraNaoFiscalVW.Operacao.Id,
                                () => compraNaoFiscalVW.Operacao.Empresa.Id),
                                DetachedCriteria.NewFromKeys(compraNaoFiscalVW, selectionModel.SelectedRows.First().RecordID));

                this.CalculaFaturamento(compraNaoFiscalVW);

                // The key must be stored before Reload, since the reload triggers
                // gridCompraNaoFiscalItens_PrepareGridFilters, which reads it.
                this.CompraNaoFiscalSelecionadoHiddenField.SetValueCall(compraNaoFiscalVW.PrimaryKey);
                this.UcGridCompraNaoFiscalItens.Reload();
            }
            catch (Exception ex)
            {                
                PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
            }
        }

        /// <summary>
        /// Fills the five labels from payables totals of the entry's Operacao. Some labels sum two
        /// sources.
        /// </summary>
        private void CalculaFaturamento(CompraNaoFiscalVW compraNaoFiscal)
        {
            var valorDinheiro = OperacaoFaturamentoPagarBusiness.GetTotalLancadoDinheiro(compraNaoFiscal.Operacao);
            var valorCartao = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCartao(compraNaoFiscal.Operacao);
            // Prazo is boleto plus duplicata. For example, 100,00 in boletos and 50,00 in
            // duplicatas show 150,00.
            var valorBoletoDuplicata = OperacaoFaturamentoPagarBusiness.GetTotalLancadoBoleto(compraNaoFiscal.Operacao) + OperacaoFaturamentoPagarBusiness.GetTotalLancadoDuplicata(compraNaoFiscal.Operacao);
            var valorCheques = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCheque(compraNaoFiscal.Operacao);
            // Crédito is credit plus vale. For example, 30,00 plus 20,00 shows 50,00.
            var valorCredito = OperacaoFaturamentoPagarBusiness.GetTotalLancadoCredito(compraNaoFiscal.Operacao) + OperacaoFaturamentoPagarBusiness.GetTotalLancadoVale(compraNaoFiscal.Operacao);

            this.LblDinheiro.SetTextValue(valorDinheiro);
            this.LblCartao.SetTextValue(valorCartao);
            this.LblPrazo.SetTextValue(valorBoletoDuplicata);
            this.LblCheque.SetTextValue(valorCheques);
            this.LblCredito.SetTextValue(valorCredito);
        }

        /// <summary>
        /// Sets the items grid's pre-filters before each load: the selected entry's id and company
        /// when exactly one row is selected and a key is stored, otherwise a placeholder filter.
        /// </summary>
        private void gridCompraNaoFiscalItens_PrepareGridFilters()
        {
            var compraNaoFiscalItemVW = new CompraNaoFiscalItemVW();

            var selectionModel = consulta.GridPanel.RowSelecionModel;

            // The stored key must be non-null and non-empty. A single selection alone is not
            // enough, for example before GridConsulta_RowSelect has stored the key.
            if ((selectionModel.SelectedRows.Count == 1) && (this.CompraNaoFiscalSelecionadoHiddenField.StatelessValue != null)
                && !StringUtils.IsEmpty(this.CompraNaoFiscalSelecionadoHiddenField.StatelessValue.ToString()))
            {
                var compraNaoFiscalVW = new CompraNaoFiscalVW();

                // Parses the stored key string back into the view instance, so its Id and
                // Empresa.Id can serve as the two filter values.
                ManagedEntityUtils.SetPrimaryKey(compraNaoFiscalVW, this.CompraNaoFiscalSelecionadoHiddenField.StatelessValue.ToString());

                this.UcGridCompraNaoFiscalItens.ClearPreFilters();
                this.UcGridCompraNaoFiscalItens.AddPreFilter(() => compraNaoFiscalItemVW.CompraNaoFiscal.Id, compraNaoFiscalVW.Id, true);
                this.UcGridCompraNaoFiscalItens.AddPreFilter(() => compraNaoFiscalItemVW.CompraNaoFiscal.Empresa.Id, compraNaoFiscalVW.Empresa.Id, true);
            }
            else
            {
                this.CompraNaoFiscalSelecionadoHiddenField.SetValueCall("");
                this.UcGridCompraNaoFiscalItens.ClearPreFilters();
                // The hidden key is reset to empty, and the grid is filtered on an entry id of -1
                // instead of a selected entry's id.
                this.UcGridCompraNaoFiscalItens.AddPreFilter(() => compraNaoFiscalItemVW.CompraNaoFiscal.Id, -1, true);
            }
        }

        /// <summary>
        /// Configures the items grid on CompraNaoFiscalItemVW, ordered by item Id ascending,
        /// without pagination, footer toolbar or automatic load.
        /// </summary>
        private void gridCompraNaoFiscalItens_PrepareGrid(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
        {
            var compraNaoFiscalItemVW = new CompraNaoFiscalItemVW();

            args.GridPanel.SearchConfig.Title = "";
            args.GridPanel.SearchConfig.EntityInstance = compraNaoFiscalItemVW;
            args.GridPanel.EntityType = compraNaoFiscalItemVW.GetType();

            args.GridPanel.StorePrimary.AutoLoad = false;
            args.GridPanel.HasPagination = false;

            args.GridPanel.SearchConfig.Order = OrderBy.NewList(() => compraNaoFiscalItemVW.Id);

            args.GridPanel.FooterToolBar.Visible = false;

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Código",
                Width = 80,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.Ean, new ColumnMetaData
            {
                Sortable = true,
                Header = "Ean",
                Width = 120,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.ProdutoEmbalagem.Id, new ColumnMetaData
            {
                Sortable = true,
                Header = "Embalagem",
                Width = 100,
                Renderer = new IntegerRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.Descricao, new ColumnMetaData
            {
                Sortable = true,
                Header = "Descrição",
                Width = 300,
                Renderer = new TextRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.ValorUnitarioBruto, new ColumnMetaData
            {
                Header = "Valor Un.",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.DescontoProdutoValor, new ColumnMetaData
            {
                Header = "Desconto",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.DescontoValor, new ColumnMetaData
            {
                Header = "Desc. Final",
                Width = 100,
                Renderer = new DoubleRenderer()
            });

            // Quantities are shown with four decimal places. Money columns use the DoubleRenderer
            // default format.
            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.Quantidade, new ColumnMetaData
            {
                Sortable = true,
                Header = "Qtde",
                Width = 80,
                Renderer = new DoubleRenderer("0.0000")
            });

            ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => compraNaoFiscalItemVW.ValorTotalLiquido, new ColumnMetaData
            {
                Sortable = true,
                Header = "Total",
                Width = 100,
            });
        }
        #endregion
    }
}

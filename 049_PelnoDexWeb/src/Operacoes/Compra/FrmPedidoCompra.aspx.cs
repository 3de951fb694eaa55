/*
 * Lists purchase orders in a consultation grid with an action menu, a south panel that shows the
 * items of the selected order, and a row of labels with that order's payment totals. OnInit builds
 * the menu items, the south panel with the item grid and its two hidden fields, and the totals
 * labels; Page_Load then wires the grids' prepare, filter and selection events to those controls.
 * When exactly one order row is selected, the totals are recomputed, the order's key is stored in
 * a hidden field and the item grid is reloaded; the item grid's filter step reads that key back to
 * restrict items to the order. The menu actions add, edit, detail, print, mark as checked or
 * cancel an order, and each handler shows any exception's message instead of letting it propagate.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Core;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.Relatorios.Operacoes.Compra;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using System;
using System.Linq;

namespace PelnoDex.Web.Operacoes.Compra {
	public partial class FrmPedidoCompra : WPGenerica {
		/// <summary>
		/// Item grid created in SouthLayout. Its rows are limited by the pre-filters that
		/// gridPedidoCompraItens_PrepareGridFilters builds from PedidoCompraSelecionadoHiddenField.
		/// </summary>
		public UcGridPanel UcGridPedidoCompraItens { get; set; }

		/// <summary>
		/// Carries the primary key of the single selected order between requests.
		/// GridConsulta_RowSelect sets it, and the item grid's filter step reads it, or resets it
		/// to an empty string when no single row is selected.
		/// </summary>
		public PHidden PedidoCompraSelecionadoHiddenField { get; set; }

		/// <summary>
		/// Assigned as the item grid's HiddenPreFilters in Page_Load, so the item grid keeps its
		/// pre-filters in this field.
		/// </summary>
		public PHidden GridPedidoCompraItensHiddenPreFilters { get; set; }

		/// <summary>
		/// Panel placed in the consultation grid's south region; it holds the item grid.
		/// </summary>
		public PPanel PnlPedidoCompraItem { get; set; }

		/// <summary>
		/// The five totals labels start at "0,00" from ConfigureFaturamentoInfo and are overwritten
		/// only by CalculaFaturamento when a single order is selected.
		/// </summary>
		public PDynamicLabel LblDinheiro { get; set; }

		public PDynamicLabel LblCartao { get; set; }

		/// <summary>
		/// Shows the boleto and duplicata totals added together.
		/// </summary>
		public PDynamicLabel LblPrazo { get; set; }

		public PDynamicLabel LblCheque { get; set; }

		/// <summary>
		/// Shows the credit and vale totals added together.
		/// </summary>
		public PDynamicLabel LblCredito { get; set; }

		#region "Life Cycle Methods"

		/// <summary>
		/// Makes the static grid setup call with the request context before OnInit creates any
		/// UcGridPanel, so it precedes creation of the item grid.
		/// </summary>
		protected override void OnPreInit(EventArgs e) {
			base.OnPreInit(e);
			UcGridPanel.SetLockingGridView(Context);
		}


		/// <summary>
		/// ASP.NET dispatches events only to dynamically created controls that are recreated on
		/// every request, so the menu, panel and labels are rebuilt here each time, not only on the
		/// first load.
		/// </summary>
		protected override void OnInit(EventArgs e) {
			base.OnInit(e);

			// Each action is a menu item added to the consultation grid's actions menu, and its
			// click raises a server-side DirectEvent handled by the matching method below.
			Ext.Net.MenuItem menuLancarPedidoCompra = new Ext.Net.MenuItem();
			menuLancarPedidoCompra.ID = "menuLancarPedidoCompra";
			menuLancarPedidoCompra.Text = "Lançar Pedido de Compra ";
			menuLancarPedidoCompra.IconCls = "css-class-btnIncluir";
			menuLancarPedidoCompra.DirectEvents.Click.Event += menuLancarPedidoCompra_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuLancarPedidoCompra);

			Ext.Net.MenuItem menuEditar = new Ext.Net.MenuItem();
			menuEditar.ID = "btnEditar";
			menuEditar.Text = "Editar";
			menuEditar.IconCls = "css-class-btnEditar";
			menuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuEditar);

			Ext.Net.MenuItem menuDetalhar = new Ext.Net.MenuItem();
			menuDetalhar.ID = "btnDetalhar";
			menuDetalhar.Text = "Detalhar";
			menuDetalhar.IconCls = "css-class-btnDetalhar";
			menuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuDetalhar);

			Ext.Net.MenuItem menuConferido = new Ext.Net.MenuItem();
			menuConferido.ID = "menuConferido";
			menuConferido.Text = "Conferido";
			menuConferido.IconCls = "css-class-btnConfirmar";
			menuConferido.DirectEvents.Click.Event += menuConferido_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuConferido);

			Ext.Net.MenuItem menuImprimir = new Ext.Net.MenuItem();
			menuImprimir.ID = "menuImprimir";
			menuImprimir.Text = "Imprimir";
			menuImprimir.IconCls = "css-class-icon-print";
			menuImprimir.DirectEvents.Click.Event += menuImprimir_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuImprimir);

			Ext.Net.MenuItem menuCancelar = new Ext.Net.MenuItem();
			menuCancelar.ID = "menuCancelar";
			menuCancelar.Text = "Cancelar";
			menuCancelar.IconCls = "css-class-btnCancelar";
			// Cancel is wired as a client-side yes/no confirmation rather than a DirectEvent. The
			// answer reaches menuCancelar_DirectClick, a DirectMethod that takes a bool and does
			// nothing when the bool is false.
			menuCancelar.Listeners.Click.Handler = MessageUtils.ConfirmYesNullActionOnNoConfigure("Confirmação", "Deseja realmente cancelar o pedido?", menuCancelar_DirectClick);
			GridConsulta.AddMenuItemAcoes(menuCancelar);
			
			GridConsulta.SetMenuUpload();
			// SouthLayout must run here, before Page_Load, which wires UcGridPedidoCompraItens and
			// its hidden field. Without it those properties are null, and the resulting error is
			// caught and shown by Page_Load.
			SouthLayout();
			ConfigureFaturamentoInfo();
		}

		/// <summary>
		/// Builds the nesting south panel → PnlPedidoCompraItem → UcGridPedidoCompraItens → two
		/// hidden fields, with the panel and the grid both 220 high and using FitLayout.
		/// </summary>
		private void SouthLayout() {

			PnlPedidoCompraItem = new PPanel();
			PnlPedidoCompraItem.ID = "pnlPedidoCompraItem";
			PnlPedidoCompraItem.Title = "Produtos";
			PnlPedidoCompraItem.Layout = "FitLayout";
			PnlPedidoCompraItem.Height = 220;
			PnlPedidoCompraItem.Padding = 0;
			this.GridConsulta.PanelSouth.ContentControls.Add(PnlPedidoCompraItem);

			UcGridPedidoCompraItens = new UcGridPanel();
			UcGridPedidoCompraItens.ID = "ucGridPedidoCompraItens";
			UcGridPedidoCompraItens.Height = 220;
			UcGridPedidoCompraItens.Border = true;
			UcGridPedidoCompraItens.Layout = "FitLayout";
			this.PnlPedidoCompraItem.ContentControls.Add(UcGridPedidoCompraItens);
			// The IDs are set explicitly so the hidden fields have the same IDs on each request;
			// both are added inside the item grid.
			PedidoCompraSelecionadoHiddenField = new PHidden();
			PedidoCompraSelecionadoHiddenField.ID = "pedidoCompraSelecionadoHiddenField";
			GridPedidoCompraItensHiddenPreFilters = new PHidden();
			GridPedidoCompraItensHiddenPreFilters.ID = "gridPedidoCompraItensHiddenPreFilters";
			this.UcGridPedidoCompraItens.ContentControls.Add(PedidoCompraSelecionadoHiddenField);
			this.UcGridPedidoCompraItens.ContentControls.Add(GridPedidoCompraItensHiddenPreFilters);
		}

		/// <summary>
		/// Creates the five totals labels with captions and a "0,00" starting text, each with its
		/// own label width, and places them in a table in the consultation grid's pre-config panel.
		/// </summary>
		private void ConfigureFaturamentoInfo() {

			LblDinheiro = new PDynamicLabel();
			LblDinheiro.ID = "lblDinheiro";
			LblDinheiro.LabelCls = "";
			LblDinheiro.TextCls = "";
			LblDinheiro.LabelWidth = 55;
			LblDinheiro.TextWidth = 40;
			LblDinheiro.Label = "Dinheiro:";
			LblDinheiro.Text = "0,00";
			LblDinheiro.IsColor = true;
			LblDinheiro.TextAlignment = Alignment.Left;

			LblCartao = new PDynamicLabel();
			LblCartao.ID = "lblCartao";
			LblCartao.LabelCls = "";
			LblCartao.TextCls = "";
			LblCartao.LabelWidth = 45;
			LblCartao.TextWidth = 40;
			LblCartao.Label = "Cartão:";
			LblCartao.Text = "0,00";
			LblCartao.IsColor = true;
			LblCartao.TextAlignment = Alignment.Left;

			LblPrazo = new PDynamicLabel();
			LblPrazo.ID = "lblPrazo";
			LblPrazo.LabelCls = "";
			LblPrazo.TextCls = "";
			LblPrazo.LabelWidth = 40;
			LblPrazo.TextWidth = 40;
			LblPrazo.Label = "Prazo:";
			LblPrazo.Text = "0,00";
			LblPrazo.IsColor = true;
			LblPrazo.TextAlignment = Alignment.Left;

			LblCheque = new PDynamicLabel();
			LblCheque.ID = "lblCheque";
			LblCheque.LabelCls = "";
			LblCheque.TextCls = "";
			LblCheque.LabelWidth = 50;
			LblCheque.TextWidth = 40;
			LblCheque.Label = "Cheque:";
			LblCheque.Text = "0,00";
			LblCheque.IsColor = true;
			LblCheque.TextAlignment = Alignment.Left;

			LblCredito = new PDynamicLabel();
			LblCredito.ID = "lblCredito";
			LblCredito.LabelCls = "";
			LblCredito.TextCls = "";
			LblCredito.LabelWidth = 50;
			LblCredito.TextWidth = 40;
			LblCredito.Label = "Crédito:";
			LblCredito.Text = "0,00";
			LblCredito.IsColor = true;
			LblCredito.TextAlignment = Alignment.Left;

			// One cell per label, each with its own CSS class, added in the order Dinheiro,
			// Cartão, Prazo, Cheque, Crédito.
			var infoTable = new TableLayout {
				Columns = 6,
				Cls = "css-cell-table"
			};

			var cellDinheiro = new Cell {
				CellCls = "css-cell-dinheiro"
			};
			cellDinheiro.Items.Add(LblDinheiro);
			var cellcartao = new Cell {
				CellCls = "css-cell-cartao"
			};
			cellcartao.Items.Add(LblCartao);
			var cellPrazo = new Cell {
				CellCls = "css-cell-prazo"
			};
			cellPrazo.Items.Add(LblPrazo);
			var cellCheque = new Cell {
				CellCls = "css-cell-cheque"
			};
			cellCheque.Items.Add(LblCheque);
			var cellCredito = new Cell {
				CellCls = "css-cell-credito"
			};
			cellCredito.Items.Add(LblCredito);

			infoTable.Cells.Add(cellDinheiro);
			infoTable.Cells.Add(cellcartao);
			infoTable.Cells.Add(cellPrazo);
			infoTable.Cells.Add(cellCheque);
			infoTable.Cells.Add(cellCredito);


			this.GridConsulta.PanelPreConfig.ContentControls.Add(infoTable);

		}

		/// <summary>
		/// Prints the selected order after loading only its Id and Estado. No selection, or an
		/// order whose state is Aberto, raises an exception whose message is shown; any other state
		/// opens the report in a tab of the grid's tab panel.
		/// </summary>
		private void menuImprimir_DirectClick(object sender, DirectEventArgs e) {
			try {

				// The fresh instance only gives the lambdas a variable whose property paths they
				// can name; the returned entity replaces it.
				PedidoCompraVO pedidoCompra = new PedidoCompraVO();
				pedidoCompra = this.GridConsulta.GetSelectedEntity<PedidoCompraVO>(ExpressionList.New(() => pedidoCompra.Id, () => pedidoCompra.Estado));

				if (pedidoCompra == null) {
					throw new Exception("É necessário selecionar uma linha do grid!");
				}

				if (pedidoCompra.Estado == PedidoCompraEstadoEnum.Aberto) {
					throw new Exception("Não é possível imprimir um pedido em aberto.");
				}

				string tabID = this.GridConsulta.TabPanel.ClientID;
				PedidoCompraReportUtils.PrintPedidoCompraTab(this.Page, tabID, pedidoCompra);
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Opens the order operation page in a new tab in Incluir mode, with no primary key. The
		/// page is looked up by its virtual path, and the URL becomes "&lt;page
		/// url&gt;?OperacaoTipo=&lt;Incluir as integer&gt;".
		/// </summary>
		protected void menuLancarPedidoCompra_DirectClick(object sender, DirectEventArgs e) {
			try {
				PageVO p = Repository.Paginas["~/Operacoes/Compra/FrmPedidoCompraOperacao.aspx"];
				string url = string.Format("{0}?OperacaoTipo={1}", p.Url, PelnoDex.Web.Gui.Enumeradores.OperacaoTipoEnum.Incluir.ToInteger());

				ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Lançar Pedido de Compra", this.Page, url);
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Reopens the selected order for editing. Cancelled orders are refused. Every other order
		/// is saved with state Aberto before the edit tab opens, so the order stays open even if
		/// the tab is closed unchanged, and no tab opens if the save throws.
		/// </summary>
		protected void menuEditar_DirectClick(object sender, DirectEventArgs e) {
			try {
				PedidoCompraVO pedidoCompra = new PedidoCompraVO();
				pedidoCompra = this.GridConsulta.GetSelectedEntity<PedidoCompraVO>(ExpressionList.New(() => pedidoCompra.Id, () => pedidoCompra.Estado));
				if (pedidoCompra == null) {
					throw new Exception("É necessário selecionar uma linha do grid!");
				}

				if (pedidoCompra.Estado.In(new[] { PedidoCompraEstadoEnum.Cancelado })) {
					throw new Exception("Não é possível editar um pedido cancelado.");
				}

				// Only the properties in this list are written by SaveSingleOperation. It starts
				// with Estado and gains the reopening date and user only for an order that was
				// Conferido.
				var properties = ExpressionList.NewList(() => pedidoCompra.Estado);
				// A Conferido order also records who reopened it and when, and the user is told it
				// had already been checked.
				if (pedidoCompra.Estado.In(new[] { PedidoCompraEstadoEnum.Conferido })) {
					UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
					properties.Add(() => pedidoCompra.DataReabertura);
					properties.Add(() => pedidoCompra.UsuarioReabertura);
					pedidoCompra.DataReabertura = DateTime.Now;
					pedidoCompra.UsuarioReabertura = usuario;
					ControlUtils.ShowMessageBox("O pedido foi reaberto porém já estava conferido.");
				}
				// Set after the Conferido test, because that test must see the state as it was
				// loaded.
				pedidoCompra.Estado = PedidoCompraEstadoEnum.Aberto;
				EntityUtils.SaveSingleOperation(pedidoCompra, properties.ToArray());

				PageVO p = Repository.Paginas["~/Operacoes/Compra/FrmPedidoCompraOperacao.aspx"];
				// The primary key is passed encrypted in the query string together with the Editar
				// operation type.
				string url = string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}", p.Url, EncryptUtils.Encrypt(pedidoCompra.PrimaryKey), OperacaoTipoEnum.Editar.ToInteger());

				ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Lançar Pedido de Compra", this.Page, url);
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Opens the operation page read-only in Detalhar mode. It reads the record ID from the row
		/// selection model instead of loading the entity, applies no state check, and shows a
		/// message box rather than an error when SelectedIndex is below zero, meaning nothing is
		/// selected.
		/// </summary>
		protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e) {
			try {
				RowSelectionModel sm = this.GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel;
				if (sm.SelectedIndex < 0) {
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
					return;
				}

				PageVO p = Repository.Paginas["~/Operacoes/Compra/FrmPedidoCompraOperacao.aspx"];
				string url = string.Format("{0}?PrimaryKey={1}&OperacaoTipo={2}", p.Url, EncryptUtils.Encrypt(sm.SelectedRecordID), OperacaoTipoEnum.Detalhar.ToInteger());

				ControlUtils.ShowTabCadOperacao(this.GridConsulta.TabPanel.ClientID, null, "Lançar Pedido de Compra", this.Page, url);
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Runs after the cancel confirmation. It refuses an order that is already cancelled, or
		/// one with any item whose checked quantity is above zero. Otherwise it stamps state, date
		/// and user, saves only those three properties and reloads the grid.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Compra", ShowMask = true)]
		public void menuCancelar_DirectClick(bool value) {

			try {
				if (!value) {
					return;
				}
				PedidoCompraVO pedidoCompra = new PedidoCompraVO();
				// Empresa.Id is loaded along with Id because the conference lookup below matches
				// the order on both.
				pedidoCompra = this.GridConsulta.GridPanel.GetSelectedEntity<PedidoCompraVO>(ExpressionList.New(() => pedidoCompra.Id, () => pedidoCompra.Empresa.Id, () => pedidoCompra.Estado));
				if (pedidoCompra == null) {
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
					return;
				}
				if (pedidoCompra.Estado == PedidoCompraEstadoEnum.Cancelado) {
					throw new Exception("Este pedido já está cancelado.");
				}

				// Looks up items of this order in the conference view with QuantidadeConferida >
				// 0. A single matching row is enough to block cancellation.
				PedidoCompraItemConferenciaVW pedidoItemConferencia = new PedidoCompraItemConferenciaVW();
				var conferido = EntityUtils.GetAll<PedidoCompraItemConferenciaVW>(
					pedidoItemConferencia,
					ExpressionList.New(() => pedidoItemConferencia.PedidoCompra.Id, () => pedidoItemConferencia.PedidoCompra.Empresa.Id),
					DetachedCriteria.New(() => pedidoItemConferencia.PedidoCompra.Id == pedidoCompra.Id, () => pedidoItemConferencia.PedidoCompra.Empresa.Id == pedidoCompra.Empresa.Id, () => pedidoItemConferencia.QuantidadeConferida > 0)
				);
				if (conferido.Count > 0) {
					throw new Exception("Não é possível cancelar pedidos que tiveram itens conferidos com notas fiscais.");
				}

				UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
				pedidoCompra.Estado = PedidoCompraEstadoEnum.Cancelado;
				pedidoCompra.DataCancelamento = DateTime.Now;
				pedidoCompra.UsuarioCancelamento = usuario;
				EntityUtils.SaveSingleOperation(pedidoCompra, () => pedidoCompra.Estado, () => pedidoCompra.DataCancelamento, () => pedidoCompra.UsuarioCancelamento);
				// Reloads the grid so the row shows its new Cancelado state.
				GridConsulta.GridPanel.Reload();
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Marks the selected order as Conferido from any state other than Cancelado or Conferido,
		/// which raise errors. Only Estado is saved; unlike cancelling, no date or user is
		/// recorded. The grid is then reloaded to show the new state.
		/// </summary>
		protected void menuConferido_DirectClick(object sender, DirectEventArgs e) {
			try {
				PedidoCompraVO pedido = new PedidoCompraVO();
				pedido = this.GridConsulta.GridPanel.GetSelectedEntity<PedidoCompraVO>(ExpressionList.New(() => pedido.Id, () => pedido.Empresa.Id, () => pedido.Estado));
				if (pedido == null) {
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
					return;
				}
				if (pedido.Estado == PedidoCompraEstadoEnum.Cancelado) {
					throw new Exception("Não é possível marcar como conferido um pedido que está cancelado.");
				}
				if (pedido.Estado == PedidoCompraEstadoEnum.Conferido) {
					throw new Exception("Este pedido já está conferido.");
				}

				pedido.Estado = PedidoCompraEstadoEnum.Conferido;
				EntityUtils.SaveSingleOperation(pedido, () => pedido.Estado);

				GridConsulta.GridPanel.Reload();
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Runs after OnInit, so the item grid and hidden fields already exist when they are wired
		/// here. base.Page_Load is called first, and any error in the wiring is shown as an
		/// application error.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e) {
			base.Page_Load(sender, e);
			try {
				// The grid is given the master page's own master as its Master.
				this.GridConsulta.Master = (System.Web.UI.MasterPage)this.Master.Master;

				this.GridConsulta.PrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(GridConsultaFrmLoad);
				this.GridConsulta.PrepareGridFilters += new System.Action(GridConsultaPrepareGridFilters);
				// Supplies the selected order's operation to the consultation grid on demand
				// through GetOperacaoVO.
				this.GridConsulta.GetOperacaoVO = GetOperacaoVO;

				// The client runs blockScreen and empties the item store before the server
				// row-select handler, and unblockScreen afterwards. GridConsultaFrmLoad repeats
				// this setup with a GridConsultaRowDeselect() call added to the before-script.
				this.GridConsulta.GridPanel.ConfigMultiSelectionSelectionChange(this.GridConsulta.GridPanel.RowSelecionModel, this.GridConsulta_RowSelect, "blockScreen();" + ExtHelper.StoreRemoveAll(UcGridPedidoCompraItens.StorePrimary), "unblockScreen();");

				// The item grid gets its prepare and filter handlers, stores its pre-filters in
				// the hidden field, and runs with no page id and no pagination.
				this.UcGridPedidoCompraItens.PrepareGrid += new UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(gridPedidoCompraItens_PrepareGrid);
				this.UcGridPedidoCompraItens.HiddenPreFilters = GridPedidoCompraItensHiddenPreFilters;
				this.UcGridPedidoCompraItens.PrepareGridFilters += new System.Action(gridPedidoCompraItens_PrepareGridFilters);
				this.UcGridPedidoCompraItens.HasPageId = false;
				UcGridPedidoCompraItens.HasPagination = false;
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}

		}

		/// <summary>
		/// Returns the Operacao of the selected order, loading only that property by the record
		/// key. With zero or several rows selected, or on any failure, it shows a message box and
		/// returns null.
		/// </summary>
		private OperacaoVO GetOperacaoVO() {
			try {

				var sm = this.GridConsulta.GridPanel.SelectionModel[0] as Ext.Net.RowSelectionModel;
				if (sm.SelectedRows.Count < 1) {
					throw new Exception("É necessário selecionar uma linha do grid!");
				}
				if (sm.SelectedRows.Count > 1) {
					throw new Exception("Selecione apenas uma linha do grid.");
				}

				PedidoCompraVW pedidoCompraVW = new PedidoCompraVW();
				var vw = EntityUtils.GetEntityByCriteria<PedidoCompraVW>(pedidoCompraVW, ExpressionList.New(() => pedidoCompraVW.Operacao), DetachedCriteria.NewFromKeys(pedidoCompraVW, sm.SelectedRecordID));
				return vw.Operacao;
			}
			catch (Exception ex) {
				ControlUtils.ShowMessageBox(ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Filters for the consultation grid: Empresa with extra settings, then Pedido, Fornecedor,
		/// Estado, and Between ranges for the emission and forecast dates. Afterwards the grid is
		/// passed to EmpresaUtils.ControleGridUsuarioPorEmpresa.
		/// </summary>
		private void GridConsultaPrepareGridFilters() {
			PedidoCompraVW entityInstance = new PedidoCompraVW();
			this.GridConsulta.GridPanel.InitFilters(entityInstance, false, false, false);
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Id, "Pedido");
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Fornecedor, "Fornecedor");
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.Estado, "Estado");
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataEmissao, OperatorEnum.Between, "Emissão");
			this.GridConsulta.GridPanel.AddFilter(() => entityInstance.DataPrevisao, OperatorEnum.Between, "Previsão");
			Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(this.GridConsulta.GridPanel);
		}

		/// <summary>
		/// Configures the order grid when it is prepared: the view entity, no automatic load, no
		/// pagination, ordering by emission date, and the columns. The page title is then taken
		/// from the grid title.
		/// </summary>
		private void GridConsultaFrmLoad(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args) {
			PedidoCompraVW entityInstance = new PedidoCompraVW();
			args.GridPanel.SearchConfig.Title = "Pedidos de Compra";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.StorePrimary.AutoLoad = false;
			args.GridPanel.HasPagination = false;
			args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.DataEmissao);
			this.GridConsulta.GridPanel.ConfigMultiSelectionSelectionChange(this.GridConsulta.GridPanel.RowSelecionModel, this.GridConsulta_RowSelect, "blockScreen();" + ExtHelper.StoreRemoveAll(UcGridPedidoCompraItens.StorePrimary) + "GridConsultaRowDeselect();", "unblockScreen();");


			// The first column shows a camera icon when PrimeiroAnexo is not null and stays empty
			// otherwise.
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.PrimeiroAnexo, new ColumnMetaData() { Sortable = false, Header = "", Fixed = true, Width = 25, Renderer = new ConditionalRenderer(new ImageRenderer { ImageClass = "css-class-icon-Camera", Renderer = new EmptyRenderer() }, new EmptyRenderer(), x => x != null) });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Empresa.Id, new ColumnMetaData() { Sortable = true, Header = "Empresa", Width = 80, Renderer = new IntegerRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Estado, new ColumnMetaData() { Sortable = true, Header = "Estado", Width = 100, Renderer = new EnumRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Fornecedor.Id, new ColumnMetaData() { Sortable = true, Header = "Fornecedor", Width = 100, Renderer = new IntegerRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Fornecedor.Pessoa.NomeRazao, new ColumnMetaData() { Sortable = true, Header = "Fornecedor Desc.", Width = 300 });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataEmissao, new ColumnMetaData() { Width = 120, Header = "Emissão", Renderer = new DateRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DataPrevisao, new ColumnMetaData() { Width = 120, Header = "Previsão", Renderer = new DateRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalLiquido, new ColumnMetaData() { Width = 100, Header = "Total", Renderer = new DoubleRenderer(), Alignment = Alignment.Center });

			this.Master.Title = args.GridPanel.SearchConfig.Title;

		}

		/// <summary>
		/// Acts only when exactly one row is selected. With none or several, it returns early; the
		/// item store has already been emptied on the client and the totals labels keep their last
		/// values.
		/// </summary>
		private void GridConsulta_RowSelect(object sender, DirectEventArgs e) {
			try {
				var selectedModel = this.GridConsulta.GridPanel.RowSelecionModel as RowSelectionModel;
				if (selectedModel.SelectedRows.Count != 1) {
					return;
				}
				var pedidoCompraVW = new PedidoCompraVW();
				// Loads only the keys of the order and of its operation, which is enough to build
				// PrimaryKey and to pass the operation to CalculaFaturamento.
				pedidoCompraVW = EntityUtils.GetEntityByCriteria(pedidoCompraVW, ExpressionList.New(() => pedidoCompraVW.Id, () => pedidoCompraVW.Empresa.Id, () => pedidoCompraVW.Operacao.Id, () => pedidoCompraVW.Operacao.Empresa.Id), DetachedCriteria.NewFromKeys(pedidoCompraVW, selectedModel.SelectedRows.First().RecordID));

				CalculaFaturamento(pedidoCompraVW);
				// The key is stored before Reload because the item grid's filter step reads it
				// from this hidden field.
				PedidoCompraSelecionadoHiddenField.SetValueCall(pedidoCompraVW.PrimaryKey);
				UcGridPedidoCompraItens.Reload();
			}
			catch (Exception ex) {
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Fills the totals labels with the amounts for the order's operation, one business query
		/// per payment kind. Prazo adds boleto and duplicata, and Crédito adds credit and vale; for
		/// example, boleto 100.00 plus duplicata 50.00 gives a Prazo of 150.00.
		/// </summary>
		private void CalculaFaturamento(PedidoCompraVW compraNaoFiscal) {
			decimal lancadoDinheiro = Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoDinheiro(compraNaoFiscal.Operacao);
			decimal lancadoCartao = Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoCartao(compraNaoFiscal.Operacao);
			decimal lancadoBoleto = Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoBoleto(compraNaoFiscal.Operacao) + Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoDuplicata(compraNaoFiscal.Operacao);
			decimal lancadoCheque = Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoCheque(compraNaoFiscal.Operacao);
			decimal lancadoCredito = Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoCredito(compraNaoFiscal.Operacao) + Business.Operacoes.FaturamentoPagar.OperacaoFaturamentoPagarBusiness.GetTotalLancadoVale(compraNaoFiscal.Operacao);

			LblDinheiro.SetTextValue(lancadoDinheiro);
			LblCartao.SetTextValue(lancadoCartao);
			LblPrazo.SetTextValue(lancadoBoleto);
			LblCheque.SetTextValue(lancadoCheque);
			LblCredito.SetTextValue(lancadoCredito);
		}

		/// <summary>
		/// Builds the item grid's pre-filters. With exactly one order row selected and a non-empty
		/// stored key, it rebuilds the order key from the stored string and filters items by order
		/// Id and Empresa.Id. Otherwise it clears the stored key and filters on order Id -1, so no
		/// items load as long as no order has that id.
		/// </summary>
		private void gridPedidoCompraItens_PrepareGridFilters() {
			PedidoCompraItemVW entityInstance = new PedidoCompraItemVW();
			var selectedModel = this.GridConsulta.GridPanel.RowSelecionModel as RowSelectionModel;
			if (selectedModel.SelectedRows.Count == 1 && this.PedidoCompraSelecionadoHiddenField.StatelessValue != null &&
				!string.IsNullOrEmpty(this.PedidoCompraSelecionadoHiddenField.StatelessValue.ToString())) {

				PedidoCompraVW pedidoCompra = new PedidoCompraVW();
				pedidoCompra.SetPrimaryKey(this.PedidoCompraSelecionadoHiddenField.StatelessValue.ToString());

				// Existing pre-filters are cleared first so that filters from an earlier selection
				// do not pile up.
				this.UcGridPedidoCompraItens.ClearPreFilters();
				this.UcGridPedidoCompraItens.AddPreFilter(() => entityInstance.PedidoCompra.Id, pedidoCompra.Id, true);
				this.UcGridPedidoCompraItens.AddPreFilter(() => entityInstance.PedidoCompra.Empresa.Id, pedidoCompra.Empresa.Id, true);
			}
			else {
				this.PedidoCompraSelecionadoHiddenField.SetValueCall("");
				this.UcGridPedidoCompraItens.ClearPreFilters();
				this.UcGridPedidoCompraItens.AddPreFilter(() => entityInstance.PedidoCompra.Id, -1, true);
			}
		}

		/// <summary>
		/// Configures the item grid: the item view entity, no automatic load, no pagination, no
		/// footer toolbar, ordering by item Id, and the columns below.
		/// </summary>
		private void gridPedidoCompraItens_PrepareGrid(UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args) {
			PedidoCompraItemVW entityInstance = new PedidoCompraItemVW();
			args.GridPanel.SearchConfig.Title = "";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.EntityType = entityInstance.GetType();
			args.GridPanel.StorePrimary.AutoLoad = false;
			args.GridPanel.HasPagination = false;
			args.GridPanel.SearchConfig.Order = Veltatec.Data.Framework.SqlCommand.OrderBy.NewList(() => entityInstance.Id);
			args.GridPanel.FooterToolBar.Visible = false;

			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Id, new ColumnMetaData() { Sortable = true, Header = "Código", Width = 80, Renderer = new IntegerRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Tipo, new ColumnMetaData() { Sortable = true, Header = "Tipo", Width = 120, Renderer = new EnumRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ProdutoEmbalagem.Id, new ColumnMetaData() { Sortable = true, Header = "Embalagem", Width = 100, Renderer = new IntegerRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Ean, new ColumnMetaData() { Sortable = true, Header = "Ean", Width = 120, Renderer = new TextRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Descricao, new ColumnMetaData() { Sortable = true, Header = "Descrição", Width = 300, Renderer = new TextRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorUnitarioBruto, new ColumnMetaData() { Header = "Vlr Unitário", Width = 100, Renderer = new DoubleRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescontoProdutoValor, new ColumnMetaData() { Header = "Desconto", Width = 100, Renderer = new DoubleRenderer() });
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.DescontoValor, new ColumnMetaData() { Header = "Desc. Final", Width = 100, Renderer = new DoubleRenderer() });
			// Quantities are shown with four decimal places.
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.Quantidade, new ColumnMetaData() { Sortable = true, Header = "Qtde", Width = 80, Renderer = new DoubleRenderer("0.0000") });
			// The total column sets no renderer, so it is shown with the grid's default rendering.
			args.GridPanel.SearchConfig.AddColumn(() => entityInstance.ValorTotalLiquido, new ColumnMetaData() { Sortable = true, Header = "Total", Width = 100 });
		}

		#endregion
	}
}

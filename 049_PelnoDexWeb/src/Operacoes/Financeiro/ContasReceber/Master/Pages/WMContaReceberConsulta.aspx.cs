/*
 * Lists receivable installments in a paged grid and hosts the actions that run on the selected
 * rows. OnInit builds the actions menu and hides items based on user preferences. Page_Load wires
 * the grid's preparation, filter and fill events on every request and resets the total labels on
 * first load. Most actions read the selected RecordIDs and reload each installment through
 * GetParcelasSelecionadas or GetParcelasEmAbertoSelecionadas, then save a few fields, cancel
 * inside one transaction, send WhatsApp messages, or open another page in a tab with encrypted
 * keys. Host pages supply EntityInstance and the Btn* titles and URLs, and subscribe to the events
 * to extend the grid, filters, totals and cancellation. The total labels also work as clickable
 * shortcuts that set the situação and due-date filters and fire a search.
 */
using Veltatec.Api.Boleto.Client;
using Veltatec.Base.Utils;
using Veltatec.Business;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Cadastros.WhatsApp;
using PelnoDex.Business.Enums;
using PelnoDex.Business.Operacoes.Financeiro;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber;
using PelnoDex.Business.Operacoes.Financeiro.ContasReceber.Recebimento;
using PelnoDex.Business.Preferencias.Usuario.Cadastro.Cliente;
using PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro;
using PelnoDex.Core;
using PelnoDex.Domain;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.Financeiro;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber;
using PelnoDex.Domain.Entities.Operacao.Financeiro.ContasReceber.Contracts;
using PelnoDex.Domain.Entities.Operacao.Servico.ContasReceber;
using PelnoDex.Domain.Entities.Sistema;
using PelnoDex.Web.Enuns;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.Helpers;
using PelnoDex.Web.UI.Entity;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Entity.Master.Pages;
using PelnoDex.Web.UI.Entity.Utils;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Web.UI;

namespace PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages
{
	public partial class WMContaReceberConsulta : WMGenericClass
	{
		/// <summary>
		/// Control IDs that ExecutarCustomSearch looks up in the grid's primary filter menu. The
		/// due-date range is found by appending ___0 (start) and ___1 (end) to FILTER_VENCIMENTO.
		/// </summary>
		public readonly string FILTER_SITUACAO = "situacaoFilter";
		public readonly string FILTER_VENCIMENTO = "dataVencimentoFilter";

		/// <summary>
		/// Holds NAME_SPACE plus this control's ClientID. OnInit sets it, and it builds the
		/// browser-side call strings for the DirectMethod handlers, both for the total labels and
		/// for the TipoFiltro start-up search.
		/// </summary>
		private string methodNameSpace;

		/// <summary>
		/// When true, GridConsultaFrmLoad turns on multi-selection and adds the client listeners
		/// that refresh the selection totals. Set it to false before the grid is prepared to keep
		/// single selection.
		/// </summary>
		public bool IsMultiSelection { get; set; } = true;
		/// <summary>
		/// Titles and target URLs of the pages opened by the Incluir, Detalhar, Editar and
		/// Recebimento actions, supplied by the host page. BtnBaixarUrl must equal a registered
		/// page Url, because menuRecebimento looks the page up by it to get its Id.
		/// </summary>
		public string BtnIncluirTitle { get; set; }
		public string BtnIncluirUrl { get; set; }
		public string BtnDetalharTitle { get; set; }
		public string BtnDetalharUrl { get; set; }
		public string BtnEditarTitle { get; set; }
		public string BtnEditarUrl { get; set; }
		public string BtnBaixarTitle { get; set; }
		public string BtnBaixarUrl { get; set; }

		/// <summary>
		/// Extension points for the host page. OnAddAcao adds menu actions. PrepareGrid and
		/// PrepareGridFilters adjust the grid and its filters. FillDataComplete receives the
		/// criteria after each fill, only when totals are shown. SetQueryStringDocTipo fills the
		/// DocTipo of the receipt URL. OnCancelarParcela runs inside the cancellation transaction.
		/// </summary>
		public event Action OnAddAcao;
		public event Action<ConsultaEventArgs> PrepareGrid;
		public event Action PrepareGridFilters;
		public event Action<DetachedCriteria> FillDataComplete;
		public event Func<string, string> SetQueryStringDocTipo;
		public event Action<IEntityManager, DocumentoParcelaReceberVO> OnCancelarParcela;

		/// <summary>
		/// Exposed so host pages can reach the print item, which runs the client function
		/// menuImprimirFn instead of a server event.
		/// </summary>
		public PMenuItem MenuImprimir { get; private set; }

		/// <summary>
		/// Entity that drives the grid's search and filters. GridConsultaFrmLoad calls GetType on
		/// it, so it must be set before the grid is prepared.
		/// </summary>
		public IEntity EntityInstance { get; set; }

		/// <summary>
		/// Each total lives only in its label. The setter writes the value into the label and the
		/// getter parses the label text back with ToDecimalPTBR, so reading returns whatever is
		/// displayed.
		/// </summary>
		public decimal TotalVencer
		{
			get { return lblVencer.GetTextValue().ToDecimalPTBR(); }
			set { lblVencer.SetTextValue(value); }
		}

		public decimal TotalVencidas
		{
			get { return lblVencidas.GetTextValue().ToDecimalPTBR(); }
			set { lblVencidas.SetTextValue(value); }
		}

		public decimal TotalVenceHoje
		{
			get { return lblVenceHoje.GetTextValue().ToDecimalPTBR(); }
			set { lblVenceHoje.SetTextValue(value); }
		}

		public decimal TotalRecebidas
		{
			get { return lblRecebido.GetTextValue().ToDecimalPTBR(); }
			set { lblRecebido.SetTextValue(value); }
		}

		public decimal TotalEmitidas
		{
			get { return lblEmitidas.GetTextValue().ToDecimalPTBR(); }
			set { lblEmitidas.SetTextValue(value); }
		}

		public decimal TotalJuros
		{
			get { return lblJuros.GetTextValue().ToDecimalPTBR(); }
			set { lblJuros.SetTextValue(value); }
		}

		public decimal TotalJurosSelecionado
		{
			get { return lblJurosSelecionado.GetTextValue().ToDecimalPTBR(); }
			set { lblJurosSelecionado.SetTextValue(value); }
		}

		public decimal TotalMulta
		{
			get { return lblMulta.GetTextValue().ToDecimalPTBR(); }
			set { lblMulta.SetTextValue(value); }
		}

		public decimal TotalComJuros
		{
			get { return lblTotalCJuros.GetTextValue().ToDecimalPTBR(); }
			set { lblTotalCJuros.SetTextValue(value); }
		}

		public decimal TotalSelecionado
		{
			get { return lblTotalSelecionado.GetTextValue().ToDecimalPTBR(); }
			set { lblTotalSelecionado.SetTextValue(value); }
		}

		public decimal TotalSelecionadoAberto
		{
			get { return lblTotalSelecionadoAberto.GetTextValue().ToDecimalPTBR(); }
			set { lblTotalSelecionadoAberto.SetTextValue(value); }
		}


		public decimal TotalSelecionadoAbertoComJuros
		{
			get { return lblTotalSelecionadoAbertoComJuros.GetTextValue().ToDecimalPTBR(); }
			set { lblTotalSelecionadoAbertoComJuros.SetTextValue(value); }
		}

		

		public decimal TotalEmAberto
		{
			get { return lblEmAberto.GetTextValue().ToDecimalPTBR(); }
			set { lblEmAberto.SetTextValue(value); }
		}

		/// <summary>
		/// Unlike the totals, these write Text formatted by FormatNumber(2, 0) and read it back
		/// with ToDecimalPTBR. The matching Label properties change the caption shown beside each
		/// value.
		/// </summary>
		public decimal Documento1
		{
			get { return lblDocumento1.Text.ToDecimalPTBR(); }
			set { lblDocumento1.Text = value.FormatNumber(2, 0); }
		}
		public string Documento1Label
		{
			get { return lblDocumento1.Label; }
			set { lblDocumento1.Label = value; }
		}
		public decimal Documento2
		{
			get { return lblDocumento2.Text.ToDecimalPTBR(); }
			set { lblDocumento2.Text = value.FormatNumber(2, 0); }
		}
		public string Documento2Label
		{
			get { return lblDocumento2.Label; }
			set { lblDocumento2.Label = value; }
		}
		public decimal Documento3
		{
			get { return lblDocumento3.Text.ToDecimalPTBR(); }
			set { lblDocumento3.Text = value.FormatNumber(2, 0); }
		}
		public string Documento3Label
		{
			get { return lblDocumento3.Label; }
			set { lblDocumento3.Label = value; }
		}

		/// <summary>
		/// Backed by a hidden field. A missing value reads as an empty string rather than null, and
		/// writes go through SetValueCall.
		/// </summary>
		public String CriteriaEncrypt
		{
			get { return HiddenCriteriaEncrypt.StatelessValue == null ? "" : HiddenCriteriaEncrypt.StatelessValue.ToString(); }
			set { HiddenCriteriaEncrypt.SetValueCall(value); }
		}

		/// <summary>
		/// Must equal the Namespace of the DirectMethod attributes below, because methodNameSpace
		/// is built from it to call those methods from the browser.
		/// </summary>
		public readonly string NAME_SPACE = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages";

		/// <summary>
		/// Builds the action menu in a fixed order on every request, so each item and its click
		/// handler exist again when a postback arrives. The preference checks that hide items run
		/// only on the first load.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			methodNameSpace = NAME_SPACE + "." + this.ClientID;
			// Fixed page size of 100 rows per grid page.
			GridConsulta.GridPanel.PageSize = 100;

			UsuarioVO usuario = PageUtils.GetUsuarioLogado(Page);
			EmpresaVO empresa = PageUtils.GetEmpresaLogada(Page);

			PMenuItem MenuIncluir = new PMenuItem();
			MenuIncluir.ID = "menuIncluir";
			MenuIncluir.Text = "Incluir";
			MenuIncluir.IconCls = "css-class-btnIncluir";
			// DirectEvent click handlers are attached each time OnInit runs, because dynamically
			// created controls and their handlers must be recreated for every request.
			MenuIncluir.DirectEvents.Click.Event += menuIncluir_DirectClick;
			GridConsulta.AddMenuItemAcoes(MenuIncluir);

			PMenuItem MenuDetalhar = new PMenuItem();
			MenuDetalhar.ID = "menuDetalhar";
			MenuDetalhar.Text = "Detalhar";
			MenuDetalhar.IconCls = "css-class-btnDetalhar";
			MenuDetalhar.DirectEvents.Click.Event += menuDetalhar_DirectClick;
			GridConsulta.AddMenuItemAcoes(MenuDetalhar);

			PMenuItem menuExibirRecebimentoOrigem = new PMenuItem();
			menuExibirRecebimentoOrigem.ID = "menuExibirRecebimentoOrigem";
			menuExibirRecebimentoOrigem.Text = "Exibir Recebimento de Origem";
			menuExibirRecebimentoOrigem.IconCls = "css-class-btnDetalhar";
			menuExibirRecebimentoOrigem.DirectEvents.Click.Event += menuExibirRecebimentoOrigem_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuExibirRecebimentoOrigem);

			PMenuItem MenuEditar = new PMenuItem();
			MenuEditar.ID = "menuEditar";
			MenuEditar.Text = "Editar";
			MenuEditar.IconCls = "css-class-btnEditar";
			MenuEditar.DirectEvents.Click.Event += menuEditar_DirectClick;
			GridConsulta.AddMenuItemAcoes(MenuEditar);

			PMenuItem menuPrevisao = new PMenuItem();
			menuPrevisao.ID = "menuPrevisao";
			menuPrevisao.Text = "Previsão";
			menuPrevisao.IconCls = "css-class-icon-ampulheta";
			menuPrevisao.DirectEvents.Click.Event += menuPrevisao_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuPrevisao);

			PMenuItem menuIncluirSPC = new PMenuItem();
			menuIncluirSPC.ID = "menuIncluirSPC";
			menuIncluirSPC.Text = "Incluir no SPC";
			menuIncluirSPC.IconCls = "css-class-btnEditar";
			menuIncluirSPC.DirectEvents.Click.Event += menuIncluirSPC_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuIncluirSPC);

			PMenuItem menuExibirVenda = new PMenuItem();
			menuExibirVenda.ID = "menuExibirVenda";
			menuExibirVenda.Text = "Exibir Itens da Venda";
			menuExibirVenda.IconCls = "css-class-btnDetalhar";
			menuExibirVenda.DirectEvents.Click.Event += menuExibirVenda_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuExibirVenda);

			PMenuItem menuRecebimento = new PMenuItem();
			menuRecebimento.ID = "menuRecebimento";
			menuRecebimento.Text = "Recebimento";
			menuRecebimento.IconCls = "css-class-icon-Pagamento";
			menuRecebimento.DirectEvents.Click.Event += menuRecebimento_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuRecebimento);

			PMenuItem menuDetalhesRecebimento = new PMenuItem();
			menuDetalhesRecebimento.ID = "menuDetalhesRecebimento";
			menuDetalhesRecebimento.Text = "Detalhar Recebimento";
			menuDetalhesRecebimento.IconCls = "css-class-icon-Pagamento";
			menuDetalhesRecebimento.DirectEvents.Click.Event += menuDetalhesRecebimento_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuDetalhesRecebimento);

			this.MenuImprimir = new PMenuItem();
			MenuImprimir.ID = "menuImprimir";
			MenuImprimir.Text = "Imprimir";
			MenuImprimir.IconCls = "css-class-icon-print";
			// Printing is handled in the browser by menuImprimirFn; no server handler is attached.
			MenuImprimir.Listeners.Click.Fn = "menuImprimirFn";
			GridConsulta.AddMenuItemAcoes(MenuImprimir);

			// Items that OnAddAcao subscribers add land here, after Imprimir and before the cancel
			// and WhatsApp items.
			OnAddAcao?.Invoke();

			PMenuItem menuCancelarRecebimento = new PMenuItem();
			menuCancelarRecebimento.ID = "menuCancelarRecebimento";
			menuCancelarRecebimento.Text = "Cancelar Recebimento";
			menuCancelarRecebimento.IconCls = "css-class-icon-cancelarRecebimento";
			menuCancelarRecebimento.DirectEvents.Click.Event += menuCancelarRecebimento_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuCancelarRecebimento);

			PMenuItem menuCancelamento = new PMenuItem();
			menuCancelamento.ID = "menuCancelamento";
			menuCancelamento.Text = "Cancelar";
			menuCancelamento.IconCls = "css-class-icon-cancelar";
			menuCancelamento.DirectEvents.Click.Event += menuCancelamento_DirectClick;
			// The raw expression runs in the browser when the item is clicked, so the answer of
			// the confirmar dialog is sent as ConfirmaCancelamento. menuCancelamento_DirectClick
			// returns without changes when it is false.
			menuCancelamento.DirectEvents.Click.ExtraParams.Add(new Parameter(
					"ConfirmaCancelamento",
					string.Format("confirmar('{0}')", "Confirmar cancelamento?"),
					ParameterMode.Raw
			));
			GridConsulta.AddMenuItemAcoes(menuCancelamento);

			PMenuItem menuEnviarCobrancaViaWhatsApp = new PMenuItem();
			menuEnviarCobrancaViaWhatsApp.ID = "menuEnviarCobrancaViaWhatsApp";
			menuEnviarCobrancaViaWhatsApp.Text = "Enviar cobrança via WhatsApp";
			menuEnviarCobrancaViaWhatsApp.IconCls = "css-class-icon-anexar";
			menuEnviarCobrancaViaWhatsApp.DirectEvents.Click.Event += MenuEnviarCobrancaViaWhatsApp_DirectClick;
			GridConsulta.AddMenuItemAcoes(menuEnviarCobrancaViaWhatsApp);

			// The attachment items are added only when Repository.HasGED returns true for the
			// logged company.
			if (Repository.HasGED(empresa))
			{
				PMenuItem menuAnexar = new PMenuItem();
				menuAnexar.ID = "menuAnexar";
				menuAnexar.Text = "Anexar Docs e Imagens";
				menuAnexar.IconCls = "css-class-icon-anexar";
				menuAnexar.DirectEvents.Click.Event += menuAnexar_DirectClick;
				GridConsulta.AddMenuItemAcoes(menuAnexar);

				PMenuItem menuExibirAnexos = new PMenuItem();
				menuExibirAnexos.ID = "menuExibirAnexos";
				menuExibirAnexos.Text = "Exibir Arquivos";
				menuExibirAnexos.IconCls = "css-class-icon-exibir-anexo";
				menuExibirAnexos.DirectEvents.Click.Event += menuExibirAnexos_DirectClick;
				GridConsulta.AddMenuItemAcoes(menuExibirAnexos);
			}

			// Whenever the grid prints its records, this adds the extra report parameters built
			// from this page.
			GridConsulta.GridPanel.ImprimiRegistrosAditionalParameters +=
				() => ReportUtils.GetImprimiRegistrosAditionalParameters(this.Page);

			/** Preferências do usuário **/
			if (!IsPostBack)
			{
				// Each preference check hides an item that was already added; the item stays in
				// the menu and only Visible changes. These checks run only on the first request.
				if (!PreferenciaUsuarioFinanceiroBusiness.IsIncluirContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					MenuIncluir.Visible = false;
				}

				if (!PreferenciaUsuarioFinanceiroBusiness.IsEditarContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					MenuEditar.Visible = false;
				}

				if (!PreferenciaUsuarioFinanceiroBusiness.IsIncluirSPC(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					menuIncluirSPC.Visible = false;
				}

				// One preference controls both the receipt entry and the receipt details items.
				if (!PreferenciaUsuarioFinanceiroBusiness.IsDocumentoRecebimento(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					menuRecebimento.Visible = false;
					menuDetalhesRecebimento.Visible = false;
				}

				if (!PreferenciaUsuarioFinanceiroBusiness.IsCancelarContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					menuCancelamento.Visible = false;
				}

				if (!PreferenciaUsuarioFinanceiroBusiness.IsCancelarRecebimento(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					menuCancelarRecebimento.Visible = false;
				}

				// Sets which button each date box passes focus to next.
				txtDataInclusaoSPC.NextComponentFocus = btnConfirmarIncluirSPC;
				txtDataPrevisao.NextComponentFocus = btnConfirmarPrevisao;

				// A TipoFiltro query string opens the page pre-filtered by queuing a browser call
				// to the same DirectMethod the matching total label triggers. Enum values other
				// than these three leave the filters untouched.
				if (!Request.QueryString["TipoFiltro"].IsEmpty())
				{
					FinanceiroTipoFiltroEnum tipoFiltro = Request.QueryString["TipoFiltro"].ToEnum<FinanceiroTipoFiltroEnum>();

					switch (tipoFiltro)
					{
						case FinanceiroTipoFiltroEnum.Vencidas:
							ControlUtils.Call(
									methodNameSpace + ".lbtnVencidas_Click()"
							);
							break;

						case FinanceiroTipoFiltroEnum.VenceHoje:
							ControlUtils.Call(
									methodNameSpace + ".lbtnVenceHoje_Click()"
							);
							break;

						case FinanceiroTipoFiltroEnum.AVencer:
							ControlUtils.Call(
									methodNameSpace + ".lbtnVencer_Click()"
							);
							break;
					}
				}
			}
		}

		/// <summary>
		/// Opens the SPC window for any non-empty selection. The stored inclusion date is prefilled
		/// only when exactly one row is selected; with several rows the cleared field starts empty.
		/// </summary>
		private void menuIncluirSPC_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = GridConsulta.GridPanel;
				var selectionModel = grid.RowSelecionModel;

				if (selectionModel.SelectedRows.Count == 0)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
					return;
				}

				// Clearing first stops a date typed for an earlier selection from carrying over.
				ControlUtils.LimpaTodosOsCamposNoContainer(windowIncluirSpc);

				if (selectionModel.SelectedRows.Count == 1)
				{
					DocumentoParcelaReceberVO documentoParcelaReceber = new DocumentoParcelaReceberVO();
					// Loads only DataInclusaoSPC for the selected RecordID.
					documentoParcelaReceber = EntityUtils.GetEntityByCriteria(
							documentoParcelaReceber,
							ExpressionList.New(
									() => documentoParcelaReceber.DataInclusaoSPC
							),
							DetachedCriteria.NewFromKeys(documentoParcelaReceber, selectionModel.SelectedRows.First().RecordID)
					);

					txtDataInclusaoSPC.SetTextValue(documentoParcelaReceber.DataInclusaoSPC);
				}

				windowIncluirSpc.Show();
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Applies the typed date to every selected installment, saving each one separately with
		/// only the four SPC fields. An empty date marks them as not in SPC but writes back the
		/// DataInclusaoSPC loaded from the record, so the earlier date stays stored.
		/// </summary>
		private void btnConfirmarIncluirSPC_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
				// The projection loads DataInclusaoSPC so that the value saved in the empty-date
				// case is the stored one.
				List<DocumentoParcelaReceberVO> parcelas = GetParcelasSelecionadas(ExpressionList.New(() => documentoParcelaReceberVO.DataInclusaoSPC));

				UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

				DateTime? dataInclusao = txtDataInclusaoSPC.GetDateTime();

				foreach (DocumentoParcelaReceberVO documentoParcelaReceber in parcelas)
				{
					documentoParcelaReceber.UsuarioInclusaoSPC = usuario;
					// User and log time are written in both branches, so removal from SPC is also
					// logged.
					documentoParcelaReceber.DataLogSPC = DateTime.Now;

					if (dataInclusao.HasValue)
					{
						documentoParcelaReceber.IsSPC = true;
						documentoParcelaReceber.DataInclusaoSPC = dataInclusao;
					}
					else
					{
						documentoParcelaReceber.IsSPC = false;
					}

					EntityUtils.SaveSingleOperation(documentoParcelaReceber,
						() => documentoParcelaReceber.IsSPC,
						() => documentoParcelaReceber.DataInclusaoSPC,
						() => documentoParcelaReceber.DataLogSPC,
						() => documentoParcelaReceber.UsuarioInclusaoSPC);
				}

				// The grid reloads and the window closes only after every save; an exception stops
				// the loop, leaves the window open and shows the message.
				GridConsulta.ReloadGrid();
				windowIncluirSpc.Hide();
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Same flow as the SPC action, for the forecast date: any selection opens the window, and
		/// only a single selection prefills the stored DataPrevisao.
		/// </summary>
		private void menuPrevisao_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = GridConsulta.GridPanel;
				var selectionModel = grid.RowSelecionModel;

				if (selectionModel.SelectedRows.Count == 0)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				ControlUtils.LimpaTodosOsCamposNoContainer(windowPrevisao);

				if (selectionModel.SelectedRows.Count == 1)
				{
					DocumentoParcelaReceberVO documentoParcelaReceber = new DocumentoParcelaReceberVO();
					documentoParcelaReceber = EntityUtils.GetEntityByCriteria(
							documentoParcelaReceber,
							ExpressionList.New(
									() => documentoParcelaReceber.DataPrevisao
							),
							DetachedCriteria.NewFromKeys(documentoParcelaReceber, selectionModel.SelectedRows.First().RecordID)
					);

					txtDataPrevisao.SetTextValue(documentoParcelaReceber.DataPrevisao);
				}

				windowPrevisao.Show();
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Writes the typed forecast date, the user and the log time to each selected installment.
		/// An empty date stores null, which clears the forecast.
		/// </summary>
		private void btnConfirmarPrevisao_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
				// Only Id is loaded, because all three saved fields are overwritten.
				List<DocumentoParcelaReceberVO> parcelas = GetParcelasSelecionadas(ExpressionList.New(() => documentoParcelaReceberVO.Id));

				UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

				DateTime? dataPrevisao = txtDataPrevisao.GetDateTime();

				foreach (DocumentoParcelaReceberVO documentoParcelaReceber in parcelas)
				{
					documentoParcelaReceber.UsuarioPrevisao = usuario;
					documentoParcelaReceber.DataPrevisaoLog = DateTime.Now;
					documentoParcelaReceber.DataPrevisao = dataPrevisao;
					EntityUtils.SaveSingleOperation(documentoParcelaReceber,
						() => documentoParcelaReceber.UsuarioPrevisao,
						() => documentoParcelaReceber.DataPrevisaoLog,
						() => documentoParcelaReceber.DataPrevisao);
				}

				GridConsulta.ReloadGrid();
				windowPrevisao.Hide();
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Requires exactly one row. Loads the installment's generating operation and company, then
		/// looks for a sale with that same operation and company. The sale key is encrypted into
		/// the details URL together with the Id of the page registered for that form.
		/// </summary>
		private void menuExibirVenda_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{

				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				// Two distinct messages: none selected, or more than one selected.
				if (grid.SelectedRows.Count < 1)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				var documentoReceberVO = new DocumentoParcelaReceberVO();
				// GetParcelasSelecionadas supplies the primary key, and the follow-up query adds
				// the two ids the sale lookup needs.
				var doc = GetParcelasSelecionadas().First();

				documentoReceberVO = EntityUtils.GetEntityByCriteria(documentoReceberVO
					, ExpressionList.New(
						() => documentoReceberVO.OperacaoGeradora.Id
						, () => documentoReceberVO.Empresa.Id
						)
					, DetachedCriteria.NewFromKeys(documentoReceberVO
						, doc.PrimaryKey)
					);

				var venda = new VendaVO();
				venda = EntityUtils.GetEntityByCriteria(
					venda
					, ExpressionList.New(
						() => venda.Id)
					, DetachedCriteria.New(
						() => venda.Operacao.Id == documentoReceberVO.OperacaoGeradora.Id
						, () => venda.Empresa.Id == documentoReceberVO.Empresa.Id
					)
				);

				// When no sale has that operation and company, a message is shown and no tab
				// opens.
				if (venda == null)
				{
					ControlUtils.ShowMessageBox("A parcela não está vinculada à nenhuma venda.");
					return;
				}

				var paginaDestino = Repository.Paginas["~/Operacoes/Financeiro/ContasReceber/FrmDetalhesVenda.aspx"];
				var url = string.Format("{2}?cVenda={0}&PageId={1}", EncryptUtils.Encrypt(venda.PrimaryKey), paginaDestino.Id, "~/Operacoes/Financeiro/ContasReceber/FrmDetalhesVenda.aspx");

				ControlUtils.ShowTabCadOperacao(
					GridConsulta.TabPanel.ClientID,
					null,
					"Detalhes da venda",
					this.Page,
					url,
					true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Requires exactly one row. The upload page is keyed by the encrypted primary key of the
		/// installment's generating operation, which comes from the default projection of
		/// GetParcelasSelecionadas.
		/// </summary>
		private void menuAnexar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count < 1)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				var documentoReceberVO = GetParcelasSelecionadas().First();

				string url = string.Format("~/Operacoes/Upload/FrmUpload.aspx?cOperacao={0}", EncryptUtils.Encrypt(documentoReceberVO.OperacaoGeradora.PrimaryKey));

				ControlUtils.ShowTabCadOperacao(
					GridConsulta.TabPanel.ClientID,
					null,
					"Anexar Docs e Imagens",
					this.Page,
					url,
					true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Same single-row rule. Besides the operation key, the listing page gets its page Id and
		/// an encrypted tag made of the word contrato and the contract Id; for example, contract 57
		/// gives contrato 57 before encryption.
		/// </summary>
		private void menuExibirAnexos_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count < 1)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				var documentoReceberVO = GetParcelasSelecionadas().First();

				PageVO paginaVO = PelnoDex.Core.Repository.Paginas["~/Operacoes/Upload/FrmUploadRetorno.aspx"];
				string url = string.Format("~/Operacoes/Upload/FrmUploadRetorno.aspx?cOperacao={0}&PageId={1}&tag={2}"
					, EncryptUtils.Encrypt(documentoReceberVO.OperacaoGeradora.PrimaryKey), paginaVO.Id, EncryptUtils.Encrypt("contrato " + documentoReceberVO.DocumentoContratoReceber.Id.ToString()));

				ControlUtils.ShowTabCadOperacao(
					GridConsulta.TabPanel.ClientID,
					null,
					"Exibir Arquivos",
					this.Page,
					url,
					true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Requires exactly one row. Unlike the message-box checks in other single-row actions, a
		/// wrong selection is thrown and shown as an application error.
		/// </summary>
		private void menuCancelarRecebimento_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count != 1)
				{
					throw new Exception("É necessário selecionar apenas uma linha do grid.");
				}

				var documentoParcelaReceber = GetParcelasSelecionadas().First();

				// The installment must have a receipt document and a Liquidado situação. The
				// cancel page is keyed by the receipt document's encrypted primary key, not the
				// installment's.
				if (documentoParcelaReceber.DocumentoRecebimento == null || !(documentoParcelaReceber.Situacao.Liquidado))
				{
					throw new Exception("Esta parcela não foi recebida.");
				}

				var url = string.Format("~/Operacoes/Financeiro/ContasReceber/FrmCancelarRecebimento.aspx?Operacao={0}", EncryptUtils.Encrypt(documentoParcelaReceber.DocumentoRecebimento.PrimaryKey));
				ControlUtils.ShowTabCadOperacao(
					GridConsulta.TabPanel.ClientID,
					null,
					"Cancelar Recebimento",
					this.Page,
					url,
					true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Sends one WhatsApp message per client and due date for the selected open installments.
		/// It needs the company's WhatsApp API identifier and a configured MensagemRalbeto text;
		/// any missing setup stops the whole action before anything is sent.
		/// </summary>
		private void MenuEnviarCobrancaViaWhatsApp_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count == 0)
				{
					throw new InvalidOperationException("É necessário selecionar pelo menos uma linha do grid.");
				}

				var parcela = new DocumentoParcelaReceberEmAbertoVW();
				// Loads from the open-installments view only the fields used below: the amounts,
				// the due date, and the client's id, name and phone.
				var parcelas = GetParcelasEmAbertoSelecionadas(ExpressionList.New(() => parcela.Id, () => parcela.NumeroDocumento, () => parcela.DataVencimento, () => parcela.ValorCapitalTotal, () => parcela.ValorTotalJuros, () => parcela.ValorTotalMulta, () => parcela.DocumentoContratoReceber.Cliente.Id, () => parcela.DocumentoContratoReceber.Cliente.Pessoa.NomeRazao, () => parcela.DocumentoContratoReceber.Cliente.Fone.Fone));

				// Valida se o itens da grid selecionados têm o status "Em aberto"
				if (parcelas.Count != grid.SelectedRows.Count)
				{
					throw new InvalidOperationException("Seleção inválida. Deve conter somente parcelas em aberto.");
				}

				// Obter WhatsApp Api configurado
				var empresa = PageUtils.GetEmpresaLogada(this.Page);
				// Only the first and third values of the returned tuple are used. An empty ide is
				// treated as the service not being configured.
				var (cpfCnpj, _, ide) = WhatsAppBusiness.GetWhatsAppApi(empresa);
				if (String.IsNullOrEmpty(ide)) throw new InvalidOperationException("Serviço WhatsApp API não configurado.");

				var contasReceberVenceHojeServicoAutomatico = new ContasReceberVenceHojeServicoAutomaticoVO();
				// Reads at most one configuration row for the logged company. FirstOrDefault gives
				// null when there is none, and the null-conditional check below treats that as a
				// missing message.
				contasReceberVenceHojeServicoAutomatico =
					EntityUtils.GetAll(
						contasReceberVenceHojeServicoAutomatico,
						ExpressionList.New(
							() => contasReceberVenceHojeServicoAutomatico.MensagemRalbeto,
							() => contasReceberVenceHojeServicoAutomatico.Empresa.Id,
							() => contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.NomeRazao,
							() => contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.ApelidoFantasia,
							() => contasReceberVenceHojeServicoAutomatico.Empresa.PessoaJuridica.Pessoa.CpfCnpj
						),
						DetachedCriteria.New(
							() => contasReceberVenceHojeServicoAutomatico.Empresa.Id == empresa.Id
						),
						1
					).FirstOrDefault();
				if (string.IsNullOrEmpty(contasReceberVenceHojeServicoAutomatico?.MensagemRalbeto))
				{
					throw new InvalidOperationException("Mensagem de RALBETO do serviço de envio automático de vencimento de Contas a Receber não configurado.");
				}

				// Agrupar por cliente
				foreach (var parcelasAgrupadasPorCliente in parcelas.GroupBy(p => p.DocumentoContratoReceber.Cliente.Id))
				{
					// Obter primeira parcela do cliente
					var primeiraParcela = parcelasAgrupadasPorCliente.First();
					// Client data comes from the group's first installment, since every
					// installment in the group shares the same client Id.
					var primeiraParcelaCliente = primeiraParcela.DocumentoContratoReceber.Cliente;
					if (primeiraParcelaCliente is null)
						throw new InvalidOperationException("Cliente " + primeiraParcela.NumeroDocumento + " com cliente inválido.");

					if (string.IsNullOrEmpty(primeiraParcelaCliente.Fone?.Fone))
					{
						ControlUtils.ShowNotificationError(string.Format("Cliente [{0}] ({1}) sem número de WhatsApp.", primeiraParcelaCliente.Id, primeiraParcelaCliente.Pessoa.NomeRazao));
						continue;
					}

					var clienteNomeRazao = primeiraParcelaCliente.Pessoa.NomeRazao;
					var clienteFone = primeiraParcelaCliente.Fone.Fone;

					// Obter parcelas em aberto agrupadas por data de vencimento
					var parcelasClientesGroupedByVencimento = parcelasAgrupadasPorCliente.GroupBy(p => p.DataVencimento);
					// Each distinct due date yields one message with the summed amount. Example:
					// two installments due the same day, 100 + 2 juros + 1 multa and 50 + 0 + 0.5,
					// give one message of 153.5; a third due on another day gets its own message.
					foreach (var parcelasClienteGroup in parcelasClientesGroupedByVencimento)
					{
						var parcelasClienteGroupArr = parcelasClienteGroup.ToArray();
						var clienteDataVencimento = parcelasClienteGroup.Key;
						var clienteValorAbertoCJuros = parcelasClienteGroupArr.Sum(x => x.ValorCapitalTotal + x.ValorTotalJuros + x.ValorTotalMulta);
						var texto = WhatsAppBusiness.FormatTextoContasReceberTitulosEmAberto(contasReceberVenceHojeServicoAutomatico, clienteNomeRazao, clienteValorAbertoCJuros, clienteDataVencimento);

						// Each send is handed to TaskUtils.Run with the tuple's cpfCnpj and ide.
						// The success notification below is shown once per client after all of
						// that client's sends are handed over.
						TaskUtils.Run(() => VeltatecApiHubDevHelper.SendText(cpfCnpj, ide, clienteFone, texto));
					}
					ControlUtils.ShowNotification(string.Format("Cobrança(s) enviada(s) com sucesso para: {0} ({1}).", primeiraParcelaCliente.Id, primeiraParcelaCliente.Pessoa.NomeRazao), (Icon)966, 3500);
				}
			}
			catch (Exception exc)
			{
				// Unlike the other handlers, this passes the whole exception rather than just its
				// message.
				ControlUtils.ShowApplicationError(exc);
			}
		}

		/// <summary>
		/// Opens its own entity manager for the lookups and disposes of it when done. Use the
		/// overload that takes em to read inside an existing transaction.
		/// </summary>
		public List<DocumentoParcelaReceberVO> GetParcelasSelecionadas(ICollection<Expression<Func<object>>> expressions = null)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return this.GetParcelasSelecionadas(em, expressions);
			}
		}

		/// <summary>
		/// Runs one query per selected row, keyed by its RecordID, and returns the results in
		/// selection order. A null expressions list falls back to the default projection, which
		/// includes the situação and the generating operation, contract and receipt operation ids
		/// that the single-row actions rely on.
		/// </summary>
		public List<DocumentoParcelaReceberVO> GetParcelasSelecionadas(IEntityManager em, ICollection<Expression<Func<object>>> expressions = null)
		{
			RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);

			var parcelas = new List<DocumentoParcelaReceberVO>();

			foreach (var selectionRow in grid.SelectedRows)
			{
				string recordID = selectionRow.RecordID;

				DocumentoParcelaReceberVO parcela = new DocumentoParcelaReceberVO();
				parcela = EntityUtils.GetEntityByCriteria(em,
					parcela,
					expressions ?? ExpressionList.New(
						() => parcela.Id,
						() => parcela.Situacao,
						() => parcela.NumeroDocumento,
						() => parcela.OperacaoGeradora.Id,
						() => parcela.OperacaoGeradora.Empresa.Id,
						() => parcela.DocumentoContratoReceber.Id,
						() => parcela.DocumentoRecebimento.Operacao.Id,
						() => parcela.DocumentoRecebimento.Operacao.Empresa.Id
					),
					DetachedCriteria.NewFromKeys(parcela,
							recordID
					)
				);
				parcelas.Add(parcela);
			}

			return parcelas;
		}

		/// <summary>
		/// Same pattern against the open-installments view; the WhatsApp action uses it.
		/// </summary>
		private List<DocumentoParcelaReceberEmAbertoVW> GetParcelasEmAbertoSelecionadas(ICollection<Expression<Func<object>>> expressions = null)
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				return this.GetParcelasEmAbertoSelecionadas(em, expressions);
			}
		}

		/// <summary>
		/// Fetches each row from the view separately, using the caller's projection or the same
		/// default fields as GetParcelasSelecionadas.
		/// </summary>
		private List<DocumentoParcelaReceberEmAbertoVW> GetParcelasEmAbertoSelecionadas(IEntityManager em, ICollection<Expression<Func<object>>> expressions = null)
		{
			RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);

			var parcelas = new List<DocumentoParcelaReceberEmAbertoVW>();

			foreach (var selectionRow in grid.SelectedRows)
			{
				string recordID = selectionRow.RecordID;

				DocumentoParcelaReceberEmAbertoVW parcela = new DocumentoParcelaReceberEmAbertoVW();
				parcela = EntityUtils.GetEntityByCriteria(em,
					parcela,
					expressions ?? ExpressionList.New(
						() => parcela.Id,
						() => parcela.Situacao,
						() => parcela.NumeroDocumento,
						() => parcela.OperacaoGeradora.Id,
						() => parcela.OperacaoGeradora.Empresa.Id,
						() => parcela.DocumentoContratoReceber.Id,
						() => parcela.DocumentoRecebimento.Operacao.Id,
						() => parcela.DocumentoRecebimento.Operacao.Empresa.Id
					),
					DetachedCriteria.NewFromKeys(parcela,
							recordID
					)
				);
				parcelas.Add(parcela);
			}

			return parcelas;
		}

		/// <summary>
		/// Cancels all selected installments in one transaction after a browser-side confirmation.
		/// Every installment must be open. The business cancel and every OnCancelarParcela
		/// subscriber share the same entity manager, so any failure rolls back the whole batch.
		/// </summary>
		private void menuCancelamento_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count == 0)
				{
					throw new Exception("É necessário selecionar uma linha do grid.");
				}

				// The value comes from the confirmar expression registered in OnInit. A value that
				// Convert.ToBoolean cannot parse throws and is shown as an error.
				var boolConfirmaCancelamento = Convert.ToBoolean(e.ExtraParams["ConfirmaCancelamento"]);
				if (!boolConfirmaCancelamento)
				{
					return;
				}

				using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();

						DocumentoParcelaReceberVO documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
						// Reads through the transaction's entity manager, so the loaded data and
						// the cancellation share one transaction.
						List<DocumentoParcelaReceberVO> documentoParcelaReceberList = GetParcelasSelecionadas(em, ExpressionList.New(
								() => documentoParcelaReceberVO.Id,
								() => documentoParcelaReceberVO.Tipo,
								() => documentoParcelaReceberVO.Parcela,
								() => documentoParcelaReceberVO.Situacao,
								() => documentoParcelaReceberVO.CentroCusto.Id,
								() => documentoParcelaReceberVO.NumeroDocumento,
								() => documentoParcelaReceberVO.ValorCapitalTotal,

								() => documentoParcelaReceberVO.OperacaoGeradora.Id,
								() => documentoParcelaReceberVO.OperacaoGeradora.Empresa.Id,

								() => documentoParcelaReceberVO.DocumentoContratoReceber.Id,
								() => documentoParcelaReceberVO.DocumentoContratoReceber.Cliente.Pessoa.Id,

								() => documentoParcelaReceberVO.DocumentoRecebimento.Operacao.Id,
								() => documentoParcelaReceberVO.DocumentoRecebimento.Operacao.Empresa.Id,
								() => documentoParcelaReceberVO.OperacaoRecebimento.TipoOperacaoFinanceiraOrigem
						));

						// Rejects the batch if any selected installment's situação Id differs from
						// Aberto; the throw triggers the rollback before anything is cancelled.
						if (documentoParcelaReceberList.Any(x => x.Situacao.Id != (double)DocumentoSituacaoEnum.Aberto))
							throw new Exception("Selecione somente parcelas abertas.");

						EmpresaVO empresa = PageUtils.GetEmpresaLogada(this.Page);
						UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

						ContasReceberRecebimentoBusiness.CancelarParcela(em, empresa, usuario, documentoParcelaReceberList);

						if (OnCancelarParcela != null)
							foreach (DocumentoParcelaReceberVO documentoParcelaReceber in documentoParcelaReceberList)
							{
								OnCancelarParcela(em, documentoParcelaReceber);
							}

						// ReloadGrid runs before CommitTransaction. A commit failure still reaches
						// the rollback and the error message.
						GridConsulta.ReloadGrid();

						em.CommitTransaction();

						ControlUtils.ShowMessageBox("Parcela(s) cancelada(s) com sucesso.");
					}
					catch
					{
						// Rolls back on any failure, then rethrows so the outer catch shows the
						// message.
						em.RollbackTransaction();
						throw;
					}
				}
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Passes up to 300 selected keys to the receipt page in one encrypted query-string value.
		/// </summary>
		private void menuRecebimento_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count < 1)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				if (grid.SelectedRows.Count > 300)
				{
					ControlUtils.ShowMessageBox("Só é possível fazer a baixa de no máximo 300 itens.");
					return;
				}

				StringBuilder sbPrimaryKeys = new StringBuilder();

				// Keys are joined with semicolons and the trailing one is removed: rows 10, 11 and
				// 12 give 10;11;12; and then 10;11;12. There is always a character to remove,
				// because at least one row is selected.
				foreach (var selectionRow in grid.SelectedRows)
				{
					sbPrimaryKeys.Append(selectionRow.RecordID).Append(";");
				}
				sbPrimaryKeys.Remove(sbPrimaryKeys.Length - 1, 1);

				PageVO page = new PageVO();
				// Finds the registered page whose Url equals BtnBaixarUrl to obtain its Id.
				page = EntityUtils.GetEntityByCriteria(page, () => page.Url == BtnBaixarUrl);

				// The doubled braces leave a literal {0} after DocTipo for SetQueryStringDocTipo
				// to fill.
				var url = string.Format("{0}?PageId={1}&TabId={2}&GridId={3}&PrimaryKeys={4}&DocTipo={{0}}", page.Url, page.Id, GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID, EncryptUtils.Encrypt(sbPrimaryKeys.ToString()));

				// A subscriber is required here. With none, invoking the null delegate throws a
				// NullReferenceException and the error box is shown.
				url = SetQueryStringDocTipo(url);

				ControlUtils.ShowTabCadOperacao(GridConsulta.TabPanel.ClientID, null, this.BtnBaixarTitle, Page, url, true);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Same rules as the receipt cancel action: one row, a receipt document and a Liquidado
		/// situação.
		/// </summary>
		private void menuDetalhesRecebimento_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedRows.Count != 1)
				{
					throw new Exception("É necessário selecionar apenas uma linha do grid.");
				}

				var documentoParcelaReceber = GetParcelasSelecionadas().First();

				if (documentoParcelaReceber.DocumentoRecebimento == null || !(documentoParcelaReceber.Situacao.Liquidado))
				{
					throw new Exception("Esta parcela não foi recebida.");
				}

				// The tab panel is passed as a parent. reference here, whereas the other pages
				// receive the bare ClientID.
				var url = string.Format("~/Operacoes/Financeiro/ContasReceber/FrmDetalhesRecebimento.aspx?TabId={0}&Operacao={1}", "parent." + GridConsulta.TabPanel.ClientID, EncryptUtils.Encrypt(documentoParcelaReceber.DocumentoRecebimento.PrimaryKey));
				ControlUtils.ShowTabCadOperacao(
					GridConsulta.TabPanel.ClientID,
					null,
					@"Detalhes do Recebimento",
					this.Page,
					url,
					true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Opens the host's insert page with the tab and grid ClientIDs in the query string; no
		/// selection is needed.
		/// </summary>
		protected void menuIncluir_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				ControlUtils.ShowTabCadOperacao(
						GridConsulta.TabPanel.ClientID,
						null,
						this.BtnIncluirTitle,
						this.Page,
						String.Format("{0}?TabId={1}&GridId={2}", BtnIncluirUrl, GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID),
						true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Treats SelectedIndex below zero as no selection and uses GetSelectedId as the key, then
		/// opens BtnDetalharUrl with OperacaoTipoEnum.Detalhar.
		/// </summary>
		protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedIndex < 0)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}
				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				ControlUtils.ShowTabCadOperacao(
						GridConsulta.TabPanel.ClientID,
						null,
						this.BtnDetalharTitle,
						this.Page,
						String.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", BtnDetalharUrl, GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID, GridConsulta.GetSelectedId, OperacaoTipoEnum.Detalhar),
						true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Shows, in an iframe window, the receipt that this installment's generating operation
		/// belongs to. It first checks that some installment, in the same company, lists that
		/// operation as its receipt operation.
		/// </summary>
		protected void menuExibirRecebimentoOrigem_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedIndex < 0)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				var documentoParcelaReceberVO = new DocumentoParcelaReceberVO();
				// Reads the selected row with only its generating operation and that operation's
				// company id.
				var documentoParcelaReceber = GridConsulta.GetSelectedEntity<DocumentoParcelaReceberVO>(
					ExpressionList.New(
						() => documentoParcelaReceberVO.OperacaoGeradora.Id,
						() => documentoParcelaReceberVO.OperacaoGeradora.Empresa.Id
					)
				);

				// Matches installments whose DocumentoRecebimento operation and company equal this
				// installment's OperacaoGeradora. An empty result means no installment was
				// received by that operation.
				var parcelas = EntityUtils.GetAll(
					documentoParcelaReceberVO,
					ExpressionList.New(
						() => documentoParcelaReceberVO.Id
					),
					DetachedCriteria.New(
						() => documentoParcelaReceberVO.DocumentoRecebimento.Operacao.Id == documentoParcelaReceber.OperacaoGeradora.Id,
						() => documentoParcelaReceberVO.DocumentoRecebimento.Operacao.Empresa.Id == documentoParcelaReceber.OperacaoGeradora.Empresa.Id
					)
				);

				if (parcelas.Count <= 0)
				{
					throw new Exception("A parcela não está vinculada à nenhum recebimento.");
				}

				string formUrl = "~/Operacoes/Financeiro/ContasReceber/Generico/FrmContasReceberDependencias.aspx";
				// The query string hides the strip and carries the generating operation's primary
				// key for the dependencies form.
				var queryStringArray = QueryStringArray.New();
				queryStringArray.Add(QueryString.New("isHideStrip", true.ToString()));
				queryStringArray.Add(QueryString.New("OperacaoGeradoraPrimaryKey", documentoParcelaReceber.OperacaoGeradora.PrimaryKey));

				// The window loads the form in an iframe with a mask. Page_Load clears this
				// content whenever the window is hidden.
				winRecebimentoOrigem.AutoLoad.Url = queryStringArray.Url(Page.ResolveUrl(formUrl));
				winRecebimentoOrigem.AutoLoad.Mode = LoadMode.IFrame;
				winRecebimentoOrigem.AutoLoad.ShowMask = true;

				winRecebimentoOrigem.LoadContent();
				winRecebimentoOrigem.Show();

			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Same selection rules as Detalhar; opens BtnEditarUrl with OperacaoTipoEnum.Editar.
		/// </summary>
		protected void menuEditar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				RowSelectionModel grid = (GridConsulta.GridPanel.SelectionModel[0] as RowSelectionModel);
				if (grid.SelectedIndex < 0)
				{
					ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}
				if (grid.SelectedRows.Count > 1)
				{
					ControlUtils.ShowMessageBox("Selecione apenas uma linha do grid.");
					return;
				}

				ControlUtils.ShowTabCadOperacao(
						GridConsulta.TabPanel.ClientID,
						null,
						this.BtnEditarTitle,
						this.Page,
						String.Format("{0}?TabId={1}&GridId={2}&EntityPrimaryKey={3}&Operacao={4}", BtnEditarUrl, GridConsulta.TabPanel.ClientID, GridConsulta.GridPanel.ClientID, GridConsulta.GetSelectedId, OperacaoTipoEnum.Editar),
						true
				);
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Wires the grid's preparation, filter and fill events and the window buttons on every
		/// request, because these subscriptions are not kept across postbacks. Resets the totals on
		/// the first load.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			try
			{
				UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);

				// The grid receives the outer master, that is, the master of this master page.
				GridConsulta.Master = (this.Master.Master);
				GridConsulta.PrepareGrid += new ConsultaEventHandler(GridConsultaFrmLoad);
				GridConsulta.PrepareGridFilters += new Action(GridConsultaPrepareGridFilters);
				GridConsulta.PrepareGridFiltersNotPostBack += new Action(GridConsultaPrepareGridFiltersNotPostBack);

				// The grid uses this page's HiddenPreFilters field as its pre-filter holder.
				GridConsulta.GridPanel.HiddenPreFilters = this.HiddenPreFilters;

				// Totals are filled only when the user may see them; without this preference
				// FillDataComplete subscribers never run.
				if (PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					GridConsulta.FillDataComplete += GridConsultaFillDataComplete;
				}

				btnConfirmarIncluirSPC.DirectClick += btnConfirmarIncluirSPC_DirectClick;
				btnCancelarIncluirSPC.Listeners.Click.Handler += ExtHelper.Hide(windowIncluirSpc);

				btnConfirmarPrevisao.DirectClick += btnConfirmarPrevisao_DirectClick;
				btnCancelarPrevisao.Listeners.Click.Handler += ExtHelper.Hide(windowPrevisao);

				// Clicking a total label calls the matching DirectMethod through methodNameSpace.
				lblEmitidas.LeftClickHandler = methodNameSpace + ".lbtnEmitidas_Click()";
				lblRecebido.LeftClickHandler = methodNameSpace + ".lbtnRecebido_Click()";
				lblVenceHoje.LeftClickHandler = methodNameSpace + ".lbtnVenceHoje_Click()";
				lblVencer.LeftClickHandler = methodNameSpace + ".lbtnVencer_Click()";
				lblVencidas.LeftClickHandler = methodNameSpace + ".lbtnVencidas_Click()";

				// OnAddAcao is raised here as well as in OnInit, so its subscribers run on both.
				OnAddAcao?.Invoke();

				// Clearing on hide unloads the iframe, so the next opening starts fresh.
				winRecebimentoOrigem.DirectEvents.Hide.Event += (ev, s) => winRecebimentoOrigem.ClearContent();
				if (!IsPostBack)
				{
					/** Preferências **/
					if (!PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
					{
						panelInformacoes.Visible = false; // Não mostra o painel de informações
					}

					// A separate preference hides the panel with the other totals, independently
					// of the main totals panel.
					if (!PreferenciaUsuarioFinanceiroBusiness.IsMostrarTotaisDeTodasContasReceber(PageUtils.GetEmpresaLogada(Page), usuario))
					{
						panelOutrasContasReceber.Visible = false; // Não mostra o painel de informações
					}

					/** Total **/
					TotalVencer = 0;
					// Every total starts at zero, so the labels hold parseable numbers before any
					// fill.
					TotalVencidas = 0;
					TotalVenceHoje = 0;
					TotalRecebidas = 0;
					TotalEmitidas = 0;
					TotalJuros = 0;
					TotalMulta = 0;
					TotalEmAberto = 0;
					TotalComJuros = 0;
					TotalSelecionado = 0;
					TotalSelecionadoAberto = 0;
					TotalJurosSelecionado = 0;
					TotalSelecionadoAbertoComJuros = 0;
				}
			}
			catch (Exception exc)
			{
				ControlUtils.ShowApplicationError(exc.Message);
			}
		}

		/// <summary>
		/// Browser-callable search shortcuts, one per total label, each delegating to
		/// ExecutarCustomSearch. ShowMask covers the page while the call runs.
		/// </summary>
		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages", ShowMask = true)]
		public void lbtnEmitidas_Click()
		{
			this.ExecutarCustomSearch(CustomSearchEnum.Emitidas);
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages", ShowMask = true)]
		public void lbtnRecebido_Click()
		{
			this.ExecutarCustomSearch(CustomSearchEnum.Recebido);
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages", ShowMask = true)]
		public void lbtnVenceHoje_Click()
		{
			this.ExecutarCustomSearch(CustomSearchEnum.VenceHoje);
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages", ShowMask = true)]
		public void lbtnVencer_Click()
		{
			this.ExecutarCustomSearch(CustomSearchEnum.Vencer);
		}

		[DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.ContasReceber.Master.Pages", ShowMask = true)]
		public void lbtnVencidas_Click()
		{
			this.ExecutarCustomSearch(CustomSearchEnum.Vencidas);
		}

		/// <summary>
		/// Sets the situação and due-date filters for a shortcut, then fires the search. Each
		/// branch sets only the fields it names and leaves the others as they were.
		/// </summary>
		private void ExecutarCustomSearch(CustomSearchEnum customSearchEnum)
		{
			// The casts require controls with these IDs and types to exist in the primary filter
			// menu.
			var situacaoField = (PEntitySearchField)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_SITUACAO);
			var dataInicioVencimentoField = (PDateBox)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_VENCIMENTO + "___0");
			var dataFimVencimentoField = (PDateBox)GridConsulta.GridPanel.BtnFilters.Menu.Primary.FindControl(FILTER_VENCIMENTO + "___1");

			var situacao = new DocumentoSituacaoVO();
			if (customSearchEnum == CustomSearchEnum.Emitidas)
			{
				// Emitidas clears all three fields, so every installment is listed regardless of
				// situação or due date.
				situacaoField.Clear();
				dataInicioVencimentoField.SetTextValue("");
				dataFimVencimentoField.SetTextValue("");
			}

			if (customSearchEnum == CustomSearchEnum.Recebido)
			{
				// Recebido filters by the Liquidado situação and keeps whatever due-date range was
				// already set.
				situacao = EntityUtils.GetEntityByCriteria(situacao, () => situacao.Id == (double)DocumentoSituacaoEnum.Liquidado);
				situacaoField.SetTextValue(situacao);
			}

			if (customSearchEnum == CustomSearchEnum.VenceHoje)
			{
				situacao = EntityUtils.GetEntityByCriteria(situacao, () => situacao.Id == (double)DocumentoSituacaoEnum.Aberto);
				situacaoField.SetTextValue(situacao);
				// Taking today as the 10th: VenceHoje shows open installments due from the 10th to
				// the 10th, Vencer shows open ones from the 10th with no end, and Vencidas shows
				// open ones up to the 9th. Installments due today therefore appear in due today
				// and to come, never in overdue.
				dataInicioVencimentoField.SetTextValue(DateTime.Now);
				dataFimVencimentoField.SetTextValue(DateTime.Now);
			}

			if (customSearchEnum == CustomSearchEnum.Vencer)
			{
				situacao = EntityUtils.GetEntityByCriteria(situacao, () => situacao.Id == (double)DocumentoSituacaoEnum.Aberto);
				situacaoField.SetTextValue(situacao);
				dataInicioVencimentoField.SetTextValue(DateTime.Now);
				dataFimVencimentoField.SetTextValue("");
			}

			if (customSearchEnum == CustomSearchEnum.Vencidas)
			{
				situacao = EntityUtils.GetEntityByCriteria(situacao, () => situacao.Id == (double)DocumentoSituacaoEnum.Aberto);
				situacaoField.SetTextValue(situacao);
				dataInicioVencimentoField.SetTextValue("");
				dataFimVencimentoField.SetTextValue(DateTime.Now.AddDays(-1));
			}

			GridConsulta.FireSearch();
		}

		/// <summary>
		/// Runs only on first load and only for DocumentoParcelaReceberImpl entities. Restricts the
		/// grid to the user's client route and/or region when the user's preferences require it.
		/// </summary>
		private void GridConsultaPrepareGridFiltersNotPostBack()
		{
			if (this.EntityInstance is DocumentoParcelaReceberImpl)
			{
				// :.: POG por causa do framework de entidades em java script
				DocumentoParcelaReceberImpl entityInstance = ((DocumentoParcelaReceberImpl)this.EntityInstance);

				UsuarioVO usuario = PageUtils.GetUsuarioLogado(this.Page);
				if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRota(PageUtils.GetEmpresaLogada(Page), usuario))
				{

					ClienteRotaVO rota = PreferenciaUsuarioClienteBusiness.GetUsuarioRota(PageUtils.GetEmpresaLogada(Page), usuario);

					// A required route or region that is missing closes the parent control and
					// returns, skipping any filter not yet added.
					if (rota == null)
					{
						ControlUtils.ShowMessageBox("Rota de cliente inválida para este usuário.");
						ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
						return;
					}

					// The lambda captures entityInstance to name the property path of the
					// pre-filter.
					GridConsulta.AddPreFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Rota.Id, rota.Id);
				}

				if (PreferenciaUsuarioClienteBusiness.IsClienteApenasPorRegiao(PageUtils.GetEmpresaLogada(Page), usuario))
				{
					ClienteRegiaoVO regiao = PreferenciaUsuarioClienteBusiness.GetUsuarioRegiao(PageUtils.GetEmpresaLogada(Page), usuario);

					if (regiao == null)
					{
						ControlUtils.ShowMessageBox("Região de cliente inválida para este usuário.");
						ControlUtils.Call(ControlUtils.GetDestroyParentControl(""));
						return;
					}

					GridConsulta.AddPreFilter(() => entityInstance.DocumentoParcelaReceber.DocumentoContratoReceber.Cliente.Regiao.Id, regiao.Id);
				}
			}
		}

		private void GridConsultaFillDataComplete(DetachedCriteria criteria)
		{
			// Forwards the grid's criteria to the host page. It is subscribed only when totals are
			// visible.
			FillDataComplete?.Invoke(criteria);
		}

		private void GridConsultaPrepareGridFilters()
		{
			// Filters are built from EntityInstance before the host adds its own through
			// PrepareGridFilters.
			GridConsulta.GridPanel.InitFilters(this.EntityInstance, false, false, false);
			PrepareGridFilters?.Invoke();
		}

		private void GridConsultaFrmLoad(ConsultaEventArgs args)
		{
			// The store does not load by itself; data appears only after a search, such as the
			// TipoFiltro or label shortcuts.
			args.GridPanel.StorePrimary.AutoLoad = false;
			args.GridPanel.HasPagination = true;

			if (IsMultiSelection)
			{
				args.GridPanel.SetMultiSelection(null, null, null);

				var grid = (RowSelectionModel)GridConsulta.GridPanel.SelectionModel.Primary;

				// The markedAll flag is true only while a check-all click runs, and
				// consultaGrid_RowClick is called once after it; single selection changes call it
				// directly.
				grid.Listeners.BeforeCheckAllClick.Handler += "this.markedAll = true;";
				grid.Listeners.AfterCheckAllClick.Handler += "this.markedAll = false; consultaGrid_RowClick(" + GridConsulta.GridPanel.ClientID + ", " + grid.ClientID + ");";
				grid.Listeners.SelectionChange.Handler += "consultaGrid_RowClick(" + GridConsulta.GridPanel.ClientID + ", " + grid.ClientID + ");";
			}

			// Host adjustments run before the entity type and title are taken from the search
			// configuration, so a title a subscriber sets in SearchConfig is the one shown.
			PrepareGrid?.Invoke(args);

			args.GridPanel.SearchConfig.EntityInstance = this.EntityInstance;
			args.GridPanel.EntityType = this.EntityInstance.GetType();
			this.Master.Title = args.GridPanel.SearchConfig.Title;
		}

		/// <summary>
		/// Hides the base Master with a typed cast to WMGenericDefault; an outer master of another
		/// type makes the cast throw.
		/// </summary>
		public WMGenericDefault Master
		{
			get { return (WMGenericDefault)base.Master; }
		}
	}
}

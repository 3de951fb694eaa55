/*
 * Lists credit vouchers in a search grid and offers actions on the selected row: include, detail,
 * cancel, reprint and pay in cash. Include, reprint and pay appear only when the logged company
 * and user preferences allow them. Cancel and reprint do not act directly. They store the
 * operation name in hiddenLiberacaoOperacao and run a supervisor release check through
 * OperacaoLiberacaoControl. Its VerificarLiberacoes and LiberacaoAceita handlers read that hidden
 * value back to decide which release to request and, once accepted, whether to cancel or reprint.
 * The grid's columns and filters are supplied through the PrepareGrid and PrepareGridFilters
 * events wired in Page_Load.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Filtering;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using Ext.Net;
using PelnoDex.Business.Operacoes.Financeiro.Credito;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Entities.Operacao.Financeiro.Vale;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Financeiro;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Master.Pages;
using PelnoDex.Web.UI;
using PelnoDex.Web.UI.Entity.Controls;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace PelnoDex.Web.Operacoes.Financeiro.Vale
{
	public partial class FrmValeCredito : PelnoDex.Web.Gui.Web.Pages.WPGenerica
	{
		/// <summary>
		/// These values are written into hiddenLiberacaoOperacao and compared back in
		/// VerificarLiberacoes and LiberacaoAceita. CANCELAR also supplies the cancel menu text
		/// and, lowercased, the confirmation question.
		/// </summary>
		private const String REIMPRESSAO = "Impressao";
		private const String CANCELAR = "Cancelar";
		/// <summary>
		/// Callback name handed to the cash payment window in menuPagarVale_DirectClick.
		/// </summary>
		private const string PAGAR_VALE_CALLBACK = "pagarValeCallback";

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// Runs in PreInit, before OnInit builds the menu items and the release control.
			UcGridPanel.SetLockingGridView(Context);
		}

		protected String TabPanelId { get; set; }
		protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }

		#region :: METHODS EVENTS ::

		/// <summary>
		/// Builds the action menu and the release control again on every request, so the click
		/// events and direct methods they point to exist when a postback arrives.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			var sessionUsuario = PageUtils.GetUsuarioLogado(this.Page);

			// The include item is added only when the user preference allows manual voucher entry.
			// Without it, menuIncluir_DirectClick is never wired.
			if (PelnoDex.Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioAtendimentoBusiness.IsLancarValeManual(PageUtils.GetEmpresaLogada(Page), sessionUsuario))
			{
				MenuItem menuIncluir = new MenuItem
				{
					ID = "menuIncluir",
					Text = "Incluir",
					IconCls = "css-class-btnIncluir"
				};
				menuIncluir.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuIncluir_DirectClick);
				this.consulta.AddMenuItemAcoes(menuIncluir);
			}

			PMenuItem menuCancelar = new PMenuItem
			{
				ID = "menuCancelar",
				Text = CANCELAR,
				IconCls = "css-class-btnCancelar",
			};
			// Cancel uses a client listener rather than a direct event. The Yes/No confirmation
			// calls the menuCancelar_DirectClick direct method with the answer as its Boolean
			// argument.
			menuCancelar.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção", $"Deseja realmente {CANCELAR.ToLower()} o vale?", menuCancelar_DirectClick);
			this.consulta.AddMenuItemAcoes(menuCancelar);

			PMenuItem menuDetalhar = new PMenuItem
			{
				ID = "menuDetalhar",
				Text = "Detalhar",
				IconCls = "css-class-btnDetalhar"
			};
			menuDetalhar.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(this.menuDetalhar_DirectClick);
			this.consulta.AddMenuItemAcoes(menuDetalhar);

			// Reprint is offered only under this preference. Like cancel, it confirms on the
			// client and then calls a direct method.
			if (PelnoDex.Business.Preferencias.Usuario.Cadastro.PreferenciaUsuarioAtendimentoBusiness.IsReimprimirVale(PageUtils.GetEmpresaLogada(Page), sessionUsuario))
			{
				PMenuItem menuReimprimirVale = new PMenuItem
				{
					ID = "menuReimprimirVale",
					Text = "Reimprimir Vale",
					IconCls = "css-class-icon-print",
				};
				menuReimprimirVale.Listeners.Click.Handler += PelnoDex.Web.UI.Entity.Controls.Utils.MessageUtils.ConfirmYesNoConfigure("Atenção", "Deseja realmente reimprimir o vale?", menuReimprimir_DirectClick);
				this.consulta.AddMenuItemAcoes(menuReimprimirVale);
			}

			// Cash payment is offered only when the financial preference for receipt documents is
			// set.
			if (PelnoDex.Business.Preferencias.Usuario.Operacoes.Financeiro.PreferenciaUsuarioFinanceiroBusiness.IsDocumentoRecebimento(PageUtils.GetEmpresaLogada(Page), sessionUsuario))
			{
				PMenuItem menuPagarVale = new PMenuItem
				{
					ID = "menuPagarVale",
					Text = "Pagar Vale em Dinheiro",
					IconCls = "css-class-icon-Pagamento"
				};
				menuPagarVale.DirectEvents.Click.Event += new ComponentDirectEvent.DirectEventHandler(menuPagarVale_DirectClick);
				this.consulta.AddMenuItemAcoes(menuPagarVale);
			}

			this.consulta.SetMenuUpload();

			// The release control gets its ID and fill handler here, but its other events and
			// hidden fields are assigned later in Page_Load.
			this.OperacaoLiberacaoControl = new UcOperacaoLiberacao();
			this.OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
			this.OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
			this.panelPrincipal.Controls.Add(OperacaoLiberacaoControl);
		}

		#region ## DIRECT EVENTS - MENU ##

		/// <summary>
		/// Opens the insert page in a new tab and passes the grid's tab panel id as TabId.
		/// </summary>
		private void menuIncluir_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				var queryString = PelnoDex.Web.UI.Entity.Controls.Utils.QueryStringArray.New(
					PelnoDex.Web.UI.Entity.Controls.Utils.QueryString.New("TabId", this.consulta.TabPanel.ClientID));
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID, null, "Inserir Vale", "~/Operacoes/Financeiro/Vale/FrmValeCreditoInserir.aspx", queryString);
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Opens the detail page for the selected row. The record key travels encrypted in the
		/// PrimaryKey query value.
		/// </summary>
		protected void menuDetalhar_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				RowSelectionModel rowModelItens = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

				// A SelectedIndex below zero means no row is selected, so no tab is opened.
				if (rowModelItens.SelectedIndex < 0)
				{
					PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				var queryString = PelnoDex.Web.UI.Entity.Controls.Utils.QueryStringArray.New(
					PelnoDex.Web.UI.Entity.Controls.Utils.QueryString.New("PrimaryKey", EncryptUtils.Encrypt(rowModelItens.SelectedRecordID)),
					PelnoDex.Web.UI.Entity.Controls.Utils.QueryString.New("TabId", this.consulta.TabPanel.ClientID));
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddTab(this.Page, consulta.TabPanel.ClientID, null, "Detalhar Vale", "~/Operacoes/Financeiro/Vale/FrmValeCreditoDetalhar.aspx", queryString);
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		[Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.Vale", ShowMask = true)]
		public void menuCancelar_DirectClick(Boolean value)
		{
			try
			{
				// False means the user answered No in the confirmation, so nothing happens.
				if (!value)
				{
					return;
				}

				RowSelectionModel rowModelItens = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (rowModelItens.SelectedIndex < 0)
				{
					PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				// The operation name must be stored before the check runs, because the release
				// handlers choose their branch from this hidden value.
				this.hiddenLiberacaoOperacao.SetValueCall(CANCELAR);
				this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		[Ext.Net.DirectMethod(Namespace = "PelnoDex.Web.Operacoes.Financeiro.Vale", ShowMask = true)]
		public void menuReimprimir_DirectClick(Boolean value)
		{
			try
			{
				if (!value)
				{
					return;
				}

				RowSelectionModel rowModelItens = this.consulta.GridPanel.SelectionModel[0] as RowSelectionModel;

				if (rowModelItens.SelectedIndex < 0)
				{
					PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid.");
					return;
				}

				// Same sequence as cancel, but it marks the release flow as a reprint.
				this.hiddenLiberacaoOperacao.SetValueCall(REIMPRESSAO);
				this.OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				this.OperacaoLiberacaoControl.OnVerificarLiberacoes();
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Requires exactly one selected row; zero or several throw, and the catch shows the error.
		/// Only the voucher Id is loaded before the payment window opens with PAGAR_VALE_CALLBACK.
		/// </summary>
		private void menuPagarVale_DirectClick(object sender, DirectEventArgs e)
		{
			try
			{
				if (!(this.consulta.GridPanel.RowSelecionModel.SelectedRows.Count == 1))
					throw new Exception("É necessário selecionar apenas uma linha do grid.");

				var valeCredito = new ValeCreditoVO();
				valeCredito = this.consulta.GetSelectedEntity<ValeCreditoVO>(ExpressionList.New(() => valeCredito.Id));

				FrmValeCreditoPagamentoDinheiro.OpenWindow(this, valeCredito, PAGAR_VALE_CALLBACK);
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex);
			}
		}

		#endregion

		/// <summary>
		/// Sets a fixed observation text on the release record, whichever operation started the
		/// flow.
		/// </summary>
		private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
		{
			operacaoLiberacao.Observacao = "Impressão de Vale";
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			try
			{
				// Stored for ImprimirValeCancelamento, which prints into the parent tab panel
				// named by this id.
				this.TabPanelId = this.Page.Request.QueryString["TabId"];

				//Operação liberação
				this.OperacaoLiberacaoControl.LiberacaoAceita += new Action(LiberacaoAceita);
				this.OperacaoLiberacaoControl.VerificarLiberacoes += new Action(VerificarLiberacoes);
				this.OperacaoLiberacaoControl.HiddenLiberacaoKey = this.hiddenLiberacaoKeys;
				this.OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = this.hiddenLiberacaoPreFilters;

				//Controle da consulta
				this.consulta.Master = (MasterPage)this.Master.Master;
				this.consulta.PrepareGrid += new PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.ConsultaEventHandler(this.ConsultaFrmLoad);
				this.consulta.PrepareGridFilters += new Action(consulta_PrepareGridFilters);
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowApplicationError(ex.Message);
			}
		}

		/// <summary>
		/// Loads Id, IdControle and ValorVale of the selected record and adds the release that the
		/// stored operation needs. A null hidden value throws instead of adding any release.
		/// </summary>
		private void VerificarLiberacoes()
		{
			Ext.Net.RowSelectionModel rowModelItens = this.consulta.GridPanel.RowSelecionModel;

			var VO = new ValeCreditoVO();
			VO = EntityUtils.FillEntity(VO,
				rowModelItens.SelectedRecordID,
				ExpressionList.New(() => VO.Id,
					() => VO.IdControle,
					() => VO.ValorVale));

			if (this.hiddenLiberacaoOperacao.StatelessValue != null)
			{
				if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == REIMPRESSAO)
				{
					this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.ReimprimirVale(VO));
				}
				else if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == CANCELAR)
				{
					// Cancelling needs a positive remaining balance. For example, a balance of 0
					// throws here and no release is added; a balance of 15.50 is passed on to
					// CancelarVale.
					decimal saldo = CreditoBusiness.GetValeCreditoSaldo(PageUtils.GetEmpresaLogada(this.Page), VO.IdControle);

					if (saldo <= 0)
						throw new Exception($"O vale selecionado não possui saldo restante.");

					this.OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.CancelarVale(VO, saldo));
				}
			}
			else
			{
				throw new Exception("Erro ao tentar verificar liberações.");
			}
		}

		/// <summary>
		/// Runs after a release is accepted. It re-checks that exactly one row is selected, loads
		/// the voucher and branches on the stored operation. Any exception becomes a notification.
		/// </summary>
		private void LiberacaoAceita()
		{
			try
			{
				Ext.Net.RowSelectionModel rowModelItens = this.consulta.GridPanel.RowSelecionModel;
				if (consulta.GetSelectedCount < 1)
				{
					throw new Exception("É necessário selecionar uma linha do grid.");
				}
				else if (consulta.GetSelectedCount > 1)
				{
					throw new Exception("Selecione apenas uma linha do grid.");
				}

				var valeCredito = new ValeCreditoVO();
				// Loads the fields the next steps need: company and control id for the report
				// parameters, and OperacaoCancelamento, whose presence decides which receipt is
				// reprinted.
				valeCredito = EntityUtils.GetEntityByCriteria(valeCredito,
					ExpressionList.New(() => valeCredito.IdControle, () => valeCredito.Empresa.Id, () => valeCredito.PessoaDestino.Id, () => valeCredito.OperacaoCancelamento.Id, () => valeCredito.OperacaoCancelamento.Empresa.Id),
					DetachedCriteria.NewFromKeys(valeCredito, rowModelItens.SelectedRecordID));

				if (this.hiddenLiberacaoOperacao.StatelessValue != null)
				{
					if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == REIMPRESSAO)
					{
						this.LiberacaoAceita_Reimpressao(valeCredito);
					}
					else if (this.hiddenLiberacaoOperacao.StatelessValue.ToString() == CANCELAR)
					{
						this.LiberacaoAceita_Cancelar(valeCredito);
					}
				}
				else
				{
					throw new Exception("Erro ao tentar verificar liberações.");
				}
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex.Message);
			}
		}

		/// <summary>
		/// Reprints the cancellation receipt when the voucher has a cancellation operation, and the
		/// normal receipt otherwise. Both take company and control id as integer-formatted strings.
		/// </summary>
		private void LiberacaoAceita_Reimpressao(ValeCreditoVO valeCredito)
		{
			RelatorioVO relatorioVO = null;
			if (valeCredito.OperacaoCancelamento != null)
			{
				relatorioVO = CreditoBusiness.GetRelatorioValeComprovanteCancelamento();
			}
			else
			{
				relatorioVO = CreditoBusiness.GetRelatorioValeComprovante();
			}

			var parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.Empresa.Id) });
			parameters.Add("IdControle", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.IdControle) });
			// The reprint log entry is written before the report is sent, so it is recorded even
			// if printing fails afterwards.
			CreditoBusiness.GravarValeLog(PageUtils.GetEmpresaLogada(this.Page), PageUtils.GetUsuarioLogado(this.Page), valeCredito, TipoOperacaoFinanceiraEnum.ReimprimirVale);

			// Prints into the parent of the grid's own tab panel, not the TabId from the query
			// string that ImprimirValeCancelamento uses.
			ReportUtils.PrintReportTab(this.Page, $"parent.{this.consulta.TabPanel.ClientID}", $"Vale - {FormaterUtils.FormatInteger(valeCredito.Id)}", relatorioVO, parameters);
		}

		/// <summary>
		/// Cancels, reloads the grid, notifies and then prints the cancellation receipt. If
		/// CancelarValeManual throws, none of the later steps run. If printing throws, the
		/// cancellation has already happened but an error notification is still shown.
		/// </summary>
		private void LiberacaoAceita_Cancelar(ValeCreditoVO valeCredito)
		{
			try
			{
				PelnoDex.Business.Operacoes.Financeiro.Credito.CreditoBusiness.CancelarValeManual(
					PageUtils.GetEmpresaLogada(this.Page),
					PageUtils.GetUsuarioLogado(this.Page),
					valeCredito);
				this.consulta.GridPanel.Reload();
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotification("Vale cancelado com sucesso.");

				ImprimirValeCancelamento(valeCredito);
			}
			catch (Exception ex)
			{
				PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.ShowNotificationError(ex.Message);
			}
		}

		/// <summary>
		/// Always uses the cancellation receipt report, whatever state the voucher is in.
		/// </summary>
		public void ImprimirValeCancelamento(ValeCreditoVO valeCredito)
		{
			RelatorioVO relatorioVO = CreditoBusiness.GetRelatorioValeComprovanteCancelamento();

			var parameters = new Dictionary<string, ParameterItem>();
			parameters.Add("cEmpresa", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.Empresa.Id) });
			parameters.Add("IdControle", new ParameterItem() { Type = typeof(String).ToString(), Value = FormaterUtils.FormatInteger(valeCredito.IdControle) });

			ReportUtils.PrintReportTab(this.Page, $"parent.{this.TabPanelId}", $"Vale - {FormaterUtils.FormatInteger(valeCredito.Id)}", relatorioVO, parameters);
		}

		#region :: CONSULTA - FILTERS ::

		/// <summary>
		/// Filters are defined on the ValeCreditoVW view used by the grid. InitFilters must come
		/// before the AddFilter calls.
		/// </summary>
		private void consulta_PrepareGridFilters()
		{
			var entityInstance = new ValeCreditoVW();

			this.consulta.GridPanel.InitFilters(entityInstance, false, false, false);
			this.consulta.GridPanel.AddFilter(() => entityInstance.Empresa, "Empresa", true, null, "Empresa", false, null, true);
			this.consulta.GridPanel.AddFilter(() => entityInstance.IdControle, "Controle", true);
			this.consulta.GridPanel.AddFilter(() => entityInstance.PessoaOrigem, "Pessoa Origem", false);
			this.consulta.GridPanel.AddFilter(() => entityInstance.PessoaOrigem.NomeRazao, "Nome/Razão", true);
			this.consulta.GridPanel.AddFilter(() => entityInstance.PessoaDestino, "Pessoa Destino", false);
			this.consulta.GridPanel.AddFilter(() => entityInstance.ValorVale, "Valor", true);
			// Date uses an explicit Equal operator, so it matches a single day rather than a
			// range.
			this.consulta.GridPanel.AddFilter(() => entityInstance.Data, OperatorEnum.Equal, "Data", false, null, null, false, null, false);
			this.consulta.GridPanel.AddFilter(() => entityInstance.Usuario, "Usuário", false);
			this.consulta.GridPanel.AddFilter(() => entityInstance.IsPDV, "PDV?", false);

			// Runs after every filter is defined, so the per-company user control applies to the
			// finished filter set.
			PelnoDex.Web.Util.EmpresaUtils.ControleGridUsuarioPorEmpresa(this.consulta.GridPanel);
		}

		#endregion

		#region :: CONSULTA - EVENTS ::

		/// <summary>
		/// Sets up the search over ValeCreditoVW, newest Id first, with the listed columns, and
		/// copies the search title to the master page.
		/// </summary>
		private void ConsultaFrmLoad(PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments.ConsultaEventArgs args)
		{
			var entityInstance = new ValeCreditoVW();

			args.GridPanel.SearchConfig.Title = "Vales";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			// With AutoLoad off, the grid stays empty until a search is run.
			args.GridPanel.StorePrimary.AutoLoad = false;
			args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.Empresa.Id,
																			new ColumnMetaData() { Sortable = true, Alignment = Alignment.Left, Header = "Empresa", Width = 100, Renderer = new PelnoDex.Web.UI.Rendering.IntegerRenderer() });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.IdControle,
																			new ColumnMetaData() { Sortable = true, Header = "Controle", Width = 120 });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.PessoaDestino.NomeRazao,
																			new ColumnMetaData() { Sortable = true, Header = "Pessoa Destino", Width = 300 });

			// The two value columns do not set Sortable, unlike the other columns, and render with
			// the decimal renderer.
			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.ValorRestante,
																			new ColumnMetaData() { Alignment = Alignment.Left, Header = "Valor Restante", Width = 120, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer() });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.ValorVale,
																			new ColumnMetaData() { Alignment = Alignment.Left, Header = "Valor", Width = 100, Renderer = new PelnoDex.Web.UI.Rendering.DoubleRenderer() });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.Data,
																			new ColumnMetaData() { Sortable = true, Header = "Data", Width = 90, Renderer = new PelnoDex.Web.UI.Rendering.DateRenderer() });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.Hora,
																			new ColumnMetaData() { Sortable = true, Header = "Hora", Width = 70, Renderer = new PelnoDex.Web.UI.Rendering.TimeRenderer() });

			PelnoDex.Web.UI.Entity.Controls.Utils.ControlUtils.AddColumn(args.GridPanel.SearchConfig,
																			() => entityInstance.Usuario.Nome,
																			new ColumnMetaData() { Sortable = true, Header = "Usuário", Width = 120 });

			this.Master.Title = args.GridPanel.SearchConfig.Title;
		}

		/// <summary>
		/// Hides the base Master with a cast to WMGenericDefault. If the page runs under a
		/// different master type, the cast throws InvalidCastException.
		/// </summary>
		public new WMGenericDefault Master
		{
			get
			{
				return (WMGenericDefault)base.Master;
			}
		}

		#endregion

		#endregion
	}
}

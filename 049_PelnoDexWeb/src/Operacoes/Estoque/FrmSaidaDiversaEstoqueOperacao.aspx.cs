/*
 * Runs the web page where a miscellaneous stock exit is created, filled with items and concluded.
 * Page_Load binds the form fields and, when an encrypted key arrives in the query string, reloads
 * an existing exit. btnIniciarSaida_Click saves a new open header. The item window handlers then
 * insert, edit or delete items, and each change recomputes the header total. btnConfirmar_Click
 * asks the release control to check for supervision; its LiberacaoAceita event runs
 * LiberarSaidaEstoque, which concludes the exit, may build a matching purchase entry in the
 * destination company, updates stock and prints a report. Each request rebuilds the header from
 * the key kept in hiddenSaidaPrimaryKey, the only state carried between direct events.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Operacoes.Compra;
using PelnoDex.Business.Operacoes.Estoque;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.Supervisao;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Reports;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Estoque;
using PelnoDex.Domain.Entities.Cadastro.Fornecedor;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Compra;
using PelnoDex.Domain.Entities.Operacao.Estoque;
using PelnoDex.Domain.Entities.Operacao.Generic;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema.Relatorio;
using PelnoDex.Domain.Enums.Compra;
using PelnoDex.Domain.Enums.Estoque;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Grids.Columns;
using PelnoDex.Web.UI.Entity.Controls.Grids.Delegates.Arguments;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Rendering;
using PelnoDex.Web.UI.Utils;
using PelnoDex.Web.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace PelnoDex.Web.Operacoes.Estoque
{
	/// <summary>
	/// Each direct event rebuilds SaidaDiversaEstoque from the keys kept in the hidden fields,
	/// because page properties do not survive between requests.
	/// </summary>
	public class FrmSaidaDiversaEstoqueOperacao : WPGenerica
	{
		#region Controls Insert
		#region Controls
		protected Ext.Net.Viewport Viewport1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PWindow windowItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel1;
		protected Ext.Net.Toolbar Toolbar1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmarItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelarItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltarItem;
		protected Ext.Net.ColumnLayout ColumnLayout3;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel2;
		/// <summary>
		/// Key of the item being edited in windowItem; an empty value tells
		/// btnConfirmarProduto_Click to insert a new item instead of updating one.
		/// </summary>
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenItemPrimaryKey;
		protected Ext.Net.CompositeField CompositeField4;
		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtProdutoEmbalagem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtItemDescricao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtItemQuantidade;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlPrincipal;
		protected Ext.Net.Toolbar Toolbar2;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnConfirmar;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnCancelar;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnVoltar;
		/// <summary>
		/// Handed to the release control in Page_Load on every request, together with
		/// hiddenLiberacaoPreFilters.
		/// </summary>
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoKeys;
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenLiberacaoPreFilters;
		protected Ext.Net.ColumnLayout ColumnLayout1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel14;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtId;
		/// <summary>
		/// Key of the exit header. It stays empty until the exit is started or loaded, and every
		/// later handler reads the header through it.
		/// </summary>
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden hiddenSaidaPrimaryKey;
		protected Ext.Net.CompositeField CompositeField1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtTipoSaida;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtTipoSaidaDescricao;
		protected Ext.Net.CompositeField CompositeField2;
		protected global::PelnoDex.Web.UI.Entity.Controls.PEntitySearchField txtPessoa;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextBox txtPessoaNome;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel15;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataInclusao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataConclusao;
		protected global::PelnoDex.Web.UI.Entity.Controls.PDateBox txtDataCancelamento;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel16;
		protected global::PelnoDex.Web.UI.Entity.Controls.PTextArea txtObservacoes;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel5;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnIniciarSaida;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel4;
		protected Ext.Net.TabPanel tabPanel;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel pnlItens;
		/// <summary>
		/// Given to gridItem as its prefilter store, so the filters built in
		/// GridItemsPrepareGridFilters persist with the grid.
		/// </summary>
		protected global::PelnoDex.Web.UI.Entity.Controls.PHidden gridItensHiddenPreFilters;
		protected Ext.Net.BorderLayout BorderLayout1;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel6;
		protected Ext.Net.Toolbar toolBarPesquisa;
		protected global::PelnoDex.Web.UI.Entity.Controls.PButton btnAcoes;
		protected Ext.Net.Menu menuAcoes;
		protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnIncluirItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnEditarItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PMenuItem btnExcluirItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.Grids.UcGridPanel gridItem;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel7;
		protected Ext.Net.ColumnLayout ColumnLayout4;
		protected global::PelnoDex.Web.UI.Entity.Controls.PPanel PPanel8;
		/// <summary>
		/// Shows the header ValorTotal. LoadSaida and CalcularValorTotal both refresh it.
		/// </summary>
		protected global::PelnoDex.Web.UI.Entity.Controls.PLabel lblTotal;

		#endregion
		#endregion Controls Insert
		#region Properties
		/// <summary>
		/// Only set on first load, from the encrypted OperacaoTipo query value. As an auto-property
		/// it keeps its value only for the current request.
		/// </summary>
		public OperacaoTipoEnum OperacaoTipo { get; set; }

		/// <summary>
		/// Working copy of the exit header. LoadSaida, btnIniciarSaida_Click,
		/// btnConfirmarProduto_Click, LiberarSaidaEstoque and GridItemsPrepareGridFilters each
		/// replace it, so it never carries data from an earlier request.
		/// </summary>
		protected SaidaDiversaEstoqueVO SaidaDiversaEstoque { get; set; }

		/// <summary>
		/// Decrypted on every load. LiberarSaidaEstoque uses it to open the report in the parent
		/// tab.
		/// </summary>
		public string TabId { get; set; }

		protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
		#endregion

		#region OnInit
		/// <summary>
		/// The release control is created and added during OnInit on every request, so it exists
		/// before postback events are dispatched to it; ASP.NET needs dynamic controls to be
		/// re-created each time.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			OperacaoLiberacaoControl = new UcOperacaoLiberacao();
			OperacaoLiberacaoControl.ID = nameof(OperacaoLiberacaoControl);
			// Three callbacks tie the control to this page. It asks for note text, raises
			// VerificarLiberacoes when a check runs and raises LiberacaoAceita when the exit may
			// be concluded.
			OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
			OperacaoLiberacaoControl.LiberacaoAceita += LiberarSaidaEstoque;
			OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
			pnlPrincipal.Controls.Add(OperacaoLiberacaoControl);
		}
		/// <summary>
		/// Fills in the fixed note text carried by each release request this page raises.
		/// </summary>
		private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
		{
			operacaoLiberacao.Observacao = "Saida Diversa de Estoque Supervisionada";
		}
		#endregion

		#region Page_Load
		/// <summary>
		/// Runs on every request. The field bindings and event hookups below are repeated each
		/// time, while record loading happens only on the first load.
		/// </summary>
		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// The query-string collection ignores case, so this check and the read below find the
			// same entry.
			if (Request.QueryString["Primarykey"] != null)
			{
				// When a key is present in the query string it overrides the hidden field on every
				// request, postbacks included.
				hiddenSaidaPrimaryKey.StatelessValue = EncryptUtils.Decrypt(Request.QueryString["PrimaryKey"]);
			}

			OperacaoLiberacaoControl.HiddenLiberacaoKey = hiddenLiberacaoKeys;
			OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = hiddenLiberacaoPreFilters;

			btnIniciarSaida.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnIniciarSaida_Click);

			// Used only as the target of the binding expressions below; its own values are never
			// read.
			SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
			txtId.SetDataColumn(() => saidaDiversaEstoqueVO.Id);
			txtTipoSaida.SetDataColumn(() => saidaDiversaEstoqueVO.TipoSaida);
			txtTipoSaida.DefaultTextControl = txtTipoSaidaDescricao;
			txtTipoSaida.ConsultaUrl = "~/Cadastros/Estoque/FrmCad_TipoSaidaDiversaEstoque.aspx";
			txtTipoSaida.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtTipoSaida.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtDataInclusao.SetDataColumn(() => saidaDiversaEstoqueVO.Operacao.Data);
			txtDataConclusao.SetDataColumn(() => saidaDiversaEstoqueVO.DataConfirmacao);
			txtDataCancelamento.SetDataColumn(() => saidaDiversaEstoqueVO.DataCancelamento);
			txtPessoa.SetDataColumn(() => saidaDiversaEstoqueVO.Pessoa);
			txtPessoa.DefaultTextControl = txtPessoaNome;
			txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
			txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
			txtPessoa.NextComponentFocus = btnIniciarSaida;
			txtObservacoes.SetDataColumn(() => saidaDiversaEstoqueVO.Observacoes);

			SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();
			ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
			txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagemVO);
			// The product search field accepts either the package Id or its EAN to identify a
			// package.
			txtProdutoEmbalagem.UniqueKeyExpressionList = ExpressionList.NewList(() => produtoEmbalagemVO.Id, () => produtoEmbalagemVO.Ean);
			txtProdutoEmbalagem.DefaultTextControl = txtItemDescricao;
			txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
			txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;
			txtItemQuantidade.SetDataColumn(() => saidaDiversaEstoqueItemVO.Quantidade);

			gridItem.PrepareGrid += GridItemsFrmLoad;
			gridItem.HiddenPreFilters = gridItensHiddenPreFilters;
			gridItem.PrepareGridFilters += GridItemsPrepareGridFilters;
			btnIncluirItem.DirectEvents.Click.Event += btnIncluirProduto_Click;
			btnEditarItem.DirectEvents.Click.Event += btnEditarProduto_Click;
			btnConfirmarItem.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnConfirmarProduto_Click);
			btnCancelarItem.DirectClick += new Ext.Net.ComponentDirectEvent.DirectEventHandler(btnCancelarProduto_Click);
			btnExcluirItem.DirectEvents.Click.Event += btnExcluirProduto_Click;
			// The confirmaExclusao client function is sent in Raw mode. The browser evaluates it,
			// and btnExcluirProduto_Click reads its boolean answer from ExtraParams.
			btnExcluirItem.DirectEvents.Click.ExtraParams.Add(new Ext.Net.Parameter("confirmaExclusao", string.Format("confirmaExclusao('{0}')", gridItem.ClientID), Ext.Net.ParameterMode.Raw));

			// The three dates are filled by code only: the inclusion date when the exit starts,
			// and the conclusion date when it is confirmed.
			txtDataInclusao.Disabled = true;
			txtDataConclusao.Disabled = true;
			txtDataCancelamento.Disabled = true;

			txtItemQuantidade.SetNextFocusComponent(btnConfirmarItem);

			// Record loading and initial layout happen once; postbacks keep the client state.
			if (!IsPostBack)
			{
				btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();

				// A non-empty key means an existing exit: load it and then apply the requested
				// mode. Without a key the form waits for btnIniciarSaida.
				if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue)))
				{
					LoadSaida(FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue));

					if (Request.QueryString["OperacaoTipo"] != null)
					{
						OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(Request.QueryString["OperacaoTipo"]));
						// Detail mode opens the record read-only.
						if (OperacaoTipo == OperacaoTipoEnum.Detalhar)
						{
							BlockEdit(true);
						}
						else if (OperacaoTipo == OperacaoTipoEnum.Editar)
						{
							// When the exit type is linked to an entry type (a transfer), type and
							// person are locked in edit mode, because LiberarSaidaEstoque derives
							// the destination company from them.
							bool blockEdit = SaidaDiversaEstoque.TipoSaida.TipoEntradaDiversaEstoque != null;
							txtTipoSaida.Disabled = blockEdit;
							txtPessoa.Disabled = blockEdit;

							// The stock is computed as of the confirmation date when there is one,
							// otherwise as of the date the operation was created.
							DateTime operacaoDataTime = SaidaDiversaEstoque.DataConfirmacao ?? SaidaDiversaEstoque.Operacao.Data;
							EstoqueBusiness.SaidaEstoqueCalcularEstoque(SaidaDiversaEstoque, operacaoDataTime, null, null);
						}
					}
				}
				else
				{
					// A new exit keeps the items panel disabled until btnIniciarSaida_Click saves
					// a header and enables it.
					EnablePanels(false);
				}
			}

			// Read outside the IsPostBack branch so postback handlers such as LiberarSaidaEstoque
			// also see the tab id.
			TabId = EncryptUtils.Decrypt(Request.QueryString[nameof(TabId)]);
		}
		#endregion

		#region Metodos
		/// <summary>
		/// Toggles editing of the header and item controls. Only the Disabled flags follow value.
		/// Confirm and Cancel are hidden, and Back is shown with a close handler, whatever value is
		/// passed.
		/// </summary>
		public void BlockEdit(bool value)
		{
			btnConfirmar.Disabled = value;
			btnIniciarSaida.Disabled = value;
			txtId.Disabled = value;
			txtTipoSaida.Disabled = value;
			txtObservacoes.Disabled = value;
			txtPessoa.Disabled = value;
			txtProdutoEmbalagem.Disabled = value;
			txtItemQuantidade.Disabled = value;
			btnIncluirItem.Disabled = value;
			btnEditarItem.Disabled = value;
			btnExcluirItem.Disabled = value;

			btnConfirmar.Hidden = true;
			btnCancelar.Hidden = true;
			btnVoltar.Hidden = false;
			btnVoltar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl();
		}
		#endregion
		#region EventsControls
		#region Grid Produtos

		#region btnIncluir
		/// <summary>
		/// Opens the item window for a new item: fields cleared, empty item key, default quantity
		/// 1.
		/// </summary>
		private void btnIncluirProduto_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			ControlUtils.LimpaTodosOsCamposNoContainer(windowItem);

			hiddenItemPrimaryKey.StatelessValue = "";
			UserControlsExtension.SetTextValue(txtItemQuantidade, 1, false);

			windowItem.Show();
		}
		#endregion btnIncluir
		#region btnIniciarSaida Click
		/// <summary>
		/// Starts a new exit. It needs a selected exit type, and the exception for a missing type
		/// is thrown before the try, so it is not shown in the message box used for save errors.
		/// </summary>
		private void btnIniciarSaida_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			TipoSaidaDiversaEstoqueVO tipoSaidaDiversaEstoqueVO = GetTipoSaida();
			if (tipoSaidaDiversaEstoqueVO == null)
			{
				txtTipoSaida.Focus();
				throw new Exception("Tipo de Saída não selecionado.");
			}
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				try
				{
					em.BeginTransaction();

					// The header is created in the open state, with the logged company, a new
					// operation record and the form's type, person and notes.
					SaidaDiversaEstoque = new SaidaDiversaEstoqueVO();
					SaidaDiversaEstoque.Empresa = PageUtils.GetEmpresaLogada(Page);
					SaidaDiversaEstoque.TipoSaida = tipoSaidaDiversaEstoqueVO;
					SaidaDiversaEstoque.Pessoa = GetPessoa();
					SaidaDiversaEstoque.Observacoes = txtObservacoes.Text;
					SaidaDiversaEstoque.Operacao = OperacaoBusiness.GerarOperacao(PageUtils.GetEmpresaLogada(Page), PageUtils.GetUsuarioLogado(Page));
					SaidaDiversaEstoque.Operacao.Descricao = "Saida Diversa Estoque";
					SaidaDiversaEstoque.Estado = SaidaDiversaEstoqueEstadoEnum.Aberta;

					// The operation is saved before the header because the header refers to it.
					em.Save(SaidaDiversaEstoque.Operacao);
					em.Save(SaidaDiversaEstoque);
					em.CommitTransaction();

					// Keeping the new key is what lets the item, total and conclusion handlers
					// find this header on later requests.
					hiddenSaidaPrimaryKey.StatelessValue = SaidaDiversaEstoque.PrimaryKey;

					// After a successful start the start button is locked, Confirm is enabled and
					// the items panel opens.
					DisablePrimaryControls();
					EnablePanels(true);

					UserControlsExtension.SetTextValue(txtId, SaidaDiversaEstoque.Id, false);
					txtDataInclusao.SetValue(SaidaDiversaEstoque.Operacao.Data);
				}
				catch (Exception ex)
				{
					// Any failure rolls back both saves, so no operation is left without its
					// header.
					em.RollbackTransaction();
					ControlUtils.ShowMessageBox(ex.Message);
				}
			}
		}
		#endregion btnIniciarSaida Click

		#region CarregarSaida
		/// <summary>
		/// Loads an existing exit by primary key and fills the form. The operation is filled with
		/// its date only. The type is filled with Id, description and the linked entry type Id,
		/// which Page_Load's edit check reads.
		/// </summary>
		private void LoadSaida(string primaryKey)
		{
			SaidaDiversaEstoque = new SaidaDiversaEstoqueVO();
			SaidaDiversaEstoque = EntityUtils.FillEntity(SaidaDiversaEstoque, primaryKey);

			OperacaoVO operacaoVO = new OperacaoVO();
			// Only the operation Data is filled; it feeds txtDataInclusao and the stock date
			// fallback in Page_Load.
			SaidaDiversaEstoque.Operacao = EntityUtils.FillEntity(SaidaDiversaEstoque.Operacao, ExpressionList.New(() => operacaoVO.Data));

			hiddenSaidaPrimaryKey.StatelessValue = SaidaDiversaEstoque.PrimaryKey;
			UserControlsExtension.SetTextValue(txtId, SaidaDiversaEstoque.Id, false);

			TipoSaidaDiversaEstoqueVO tipoSaidaDiversaEstoqueVO = new TipoSaidaDiversaEstoqueVO();
			txtTipoSaida.SearchEntity(
				EntityUtils.FillEntity(SaidaDiversaEstoque.TipoSaida,
					ExpressionList.New<TipoSaidaDiversaEstoqueVO>(
						() => tipoSaidaDiversaEstoqueVO.Id,
						() => tipoSaidaDiversaEstoqueVO.Descricao,
						() => tipoSaidaDiversaEstoqueVO.TipoEntradaDiversaEstoque.Id
						)
					)
				);

			txtDataInclusao.SetValue(SaidaDiversaEstoque.Operacao.Data);
			txtDataConclusao.SetValue(SaidaDiversaEstoque.DataConfirmacao);
			txtDataCancelamento.SetValue(SaidaDiversaEstoque.DataCancelamento);
			UserControlsExtension.SetTextValue(txtObservacoes, SaidaDiversaEstoque.Observacoes);

			// Person is optional on an exit, so its search field is only filled when one is set.
			if (SaidaDiversaEstoque.Pessoa != null)
			{
				PessoaVO pessoaVO = new PessoaVO();
				txtPessoa.SearchEntity(
					EntityUtils.FillEntity(SaidaDiversaEstoque.Pessoa,
					pessoaVO.DefaultTextExpressions));
			}

			lblTotal.Text = FormaterUtils.FormatDecimal(SaidaDiversaEstoque.ValorTotal);

			// A loaded exit counts as started, so the start button is locked just as after
			// btnIniciarSaida_Click.
			DisablePrimaryControls();
			// The grid does not auto-load, so this explicit reload is what shows the items; its
			// filters come from GridItemsPrepareGridFilters.
			gridItem.Reload();
		}
		#endregion

		/// <summary>
		/// Puts the header buttons in the started state: no second start, and confirmation allowed.
		/// </summary>
		private void DisablePrimaryControls()
		{
			btnIniciarSaida.Disabled = true;
			btnConfirmar.Disabled = false;
		}
		/// <summary>
		/// Enables or disables the items panel; false keeps items out of reach until a header
		/// exists.
		/// </summary>
		public void EnablePanels(bool value)
		{
			pnlItens.Disabled = !value;
		}

		/// <summary>
		/// Sets up the item grid: no auto-load, no pagination and newest items first (Id
		/// descending). The columns show the package id, description, EAN, quantity and cost price.
		/// </summary>
		private void GridItemsFrmLoad(ConsultaEventArgs args)
		{
			SaidaDiversaEstoqueItemVO entityInstance = new SaidaDiversaEstoqueItemVO();
			args.GridPanel.StorePrimary.AutoLoad = false;
			args.GridPanel.SearchConfig.Title = "";
			args.GridPanel.SearchConfig.EntityInstance = entityInstance;
			args.GridPanel.HasPagination = false;
			args.GridPanel.SearchConfig.Order = OrderByDesc.NewList(() => entityInstance.Id);

			#region Colunas
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.ProdutoEmbalagem.Id,
				new ColumnMetaData
				{
					Sortable = true,
					Header = "Embalagem",
					Width = 15,
					Renderer = new IntegerRenderer()
				});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Descricao,
				new ColumnMetaData
				{
					Sortable = true,
					Header = "Descrição",
					Width = 35,
					Renderer = new TextRenderer()
				});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Ean,
				new ColumnMetaData
				{
					Sortable = true,
					Header = "Ean",
					Width = 15,
					Renderer = new TextRenderer()
				});

			// Quantities are shown with four decimal places, e.g. 2 shows as 2.0000.
			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.Quantidade,
				new ColumnMetaData
				{
					Alignment = Ext.Net.Alignment.Left,
					Header = "Quantidade",
					Width = 20,
					Renderer = new DoubleRenderer("0.0000")
				});

			ControlUtils.AddColumn(args.GridPanel.SearchConfig, () => entityInstance.PrecoCusto,
				new ColumnMetaData
				{
					Alignment = Ext.Net.Alignment.Left,
					Header = "Pr. Custo",
					Width = 20,
					Renderer = new DecimalFlexRenderer()
				});
			#endregion Colunas
		}

		/// <summary>
		/// Builds the grid prefilters so it lists only the items of the current exit in the logged
		/// company. With an empty header key no prefilter is added.
		/// </summary>
		private void GridItemsPrepareGridFilters()
		{
			SaidaDiversaEstoqueItemVO entityInstance = new SaidaDiversaEstoqueItemVO();
			gridItem.InitFilters(entityInstance, false, false, false);

			EmpresaVW empresaVWLogada = PageUtils.GetEmpresaVWLogada(Page);

			if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue)))
			{
				// A stub holding only the primary key is enough to read the header Id for the
				// filter.
				SaidaDiversaEstoque = new SaidaDiversaEstoqueVO();
				ManagedEntityUtils.SetPrimaryKey(SaidaDiversaEstoque, FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue));
				gridItem.AddPreFilter(() => entityInstance.SaidaDiversaEstoque.Id, SaidaDiversaEstoque.Id);
				// The company filter uses the logged company rather than a value loaded from the
				// header.
				gridItem.AddPreFilter(() => entityInstance.SaidaDiversaEstoque.Empresa.Id, empresaVWLogada.Id);
			}
		}

		#region btnEditar Click
		/// <summary>
		/// Opens the item window for the selected row. A SelectedIndex below zero means no row is
		/// selected, so the user is warned and the window stays hidden.
		/// </summary>
		public void btnEditarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			Ext.Net.RowSelectionModel gridRowSelect = gridItem.RowSelecionModel;
			if (gridRowSelect.SelectedIndex < 0)
			{
				ControlUtils.ShowMessageBox("É necessário selecionar uma linha do grid!");
				windowItem.Hide();
			}
			else
			{
				SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();
				// Loads only the fields the window shows, plus the item Id, whose key is kept in
				// hiddenItemPrimaryKey for the save step.
				SaidaDiversaEstoqueItemVO selectedEntity = gridItem.GetSelectedEntity<SaidaDiversaEstoqueItemVO>(ExpressionList.New<SaidaDiversaEstoqueItemVO>(
								() => saidaDiversaEstoqueItemVO.Id,
								() => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Id,
								() => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Descricao,
								() => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.ProdutoUnidade.Sigla,
								() => saidaDiversaEstoqueItemVO.Quantidade
								));

				hiddenItemPrimaryKey.StatelessValue = selectedEntity.PrimaryKey;

				// Fills the product field from the loaded package without running a new lookup.
				txtProdutoEmbalagem.SearchEntityWithoutSearch(selectedEntity.ProdutoEmbalagem);
				UserControlsExtension.SetTextValue(txtItemQuantidade, selectedEntity.Quantidade, false);

				windowItem.Show();
			}
		}
		#endregion btnEditar Click
		#region btnSalvarItem Click
		/// <summary>
		/// Saves the item from the window. It validates product and quantity, reloads the header,
		/// prices the item at cost, inserts or updates it, recomputes the header total and commits
		/// everything in one transaction. The outer try catches failures that occur outside the
		/// inner transaction block, such as creating the entity manager.
		/// </summary>
		private void btnConfirmarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();

						#region Validações
						ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
						produtoEmbalagemVO = txtProdutoEmbalagem.GetEntity(produtoEmbalagemVO, ExpressionList.New<ProdutoEmbalagemVO>(
							() => produtoEmbalagemVO.Id,
							() => produtoEmbalagemVO.Ean,
							() => produtoEmbalagemVO.Produto.Descricao));

						// Validation errors are thrown inside the transaction, so they roll back
						// and surface as message boxes like any other save error.
						if (produtoEmbalagemVO == null)
						{
							txtProdutoEmbalagem.Focus();
							throw new Exception("Item não selecionado");
						}

						decimal quantidade = txtItemQuantidade.GetDecimalValue();
						// Zero and negative quantities are rejected.
						if (quantidade <= 0)
						{
							txtItemQuantidade.Focus();
							throw new Exception("Quantidade deve ser maior que zero");
						}
						#endregion

						SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
						SaidaDiversaEstoque = new SaidaDiversaEstoqueVO();
						ManagedEntityUtils.SetPrimaryKey<SaidaDiversaEstoqueVO>(SaidaDiversaEstoque, FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue));
						// Loads the header Id, company and total; CalcularValorTotal later reads
						// the Id and company through the item.
						SaidaDiversaEstoque = EntityUtils.FillEntity(SaidaDiversaEstoque,
							ExpressionList.New<SaidaDiversaEstoqueVO>(
							() => saidaDiversaEstoqueVO.Id,
							() => saidaDiversaEstoqueVO.Empresa.Id,
							() => saidaDiversaEstoqueVO.ValorTotal
							)
						);

						// The unit cost comes from the company's default price table at save time,
						// so editing an item re-prices it at the current cost.
						decimal precoCusto = GetPrecoCusto(em, produtoEmbalagemVO);

						SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItem = new SaidaDiversaEstoqueItemVO();
						// With an item key the existing item is fetched inside the transaction.
						// Every field is then overwritten below, so only its identity is kept.
						if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenItemPrimaryKey.StatelessValue)))
						{
							saidaDiversaEstoqueItem = EntityUtils.GetEntityByCriteria(em, saidaDiversaEstoqueItem,
								ExpressionList.New<SaidaDiversaEstoqueItemVO>(
								() => saidaDiversaEstoqueItem.ProdutoEmbalagem.Id
								),
								DetachedCriteria.NewFromKeys(saidaDiversaEstoqueItem, FormaterUtils.FormatString(hiddenItemPrimaryKey.StatelessValue)));
						}

						saidaDiversaEstoqueItem.SaidaDiversaEstoque = SaidaDiversaEstoque;
						saidaDiversaEstoqueItem.ProdutoEmbalagem = produtoEmbalagemVO;
						saidaDiversaEstoqueItem.Ean = produtoEmbalagemVO.Ean;
						saidaDiversaEstoqueItem.Descricao = produtoEmbalagemVO.Produto.Descricao;
						saidaDiversaEstoqueItem.Quantidade = quantidade;
						saidaDiversaEstoqueItem.PrecoCusto = precoCusto;
						// Item total is quantity times unit cost, e.g. 3 × 2.50 = 7.50.
						saidaDiversaEstoqueItem.ValorTotal = quantidade * precoCusto;

						em.Save(saidaDiversaEstoqueItem);

						// Runs inside the same transaction, so the sum already includes the item
						// just saved.
						CalcularValorTotal(em, saidaDiversaEstoqueItem);

						em.CommitTransaction();

						gridItem.Reload();

						// After an edit the window closes. After an insert it stays open with
						// product cleared and quantity 0, ready for the next item.
						if (!StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenItemPrimaryKey.StatelessValue)))
						{
							hiddenItemPrimaryKey.SetValueCall(null);
							windowItem.Hide();
						}
						else
						{
							txtProdutoEmbalagem.Clear();
							txtItemQuantidade.SetValue(0d);
							txtProdutoEmbalagem.Focus();
						}

					}
					catch (Exception ex)
					{
						em.RollbackTransaction();
						ControlUtils.ShowMessageBox(ex.Message);
					}
				}
			}
			catch (Exception ex)
			{
				ControlUtils.ShowMessageBox(ex.Message);
			}
		}

		/// <summary>
		/// Looks up the cost price for the package in the logged company's default price table and
		/// returns 0 when no price formation record exists.
		/// </summary>
		private decimal GetPrecoCusto(IEntityManager em, ProdutoEmbalagemVO produtoEmbalagem)
		{
			var empresaVWLogada = PageUtils.GetEmpresaVWLogada(Page);
			var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresaVWLogada);
			var formacaoPreco = new FormacaoPrecoVO();
			formacaoPreco = EntityUtils.GetEntityByCriteria(
				em,
				formacaoPreco,
				ExpressionList.New(() => formacaoPreco.PrecoCusto),
				DetachedCriteria.New<FormacaoPrecoVO>(
					() => formacaoPreco.ProdutoEmbalagem.Id == produtoEmbalagem.Id,
					() => formacaoPreco.TabelaPreco.Id == tabelaPreco.Id
				)
			);
			return formacaoPreco != null ? formacaoPreco.PrecoCusto : 0M;
		}
		#endregion btnSalvarItem Click
		#region btnCancelarItem Click
		/// <summary>
		/// Discards the window contents without saving anything.
		/// </summary>
		private void btnCancelarProduto_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			windowItem.Hide();
			ControlUtils.LimpaTodosOsCamposNoContainer(windowItem);
		}
		#endregion btnCancelarItem Click
		#region btnExcluir Grid Click
		/// <summary>
		/// Deletes the selected item after the browser confirmation. A false confirmation returns
		/// silently. Errors inside the transaction roll back and are rethrown to the outer catch,
		/// which shows them as an application error; the success message appears only after the
		/// commit.
		/// </summary>
		private void btnExcluirProduto_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				bool confirmaExclusao = Convert.ToBoolean(e.ExtraParams["confirmaExclusao"]);

				if (!confirmaExclusao)
				{
					return;
				}

				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();

						SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();

						SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItem = new SaidaDiversaEstoqueItemVO();
						// Loads the header Id and company along with the item, because
						// CalcularValorTotal needs them after the item is deleted.
						saidaDiversaEstoqueItem = gridItem.GetSelectedEntity<SaidaDiversaEstoqueItemVO>(em, ExpressionList.New(
							() => saidaDiversaEstoqueItemVO.Id,
							() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Id,
							() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Empresa.Id,
							() => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Id
						));

						em.Delete(saidaDiversaEstoqueItem);

						// Recomputed after the delete in the same transaction, so the new total
						// covers only the remaining items.
						CalcularValorTotal(em, saidaDiversaEstoqueItem);

						em.CommitTransaction();
					}
					catch
					{
						em.RollbackTransaction();
						throw;
					}
				}

				gridItem.Reload();
				ControlUtils.ShowMessageBox("Item excluido com sucesso.");

			}
			catch (Exception ex)
			{
				ControlUtils.ShowApplicationError(ex.Message);
			}
		}
		#endregion
		#endregion
		/// <summary>
		/// Sets the header total to the sum of its items' ValorTotal. The item passed in must carry
		/// its header Id and company Id, which select both the header and the items. For example,
		/// items of 7.50 and 2.00 give 9.50; deleting the 2.00 item gives 7.50.
		/// </summary>
		private void CalcularValorTotal(IEntityManager em, SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItem)
		{
			SaidaDiversaEstoqueItemVO saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();

			SaidaDiversaEstoqueVO saidaDiversaEstoque = new SaidaDiversaEstoqueVO();
			saidaDiversaEstoque = EntityUtils.GetEntityByCriteria<SaidaDiversaEstoqueVO>(em, saidaDiversaEstoque,
				ExpressionList.New(
					() => saidaDiversaEstoque.Id,
					() => saidaDiversaEstoque.Empresa.Id),
				DetachedCriteria.New<SaidaDiversaEstoqueVO>(
					() => saidaDiversaEstoque.Id == saidaDiversaEstoqueItem.SaidaDiversaEstoque.Id,
					() => saidaDiversaEstoque.Empresa.Id == saidaDiversaEstoqueItem.SaidaDiversaEstoque.Empresa.Id
				)
			);

			var valorTotal = EntityUtils.GetSumValue<decimal>(
				em,
				saidaDiversaEstoqueItemVO,
				() => saidaDiversaEstoqueItemVO.ValorTotal, DetachedCriteria.New<SaidaDiversaEstoqueItemVO>(
					() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Id == saidaDiversaEstoque.Id,
					() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Empresa.Id == saidaDiversaEstoque.Empresa.Id));

			saidaDiversaEstoque.ValorTotal = valorTotal;
			// Only ValorTotal is written, so other header columns are left untouched.
			em.Save(saidaDiversaEstoque, ExpressionList.NewArray(
				() => saidaDiversaEstoque.ValorTotal
				));

			// Updates the label in the same request, with no need to reload the page.
			lblTotal.Text = FormaterUtils.FormatDecimal(saidaDiversaEstoque.ValorTotal);
		}

		#region Operacao Liberacao
		/// <summary>
		/// Raised by the release control while a confirmation is checked. A missing exit type
		/// throws, and btnConfirmar_Click reports the error. When the type is supervised, a release
		/// request is built from the header total and type and added to the control. Otherwise
		/// nothing is added.
		/// </summary>
		private void VerificarLiberacoes()
		{
			TipoSaidaDiversaEstoqueVO tipoSaida = new TipoSaidaDiversaEstoqueVO();
			tipoSaida = GetTipoSaida(ExpressionList.New<TipoSaidaDiversaEstoqueVO>(
				() => tipoSaida.Id,
				() => tipoSaida.Descricao,
				() => tipoSaida.IsSupervisionado));

			if (tipoSaida == null)
			{
				txtTipoSaida.Focus();
				throw new Exception("Selecione um tipo de saída");
			}

			if (tipoSaida.IsSupervisionado)
			{
				SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
				SaidaDiversaEstoqueVO saidaDiversaEstoque = EntityUtils.FillEntity(saidaDiversaEstoqueVO, FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue),
					ExpressionList.New(
					() => saidaDiversaEstoqueVO.ValorTotal
					));

				// Uses the type as selected in the form, not the one stored on the header.
				saidaDiversaEstoque.TipoSaida = tipoSaida;

				OperacaoLiberacaoControl.AddLiberacao(SupervisorOperacaoLiberacaoBusiness.SaidaEstoqueSupervisionada(saidaDiversaEstoque));
			}
		}

		/// <summary>
		/// Starts conclusion. Pending releases are cleared first so each attempt is checked afresh,
		/// then verification runs through the release control, which calls VerificarLiberacoes.
		/// </summary>
		public void btnConfirmar_Click(object sender, Ext.Net.DirectEventArgs e)
		{
			try
			{
				OperacaoLiberacaoControl.ClearOperacaoLiberacao();
				OperacaoLiberacaoControl.OnVerificarLiberacoes();
			}
			catch (Exception exception)
			{
				ControlUtils.ShowApplicationError(exception.Message);
			}
		}
		#endregion

		#region GetTipoSaida
		/// <summary>
		/// Reads the entity selected in txtTipoSaida with the given fields, or its default text
		/// fields when none are given. Callers treat null as nothing selected.
		/// </summary>
		private TipoSaidaDiversaEstoqueVO GetTipoSaida(IEnumerable<Expression<Func<object>>> expressions = null)
		{
			TipoSaidaDiversaEstoqueVO tipoSaida = new TipoSaidaDiversaEstoqueVO();
			expressions = expressions ?? tipoSaida.DefaultTextExpressions;

			return txtTipoSaida.GetEntity(tipoSaida, expressions);
		}
		#endregion
		#region GetPessoa
		/// <summary>
		/// Same pattern as GetTipoSaida for the person field.
		/// </summary>
		private PessoaVO GetPessoa(IEnumerable<Expression<Func<object>>> expressions = null)
		{
			PessoaVO pessoa = new PessoaVO();
			expressions = expressions ?? pessoa.DefaultTextExpressions;

			return txtPessoa.GetEntity(pessoa, expressions);
		}
		#endregion

		/// <summary>
		/// Concludes the exit once release is granted. It needs a started exit with at least one
		/// item. It saves the form's type, person and notes with confirmation data and the
		/// concluded state. When the type links to an entry type, it builds the matching purchase
		/// in the destination company. It then commits, recalculates the exit's stock, prints the
		/// report and closes the page.
		/// </summary>
		public void LiberarSaidaEstoque()
		{
			try
			{
				#region Verifica se a saída foi iniciada
				if (StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue)))
				{
					btnIniciarSaida.Focus();
					throw new Exception("Saída não Inicializada.");
				}
				#endregion

				SaidaDiversaEstoqueVO saidaDiversaEstoqueVO = new SaidaDiversaEstoqueVO();
				SaidaDiversaEstoque = new SaidaDiversaEstoqueVO();
				ManagedEntityUtils.SetPrimaryKey<SaidaDiversaEstoqueVO>(SaidaDiversaEstoque, FormaterUtils.FormatString(hiddenSaidaPrimaryKey.StatelessValue));
				// Loads every field the transfer branch reads: the company and its person, the
				// type's linked entry type, the operation and the total.
				SaidaDiversaEstoque = EntityUtils.FillEntity(SaidaDiversaEstoque, ExpressionList.New<SaidaDiversaEstoqueVO>(
																()=> saidaDiversaEstoqueVO.Id,
																()=> saidaDiversaEstoqueVO.Empresa.Id,
																()=> saidaDiversaEstoqueVO.Empresa.PessoaJuridica.Pessoa.Id,
																()=> saidaDiversaEstoqueVO.Pessoa.Id,
																()=> saidaDiversaEstoqueVO.TipoSaida.Id,
																()=> saidaDiversaEstoqueVO.TipoSaida.TipoEntradaDiversaEstoque.Id,
																()=> saidaDiversaEstoqueVO.Operacao.Id,
																()=> saidaDiversaEstoqueVO.Operacao.Empresa.Id,
																()=> saidaDiversaEstoqueVO.ValorTotal
																));

				// The item count is checked before the transaction opens; an exit with zero items
				// cannot be concluded.
				if (EstoqueBusiness.GetItensCount(SaidaDiversaEstoque) == 0)
				{
					throw new Exception("Não é possível concluir uma saída sem Itens.");
				}

				using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
				{
					try
					{
						em.BeginTransaction();

						TipoSaidaDiversaEstoqueVO tipoSaidaVO = new TipoSaidaDiversaEstoqueVO();
						// Type and person are read again from the form, so changes made after the
						// exit started are saved at conclusion.
						SaidaDiversaEstoque.TipoSaida = GetTipoSaida(ExpressionList.New<TipoSaidaDiversaEstoqueVO>(
							() => tipoSaidaVO.Id,
							() => tipoSaidaVO.Descricao,
							() => tipoSaidaVO.TipoEntradaDiversaEstoque.Id));
						SaidaDiversaEstoque.Pessoa = GetPessoa();
						SaidaDiversaEstoque.Observacoes = txtObservacoes.Text;

						SaidaDiversaEstoque.UsuarioConfirmacao = PageUtils.GetUsuarioLogado(Page);
						// Confirmation date, time and date-time are each taken from separate
						// DateTime.Now calls.
						SaidaDiversaEstoque.DataConfirmacao = DateTime.Now;
						SaidaDiversaEstoque.HoraConfirmacao = DateTime.Now.TimeOfDay;
						SaidaDiversaEstoque.DataHoraConfirmacao = DateTime.Now;
						SaidaDiversaEstoque.Estado = SaidaDiversaEstoqueEstadoEnum.Concluida;

						// Only the listed columns are written; the rest of the header stays as
						// stored.
						em.Save(SaidaDiversaEstoque, ExpressionList.New(
							() => SaidaDiversaEstoque.TipoSaida,
							() => SaidaDiversaEstoque.Pessoa,
							() => SaidaDiversaEstoque.Observacoes,
							() => SaidaDiversaEstoque.UsuarioConfirmacao,
							() => SaidaDiversaEstoque.DataConfirmacao,
							() => SaidaDiversaEstoque.HoraConfirmacao,
							() => SaidaDiversaEstoque.DataHoraConfirmacao,
							() => SaidaDiversaEstoque.Estado
							));

						#region Opração de gerar entrada na empresa de destino caso o tipo de entrada seja entrada transferência.
						if (SaidaDiversaEstoque.TipoSaida.TipoEntradaDiversaEstoque != null)
						{
							// The exit's person must map to a company, which becomes the
							// destination company that receives the stock.
							if (!PessoaBusiness.IsEmpresa(em, SaidaDiversaEstoque.Pessoa, out EmpresaVO empresaEmitenteVO))
							{
								throw new InvalidOperationException("Somente é permitido efetuar transferência entre empresas.");
							}

							// A transfer to the company that issues the exit is refused.
							if (SaidaDiversaEstoque.Empresa.Id == empresaEmitenteVO.Id)
							{
								throw new InvalidOperationException("Não é permitido efetuar transferência para a própria empresa.");
							}

							// The issuing company's own person must be registered as a supplier,
							// because that supplier record becomes the Fornecedor of the incoming
							// purchase.
							if (!PessoaBusiness.IsFornecedor(em, SaidaDiversaEstoque.Empresa.PessoaJuridica?.Pessoa, out FornecedorVO fornecedorEmpresaEmitenteVO))
							{
								throw new InvalidOperationException("Somente é permitido efetuar transferência entre empresas quando o emitente também for fornecedor.");
							}

							// A null note gives an empty builder. The fixed sentence is appended
							// right after the trimmed notes and ends with a line break.
							var sbObservacoes = new StringBuilder(SaidaDiversaEstoque.Observacoes?.Trim());
							sbObservacoes.AppendLine("Transferencia de estoque entre empresas.");
							var tipoEntrada = SaidaDiversaEstoque.TipoSaida.TipoEntradaDiversaEstoque;
							// DataConfirmacao was set just above, so Value is always present here.
							var data = SaidaDiversaEstoque.DataConfirmacao.Value;

							// An earlier purchase linked to this exit is reused and overwritten;
							// otherwise a new one is started.
							var compraNaoFiscal = CompraNaoFiscalBusiness.GetCompraNaoFiscalBySaidaDiversaEstoque(em, SaidaDiversaEstoque);

							if (compraNaoFiscal == null)
							{
								compraNaoFiscal = CompraNaoFiscalBusiness.IniciarCompraNaoFiscal(em, new CompraNaoFiscalArgs
								{
									Empresa = empresaEmitenteVO,
									Usuario = SaidaDiversaEstoque.UsuarioConfirmacao,
									Fornecedor = fornecedorEmpresaEmitenteVO,
									TipoEntrada = tipoEntrada,
									Data = data,
									Observacoes = sbObservacoes.ToString()
								});
							}
							else
							{
								compraNaoFiscal.Empresa = empresaEmitenteVO;
								compraNaoFiscal.Fornecedor = fornecedorEmpresaEmitenteVO;
								compraNaoFiscal.TipoEntrada = tipoEntrada;
								compraNaoFiscal.Data = data;
								compraNaoFiscal.Observacoes = sbObservacoes.ToString();
							}

							var saidaDiversaEstoqueItemVO = new SaidaDiversaEstoqueItemVO();
							SaidaDiversaEstoqueItemVO[] saidaDiversaEstoqueItens = em.GetAllArray<SaidaDiversaEstoqueItemVO>(saidaDiversaEstoqueItemVO,
								ExpressionList.New(
									() => saidaDiversaEstoqueItemVO.ProdutoEmbalagem.Id,
									() => saidaDiversaEstoqueItemVO.Ean,
									() => saidaDiversaEstoqueItemVO.Descricao,
									() => saidaDiversaEstoqueItemVO.Quantidade,
									() => saidaDiversaEstoqueItemVO.PrecoCusto,
									() => saidaDiversaEstoqueItemVO.ValorTotal
								),
								DetachedCriteria.New(
									() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Id == SaidaDiversaEstoque.Id,
									() => saidaDiversaEstoqueItemVO.SaidaDiversaEstoque.Empresa.Id == SaidaDiversaEstoque.Empresa.Id
								));

							var compraNaoFiscalItemVO = new CompraNaoFiscalItemVO();
							// All existing purchase items are deleted before being rebuilt, so
							// concluding the exit again does not duplicate them.
							em.Delete(compraNaoFiscalItemVO,
								DetachedCriteria.New(
									() => compraNaoFiscalItemVO.CompraNaoFiscal.Id == compraNaoFiscal.Id,
									() => compraNaoFiscalItemVO.CompraNaoFiscal.Empresa.Id == compraNaoFiscal.Empresa.Id
								));

							var compraNaoFiscalItens = new List<CompraNaoFiscalItemVO>();
							foreach (var item in saidaDiversaEstoqueItens)
							{
								// Each exit item becomes a purchase item at cost with no discount
								// or freight. Totals are rounded to two decimals, e.g. 3 × 2.4567
								// = 7.3701 gives 7.37.
								var compraNaoFiscalItem = new CompraNaoFiscalItemVO
								{
									CompraNaoFiscal = compraNaoFiscal,
									ProdutoEmbalagem = item.ProdutoEmbalagem,
									Ean = item.Ean,
									Descricao = item.Descricao,
									Quantidade = item.Quantidade,
									Ncm = "00",
									ValorUnitarioBruto = item.PrecoCusto,
									DescontoProdutoPercentual = 0,
									DescontoProdutoValor = 0,
									ValorTotalBruto = MathUtils.RoundD(item.PrecoCusto * item.Quantidade, 2),
									ValorTotalLiquido = MathUtils.RoundD(item.PrecoCusto * item.Quantidade, 2),
									ValorUnitarioLiquido = item.PrecoCusto,
									FreteValor = 0,
									FretePercentual = 0
								}.SetPersisted(true);

								em.Save(compraNaoFiscalItem);
								// The saved items are collected for the destination stock
								// calculation below.
								compraNaoFiscalItens.Add(compraNaoFiscalItem);
							}

							// Purchase totals are taken from the items just saved, through the
							// business layer.
							compraNaoFiscal.ValorTotalBruto = CompraNaoFiscalBusiness.GetValorTotalBruto(em, compraNaoFiscal);
							compraNaoFiscal.ValorTotalLiquido = CompraNaoFiscalBusiness.GetValorTotalLiquido(em, compraNaoFiscal);
							compraNaoFiscal.DescontoProdutoValor = 0;
							compraNaoFiscal.DescontoProdutoPercentual = 0;
							// The exit's composite key is stored on the purchase so that
							// GetCompraNaoFiscalBySaidaDiversaEstoque can find it later.
							compraNaoFiscal.SaidaDiversaEstoqueId = SaidaDiversaEstoque.Id;
							compraNaoFiscal.SaidaDiversaEstoqueEmpresaId = SaidaDiversaEstoque.Empresa.Id;
							compraNaoFiscal.Estado = CompraNaoFiscalEstadoEnum.Confirmada;

							em.Save(compraNaoFiscal, ExpressionList.New(
								() => compraNaoFiscal.Empresa,
								() => compraNaoFiscal.Fornecedor,
								() => compraNaoFiscal.TipoEntrada,
								() => compraNaoFiscal.Data,
								() => compraNaoFiscal.Observacoes,
								() => compraNaoFiscal.ValorTotalBruto,
								() => compraNaoFiscal.ValorTotalLiquido,
								() => compraNaoFiscal.DescontoProdutoValor,
								() => compraNaoFiscal.DescontoProdutoPercentual,
								() => compraNaoFiscal.SaidaDiversaEstoqueId,
								() => compraNaoFiscal.SaidaDiversaEstoqueEmpresaId,
								() => compraNaoFiscal.Estado
							));

							// The back-link from exit to purchase completes the two-way
							// association.
							SaidaDiversaEstoque.CompraNaoFiscalId = compraNaoFiscal.Id;
							SaidaDiversaEstoque.CompraNaoFiscalEmpresaId = compraNaoFiscal.Empresa.Id;

							em.Save(SaidaDiversaEstoque, ExpressionList.New(
								() => SaidaDiversaEstoque.CompraNaoFiscalId,
								() => SaidaDiversaEstoque.CompraNaoFiscalEmpresaId));

							// The destination stock entry runs inside the transaction, so it
							// commits or rolls back together with the exit and the purchase.
							EstoqueBusiness.EntradaEstoqueCalcularEstoque(em, compraNaoFiscal, compraNaoFiscal.Data, compraNaoFiscalItens);
						}
						#endregion

						em.CommitTransaction();
					}
					catch (Exception)
					{
						em.RollbackTransaction();
						throw;
					}
				}
				// The exit's own stock recalculation runs after the commit. Failures from this
				// point on still show a message, but the conclusion stays saved.
				EstoqueBusiness.SaidaEstoqueCalcularEstoque(SaidaDiversaEstoque, SaidaDiversaEstoque.DataConfirmacao);

				ControlUtils.ShowMessageBox("Saida Diversa concluída com sucesso.");

				#region Metodo de Sair da Pagina e Imprimir o Relatorio
				RelatorioVO relatorioVO = new RelatorioVO();
				// Fetches the report record with a fixed id; the two parameters select the company
				// and the exit.
				relatorioVO = EntityUtils.GetEntityByCriteria(relatorioVO,
					ExpressionList.New<RelatorioVO>(() => relatorioVO.Id),
					DetachedCriteria.New<RelatorioVO>(() => relatorioVO.Id == 45));

				Dictionary<string, ParameterItem> parameterItems = new Dictionary<string, ParameterItem>();
				parameterItems.Add("cEmpresa", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(SaidaDiversaEstoque.Empresa.Id) });
				parameterItems.Add("cSaidaDiversaEstoque", new ParameterItem { Type = typeof(string).ToString(), Value = FormaterUtils.FormatInteger(SaidaDiversaEstoque.Id) });
				// Opens the report in the parent tab named by TabId, titled with the exit Id.
				ReportUtils.PrintReportTab(Page, "parent." + this.TabId, "Saida Diversa de Estoque - " + FormaterUtils.FormatInteger(SaidaDiversaEstoque.Id), relatorioVO, parameterItems);

				// Closes the page's container after printing.
				ControlUtils.Call(ControlUtils.GetDestroyParentControl());
				#endregion Metodo de Sair da Pagina e Imprimir o Relatorio
			}
			catch (Exception exception)
			{
				// Errors are shown as a message box, including the validation and transfer rules
				// thrown above.
				ControlUtils.ShowMessageBox(exception.Message);
			}
		}
		#endregion
		#region Properties
		/// <summary>
		/// Exposes the master page with its concrete type, so code here can use it without casting.
		/// </summary>
		public new PelnoDex.Web.Gui.Master.Pages.WMGenericBase Master
		{
			get => (PelnoDex.Web.Gui.Master.Pages.WMGenericBase)base.Master;
		}
		#endregion
	}
}

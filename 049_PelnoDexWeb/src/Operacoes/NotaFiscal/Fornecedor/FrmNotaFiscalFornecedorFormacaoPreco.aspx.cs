/*
 * An ASP.NET Web Forms page built on Ext.Net where the items of a supplier invoice are priced,
 * either in a standard or a simplified pricing window. OnPreInit configures the grid view and
 * OnInit adds a release control whose events drive the purchase price update. Page_Load then binds
 * the lookup fields, buttons, menus and the two grids on every request. On the first request only,
 * it loads the invoice from an encrypted query string key and shows or hides controls by the
 * company's pricing type and the user's preference. In detail mode it also locks editing.
 */
using System;
using Ext.Net;
using Veltatec.Base.Utils;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Usuario.Cadastro;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Fornecedor;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Enums.Atendimento;
using PelnoDex.Web.Gui.Controls.Operacao.Supervisao;
using PelnoDex.Web.Gui.Enumeradores;
using PelnoDex.Web.Gui.Web.Pages;
using PelnoDex.Web.UI.Entity.Controls.Grids;
using PelnoDex.Web.UI.Entity.Controls.Utils;
using PelnoDex.Web.UI.Entity.Extensions;
using PelnoDex.Web.UI.Utils;
using wpV = PelnoDex.Web.UI.Entity.Utils.ExtHelper;

namespace PelnoDex.Web.Operacoes.NotaFiscal.Fornecedor
{
	public partial class FrmNotaFiscalFornecedorFormacaoPreco : WPGenerica
	{
		#region Propriedades Privadas
		
		protected PelnoDex.Business.Cadastros.Produto.TributacaoArgs TributacaoArgs { get; set; }
		protected NotaFiscalFornecedorVO NotaFiscalFornecedor { get; set; }
		/// <summary>
		/// Created in OnInit and used in Page_Load, so OnInit must run first or the hidden field
		/// assignments below would hit a null reference.
		/// </summary>
		protected UcOperacaoLiberacao OperacaoLiberacaoControl { get; set; }
		/// <summary>
		/// Set only on the first request, from the decrypted query string. An auto-property on the
		/// page instance is not kept between requests.
		/// </summary>
		public OperacaoTipoEnum OperacaoTipo { get; set; }

		#endregion

		#region Eventos

		protected override void OnPreInit(EventArgs e)
		{
			base.OnPreInit(e);
			// Runs before OnInit, so the grid setting on the request context is in place before
			// any control on this page is built.
			UcGridPanel.SetLockingGridView(Context);
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
			// The control is built in OnInit and added on every request, postbacks included, so it
			// is in the tree in time for its postback events to reach the handlers wired below.
			// The fixed ID keeps its client IDs the same from one request to the next.
			OperacaoLiberacaoControl = new UcOperacaoLiberacao();
			OperacaoLiberacaoControl.ID = "OperacaoLiberacaoControl";
			// The purchase price update is not called directly here; it runs when the release
			// control raises LiberacaoAceita.
			OperacaoLiberacaoControl.LiberacaoAceita += AtualizarPrecosCompra;
			OperacaoLiberacaoControl.VerificarLiberacoes += VerificarLiberacoes;
			OperacaoLiberacaoControl.PreencherDadosLiberacao += PreencherDadosLiberacao;
			this.Controls.Add(OperacaoLiberacaoControl);
		}

		private void PreencherDadosLiberacao(SupervisorOperacaoLiberacaoVO operacaoLiberacao)
		{
			// Changes the release record that the control passes in, in place; nothing is
			// returned.
			operacaoLiberacao.Observacao = "Atualizar Preços de Compra";
		}

		protected override void Page_Load(object sender, EventArgs e)
		{
			base.Page_Load(sender, e);

			// Copied only when the key is present, so a request without it leaves whatever value
			// the hidden field already holds.
			if (this.Request.QueryString["PrimaryKey"] != null)
				hiddenNotaPrimaryKey.StatelessValue = this.Request.QueryString["PrimaryKey"];

			// Given again on every load because the release control is a new instance on each
			// request.
			OperacaoLiberacaoControl.HiddenLiberacaoKey = HiddenLiberacaoKey;
			OperacaoLiberacaoControl.GridPanel.HiddenPreFilters = HiddenLiberacaoPreFilters;

			// Serves only as the target of the lambda expressions that tell each field which
			// property it binds to; its values are never read here.
			var instance = new NotaFiscalFornecedorVO();

			txtPessoa.SetDataColumn(() => instance.Pessoa);
			txtPessoa.DefaultTextControl = txtPessoaDescricao;
			txtPessoa.ConsultaUrl = "~/Cadastros/Pessoa/FrmCad_Pessoa.aspx";
			// The two shared handlers open ConsultaUrl from either a trigger click or a special
			// key, so both ways of searching behave the same.
			txtPessoa.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtPessoa.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtModelo.SetDataColumn(() => instance.Modelo);
			txtModelo.DefaultTextControl = txtModeloDescricao;
			txtModelo.ConsultaUrl = "~/Consultas/NotaFiscal/FrmConsulta_FrmNotaFiscalModelo.aspx";
			txtModelo.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtModelo.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			txtSerie.SetDataColumn(() => instance.Serie);
			txtNumero.SetDataColumn(() => instance.Numero);
			
			btnFaturarTodos.DirectClick += btnFaturarTodos_Click;
			btnAtualizarPrecosCompra.DirectClick += btnAtualizarPrecosCompra_Click;
			
			//Insere Eventos aos Botôes para desobstruir a tela
			btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");
			btnCancelar.IsBlockScreen = false;

			btnCancelarFormacaoPreco.Listeners.Click.Handler += wpV.Hide(windowProduto);
			btnCancelarFormacaoPreco.IsBlockScreen = false;

			btnCancelarFormacaoPrecoSimplificada.Listeners.Click.Handler += wpV.Hide(windowFormacaoPrecoSimplificada);
			btnCancelarFormacaoPrecoSimplificada.IsBlockScreen = false;

			btnCalcularValoresNovo.DirectEvents.Click.Event += btnCalcularValoresNovo_Click;
			btnManterPrecoAtual.DirectEvents.Click.Event += btnManterPrecoAtual_Click;

			menuFormarPreco.DirectEvents.Click.Event += menuFormarPreco_Click;
			
			menuEditarFormacaoPrecoItem.DirectEvents.Click.Event += menuEditarFormacaoPrecoItem_Click;
			
			menuExcluirFormacaoPreco.DirectEvents.Click.Event += menuExcluirFormacaoPreco_Click;
			// Raw mode sends the result of the client-side confirmar call, not the literal text,
			// as the Confirmacao parameter.
			menuExcluirFormacaoPreco.DirectEvents.Click.ExtraParams.Add(new Parameter("Confirmacao", string.Format("confirmar('Deseja realmente excluir a formação de preço?')"), ParameterMode.Raw));

			//Adiciona o tooltip nos botoes
			var valor = new ToolTip();
			valor.ID = this.btnDescricaoIcmsEntradaNovo.ID + "tooltip";
			// In Ext JS a dismiss delay of 0 turns off automatic hiding, so the tooltip stays up
			// while the pointer is over the button. Each ID is built from the button's ID, which
			// keeps the three tooltips distinct.
			valor.DismissDelay = 0;
			this.btnDescricaoIcmsEntradaNovo.ToolTips.Add(valor);

			valor = new ToolTip();
			valor.ID = this.btnDescricaoIcmsStEntradaNovo.ID + "tooltip";
			valor.DismissDelay = 0;
			this.btnDescricaoIcmsStEntradaNovo.ToolTips.Add(valor);

			valor = new ToolTip();
			valor.ID = this.btnDescricaoIcmsSaidaNovo.ID + "tooltip";
			valor.DismissDelay = 0;
			this.btnDescricaoIcmsSaidaNovo.ToolTips.Add(valor);

			var produtoEmbalagem = new ProdutoEmbalagemVO();
			txtProdutoEmbalagem.SetDataColumn(() => produtoEmbalagem);
			// A package can be matched by either Id or Ean, since both are registered as unique
			// keys.
			txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
			txtProdutoEmbalagem.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
			txtProdutoEmbalagem.DefaultTextControl = txtProdutoEmbalagemDescricao;
			txtProdutoEmbalagem.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
			txtProdutoEmbalagem.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtProdutoEmbalagem.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			cmbEmbalagens.DirectSelect += cmbEmbalagens_SelectNovo;
			cmbEmbalagens.AddEventBlockScreen(cmbEmbalagens.DirectEvents.Select);

			// Reuses the same package instance and key expressions as the standard window, so both
			// windows look packages up the same way.
			txtProdutoEmbalagemFormacaoSimplificada.SetDataColumn(() => produtoEmbalagem);
			txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Id);
			txtProdutoEmbalagemFormacaoSimplificada.AddUniqueKeyExpression(() => produtoEmbalagem.Ean);
			txtProdutoEmbalagemFormacaoSimplificada.DefaultTextControl = txtProdutoEmbalagemFormacaoSimplificadaDescricao;
			txtProdutoEmbalagemFormacaoSimplificada.ConsultaUrl = "~/Cadastros/Produto/Consultas/FrmConsulta_ProdutoEmbalagem.aspx";
			txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.TriggerClick.Event += UserControlsExtension.TriggerFieldConsultaClick_Event;
			txtProdutoEmbalagemFormacaoSimplificada.DirectEvents.SpecialKey.Event += UserControlsExtension.TriggerFieldConsultaSpecialKey_Event;

			cmbEmbalagensFormacaoSimplificada.DirectSelect += cmbEmbalagensFormacaoSimplificada_SelectNovo;
			cmbEmbalagensFormacaoSimplificada.AddEventBlockScreen(cmbEmbalagensFormacaoSimplificada.DirectEvents.Select);

			btnCalcularValoresSimplificadaNovo.DirectEvents.Click.Event += btnCalcularValoresSimplificadaNovo_GenericEvent;

			AddBlurEventsSimplificada();

			gridProdutos.PrepareGrid += gridProdutos_FrmLoad;
			gridProdutos.HiddenPreFilters = gridProdutosHiddenPreFilters;
			gridProdutos.PrepareGridFilters += gridProdutos_PrepareGridFilters;
			gridProdutos.DirectEvents.RowDblClick.Event += gridProdutos_RowDblClick;
			// Blocks the screen while the double-click round trip is in progress.
			ControlUtils.AddBlockEvent(this.gridProdutos.DirectEvents.RowDblClick);

			gridFormacoesPreco.PrepareGrid += gridFormacoesPreco_FrmLoad;
			gridFormacoesPreco.HiddenPreFilters = gridFormacoesPrecoHiddenPreFilters;
			gridFormacoesPreco.PrepareGridFilters += gridFormacoesPreco_PrepareGridFilters;
			gridFormacoesPreco.DirectEvents.RowDblClick.Event += gridFormacoesPreco_RowDblClick;
			ControlUtils.AddBlockEvent(this.gridFormacoesPreco.DirectEvents.RowDblClick);

			// Loading, visibility and locking happen only on the first request. Ext.Net direct
			// events keep the page, so these settings are not redone on each event.
			if (!this.IsPostBack)
			{
				//Insere Eventos aos Botôes para desobstruir a tela
				btnCancelar.Listeners.Click.Handler += ControlUtils.GetDestroyParentControl("");

				// The key is decrypted only when it is not empty. Without a key there is no
				// invoice to price, so the panels are disabled instead.
				if (!Veltatec.Base.Utils.StringUtils.IsEmpty(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)))
					LoadNotaFiscal(EncryptUtils.Decrypt(FormaterUtils.FormatString(hiddenNotaPrimaryKey.StatelessValue)));
				else
					EnablePanels(false);

				var empresa = PageUtils.GetEmpresaLogada(this.Page);
				var tipo = PreferenciaEmpresaEstoqueBusiness.GetFormacaoPrecoTipo(empresa);

				// With simplified pricing the bulk pricing button is hidden; the standard
				// pricing hides the second price table fields of the simplified pricing.
				if (tipo == FormacaoPrecoTipoEnum.SimplificadaTabelaDois)
					btnFaturarTodos.Visible = false;
				else if (tipo == FormacaoPrecoTipoEnum.Padrao)
				{
					cmpPrecoVendaTabelaDoisSimplificadaAnterior.Hidden = true;
					cmpPrecoVendaTabelaDoisSimplificadaNovo.Hidden = true;
				}

				if(this.Request.QueryString["OperacaoTipo"] != null)
				{
					// The query string value is decrypted into a name that is then parsed as an
					// enum member. Only Detalhar changes anything here, locking editing.
					OperacaoTipo = EnumUtils.GetEnumByName<OperacaoTipoEnum>(EncryptUtils.Decrypt(this.Request.QueryString["OperacaoTipo"]));

					if(OperacaoTipo == OperacaoTipoEnum.Detalhar)
						BlockEdit(true);
				}

	            ConfigureBlurListenersPadrao();

	            var usuario = PageUtils.GetUsuarioLogado(Page);
	            var faturarTodos = PreferenciaUsuarioEstoqueBusiness.IsFaturarTodosPrecosCompraNotaFiscalFornecedor(empresa, usuario);

	            if (!faturarTodos)
	            {
	                // Without the user preference, the bulk purchase price update button stays
	                // hidden. The release control is still created, but nothing on the page offers
	                // to start that update.
	                btnAtualizarPrecosCompra.Visible = false;
	            }
	        }
	    }

		#endregion
	}
}

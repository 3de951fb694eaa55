#region Imports

using System;
using System.Windows.Forms;
using Veltatec.Base.Utils;
using Veltatec.Win.UI.Gui.CustomMessageBox;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Config;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Extensions;
using PelnoDex.PDV.Gui.Panels;

#endregion

namespace PelnoDex.PDV.Panels.Venda
{
	public sealed partial class PanelPdv : PanelGenericoVenda
	{
		// The conditions and texts DoKeyDown (PanelPdv.Teclado) reads: which part of the sale screen is
		// in use and which functions the configuration allows.

		#region Key handler state

		private sealed partial class dt
		{
			internal PanelPdv bpt;
			internal KeyEventArgs e;
		}

		private dt NovoKeyDown(KeyEventArgs e) => new dt { bpt = this, e = e };

		/// <summary>
		/// The code box has the focus and takes typing.
		/// </summary>
		private bool IsFocusTxtCodigo() => txtCodigo.Focused && txtCodigo.Enabled && !txtCodigo.ReadOnly;

		/// <summary>
		/// The item entry board is shown (not the touch-screen product lookup).
		/// </summary>
		private bool IsQuadroPrincipalLoad() => !IsPanelPesquisaProdutoTouchLoaded;

		/// <summary>
		/// No sale is open: the till is free.
		/// </summary>
		private bool IsPanelVendaLoad() => AcbrEcfExtension.IsEstadoLivre(EstadoVenda);

		/// <summary>
		/// A sale is open, ringing up items or taking payments.
		/// </summary>
		private bool IsPanelPagamentoLoad() => Venda != null && AcbrEcfExtension.IsEstadoVendaOuPagamento(EstadoVenda);

		private bool IsPanelPagamentoOrDrOrRestGourmetLoad() => IsPanelPagamentoLoad();

		private bool IsQuadroPrincipalOrPanelPagamentoLoad() => IsQuadroPrincipalLoad() || IsPanelPagamentoLoad();

		private bool IsPanelProdutoDiversosLoad() => ProdutoDiversoId.HasValue;

		/// <summary>
		/// A function key is ignored, with a warning, while a background job or a typed entry is
		/// still pending.
		/// </summary>
		private bool ContemProdutoEanNaoInserido() => NovoKeyDown(new KeyEventArgs(Keys.None)).IsProcessoEmAndamento();

		/// <summary>
		/// With no open till the sale functions are refused, with a warning.
		/// </summary>
		private bool IsRegistradoraVendaFechada()
		{
			if (ContemAbertura)
				return false;

			ShowToastWarning("Registradora fechada. Efetue a abertura da registradora.");
			return true;
		}

		/// <summary>
		/// Asks before going on while the till is not free.
		/// </summary>
		private bool ExibirMensagemPerguntaRegistradoraNaoEstaLivre()
		{
			if (IsPanelVendaLoad())
				return true;

			return PMessageBox.Confirm(FrmMain, "A registradora não está livre." + NewLine(2) + "Deseja continuar?", "Atenção", MessageBoxIcon.Question);
		}

		#endregion

		#region Entries

		/// <summary>
		/// Zero and negative amounts count as invalid, the same as text that does not parse.
		/// </summary>
		private bool TryParseToDecimal(string text, out decimal valor) => TryParse(text, out valor) && valor > decimal.Zero;

		private void CancelarOperacaoVendaIniciarVenda(string entrada, string mensagem)
		{
			ShowToastWarning($"Entrada ({entrada}) inválida.{(string.IsNullOrEmpty(mensagem) ? string.Empty : NewLine(1) + mensagem)}");
			SetFocus();
			txtCodigo.SelectAll();
		}

		/// <summary>
		/// Starts a sale when the till is free; true when a sale is open afterwards.
		/// </summary>
		private bool IniciarVendaSeEstiverLivre(string entrada, VendaTipoEnum tipo)
		{
			IniciarVendaSeEstiverLivre();
			return Venda != null;
		}

		/// <summary>
		/// A weight read from the scale dialog is sold as it is, without reading the scale again.
		/// </summary>
		private void EnfileirarDesenfileirarVendeItem(Domain.Entities.Cadastro.Produto.ProdutoVW produto, decimal peso)
		{
			EnfileirarDesenfileirarVendeItem(produto, peso, false);
		}

		/// <summary>
		/// A surcharge on a sale holding wholesale prices needs a supervisor.
		/// </summary>
		private bool Subtotaliza(decimal valorTotalLiquido, decimal acrescimoValor) => NovoKeyDown(new KeyEventArgs(Keys.None)).AutorizarAcrescimoPrecoAtacado(valorTotalLiquido, acrescimoValor);

		#endregion

		#region Permissions from the configuration

		private static bool IsPermissaoConsultarPeso() => AppConfig.Balanca.IsHabilita;

		private static bool IsMostrarDescontoNoItemAberto() => AppConfig.Venda.IsDescontoPorProduto;

		private static bool IsPermissaoSelecionarTabelaPreco() => AppConfig.Venda.IsHabilitaTabelaPreco;

		private static bool IsPermissaoSelecionarFinalizacao() => AppConfig.PreVenda.IsHabilita && AppConfig.PreVenda.IsPermiteEmitir;

		private static bool IsMostrarOpcaoEpharmaNoMenu() => AppConfig.Epharma.IsHabilita;

		private static bool IsPermissaoCopiarDesconto() => AppConfig.Venda.IsDescontoGeral || AppConfig.Venda.IsAcrescimoGeral;

		private static bool IsConfigTipoSubtotalizacaoPerguntar() => AppConfig.Venda.IsDescontoGeral && AppConfig.Venda.IsAcrescimoGeral;

		private static bool IsConfigTipoSubtotalizacaoFixoAcrescimo() => AppConfig.Venda.IsAcrescimoGeral && !AppConfig.Venda.IsDescontoGeral;

		private static bool IsConfigTipoSubtotalizacaoFixoDesconto() => AppConfig.Venda.IsDescontoGeral && !AppConfig.Venda.IsAcrescimoGeral;

		private static bool IsPermissaoImportarComanda() => AppConfig.Restaurante.IsHabilita;

		private static bool IsPermissaoRecargaCelular() => AppConfig.Tef.IsHabilitaCliSiTef;

		private static bool IsPermissaoIdentificarCodigoZeDelivery() => AppConfig.ZeDelivery.IsHabilita;

		#endregion

		#region Texts

		/// <summary>
		/// Asks whether the sale of the given kind (pre-sale, table, fuelling, delivery) is to be
		/// abandoned.
		/// </summary>
		private bool PerguntarSeCancelarVendaTipo(string id, string tipo, string descricao)
		{
			var msg = $"Deseja abandonar a venda ({tipo}: {id})?";
			if (!string.IsNullOrEmpty(descricao))
				msg += NewLine(2) + descricao;

			return PMessageBox.Confirm(FrmMain, msg, "Atenção", MessageBoxIcon.Question);
		}

		private string GetCaixaId() => Convert.ToString(Venda?.PreVendaId);

		private string GetAbastecimentoId() => NovoKeyDown(new KeyEventArgs(Keys.None)).GetAbastecimentoOrigemId();

		private string GetCpfCliente() => Venda?.Cliente?.CpfCnpj?.FormatCpfCnpj();

		private string GetVendaDeliveryId() => NovoKeyDown(new KeyEventArgs(Keys.None)).GetPedidoDeliveryCodigo();

		private string GetVendaDeliveryDescricao() => NovoKeyDown(new KeyEventArgs(Keys.None)).GetPedidoDeliveryDescricao();

		private string GetProviderDisplayName() => DeliveryBusiness.GetProviderDisplayName(Venda);

		private static string GetErrorInvalidedMsg() => "Operação inválida";

		private static string GetErrorVendaMsg(string tipo) => $"Não é permitido cancelar item da venda (Tipo: {tipo}).";

		private static string GetErrorSubtotalizacaoMsg(string tipo) => $"Não é permitido subtotalizar a venda (Tipo: {tipo}).";

		#endregion
	}
}

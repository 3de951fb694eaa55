namespace PelnoDex.PDV.Panels.Venda
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using System.Threading.Tasks;
	using System.Windows.Forms;
	using ACBrFramework.BAL;
	using Config;
	using BusinessArgs;
	using Domain.Entities.Cadastro.Atendimento;
	using Domain.Entities.Cadastro.Cliente;
	using Domain.Entities.Cadastro.Produto;
	using Domain.Entities.Operacao.Abastecimento;
	using Domain.Entities.Operacao.Venda;
	using Domain.Enums;
	using Veltatec.Base.Utils;
	using Veltatec.Data;
	using Veltatec.Serialization.Utils;
	using Veltatec.Win.UI.Utils;
	using Gui.Panels;
	using Veltatec.NFe.Business.Utils;
	using Business.Cadastros.Produto;
	using Data.Sync;
	using Extensions;
	using Veltatec.Util.Lib.Windows.Controls;

	public sealed partial class PanelPdv
	{
		/// <summary>
		/// Reads the scale up to five times with a 3-second read timeout each time, and waits 600
		/// ms after every zero or negative reading. If every try fails it returns 0 and does not
		/// throw.
		/// </summary>
		private async Task<decimal> ObterPesoBalancaTask()
		{
			try
			{
				var acbrBal = Sistema.Global.AcbrBal;

				const int MaximoDeTentativas = 5;
				const int intervaloEmSegundos = 3;

				// The inner finally turns the scale off on every path, including a successful
				// return and a failed read.
				try
				{
					acbrBal.Ativar();

					int contador = 0;
					bool isConcluiuOuFalhou = false;
					int timeout = (int)TimeSpan.FromSeconds(intervaloEmSegundos).TotalMilliseconds;

					decimal _volume;
					do
					{
						MostrarMensagemNaTela($"Obtendo peso ({contador + 1})...");
						_volume = MathUtils.Round(acbrBal.LePeso(timeout), 3);
						if (_volume <= 0)
						{
							_volume = 0;
							AtualizarDescriaoDeMensagemNoLoaderThreadSafe("Estabilizando peso");
							await Task.Delay(600).ConfigureAwait(false);
						}
						contador++;

						isConcluiuOuFalhou = _volume > 0 || (contador >= MaximoDeTentativas);
					}
					while (!isConcluiuOuFalhou);

					return _volume;
				}
				finally
				{
					Helpers.AcbrBalHelper.DesativarBalanca(acbrBal);
				}

			}
			catch (Exception ex)
			{
				// Any scale error is wrapped with the configured model name so the operator can
				// see which device failed.
				throw new InvalidOperationException(
					$"Falha na balança {AppConfig.Balanca.Modelo}.{NewLine(1)}{ex.Message}", ex);
			}
		}

		internal void SetFocus()
		{
			if (IsPanelPesquisaProdutoTouchLoaded)
			{
				GetPnlConsultaProdutoTochScreen().TxtProdutoPesquisa.Focus();
			}
			else
			{
				txtCodigo.Focus();
			}
		}
		private void SetFocusEmpty()
		{
			LimparCodigoNaTela();
			SetFocus();
		}

		private void TxtCodigo_KeyPressEnter()
		{
			TxtCodigo_KeyPress(txtCodigo, new KeyPressEventArgs('\r'));
		}

		private void TxtCodigo_KeyPress(object sender, KeyPressEventArgs e)
		{
			try
			{
				// Only Enter is handled; every other key goes through to the box unchanged.
				if (e.KeyChar != '\r')
					return;

				e.Handled = true;
				TextBoxBase c = (TextBoxBase)sender;
				if (c.ReadOnly)
				{
					ShowToastWarning("Entrada de Código ou GTIN/EAN bloqueada.");
					return;
				}

				// A code is refused while a background worker is running, so item entry never
				// overlaps a running import.
				if (Helpers.WorkerHelper.IsRunning)
				{
					ShowToastWarning(
						FormatPrecessoAtualSerConcluido("Entrada de Código ou GTIN/EAN",
						Helpers.WorkerHelper.ProcessName));
					return;
				}

				// Only the digits are kept; input with no digits is ignored and the box is left as
				// it is.
				var codigo = c.Text.OnlyNumber();
				if (string.IsNullOrEmpty(codigo))
					return;

				LimparCodigoNaTela();
				ConcluirEntradaDeDadosOuEnfileirarDesenfileirarVendeItem(codigo);
			}
			catch (Exception ex)
			{
				TratarExcecao(ex);
			}
		}

		private void TxtCodigo_TextChanged(object sender, EventArgs e)
		{
			((TextBoxBase)sender).OnlyNumber();
		}

		private ComandaVO GetComandaInputBox() => GetComandaInputBox("Importação de Comanda");

		private ComandaVO GetComandaInputBox(string title) => Helpers.AtendimentoMesaHelper.GetComandaInputBox(title);

		private void LocalizarComanda()
		{
			try
			{
				var comanda = GetComandaInputBox();
				if (comanda == null)
					return;

				ValidarImportarComanda(comanda);
			}
			catch (Exception ex)
			{
				TratarExcecao(ex, false, false, false);
			}
		}

		private bool IsAtendimentoDelivery()
		{
			if (IsAtendimentoGourmetDelivery())
			{
				ShowWarning(MethodBase.GetCurrentMethod(),
					"Venda atual é delivery, não permite essa operação.");
				return true;
			}

			return false;
		}

		private void IncluirAtendimentoGourmetNaMesclagem(ComandaVO comanda)
		{
			var _comandaIds = new[] { (double)comanda.Id! };
			IncluirAtendimentosGourmetNaMesclagem(_comandaIds);
		}

		private void IncluirAtendimentosGourmetNaMesclagem(IList<double> comandaIds)
		{
			IList<AtendimentoTempVW> atendimentos;

			// A single order goes through the by-id lookup, which throws when the order has no
			// service record. With several orders, the error is raised only when none of them has
			// one.
			if (comandaIds.Count == 1)
			{
				atendimentos = RunTask("Obtendo atendimento", () =>
				{
					var comandaId = comandaIds.FirstOrDefault();
					var atendimento = Helpers.AtendimentoMesaHelper.ReceiveAndGetAtendimentoPorComandaId(comandaId);
					if (atendimento == null)
					{
						throw Helpers.AtendimentoMesaHelper.ComandaNaoPossuiAtendiementoOuItensException(comandaId);
					}
					return new[] { atendimento };
				});
			}
			else
			{
				atendimentos = RunTask("Obtendo atendimento(s)", () =>
				{
					var _atendimentos = Helpers.AtendimentoMesaHelper.ReceiveAndGetAtendimentosPorComandaIds(comandaIds);
					if (_atendimentos.Count == 0)
					{
						throw Helpers.AtendimentoMesaHelper.SelecaoDeComandasNaoPossuiAtendiementoOuItensException();
					}
					return _atendimentos;
				});
			}

            // Checking stops at the first service record that fails the integrity check, and no
            // record is merged in that case.
            foreach (var atendimento in atendimentos)
            {
                if (!Helpers.AtendimentoMesaHelper.ValidarIntegridadeAtendimentoAoIncluirNaVenda(atendimento, Venda))
                    return;
            }

            string runTaskMsg;
            if (atendimentos.Count == 1)
                runTaskMsg = "Mesclando comanda";
            else
                runTaskMsg = "Mesclando comanda(s)";

            var atendimentoItens = RunTask(runTaskMsg, () =>
            {
                return Business.Operacoes.Atendimento.AtendimentoGourmetBusiness.IncluirAtendimentosMesclagem(atendimentos, Venda);
            });

			// An empty merge result is still a success and gets only an informational message.
			if (atendimentoItens.Count == 0)
			{
				ShowInformation("Operação efetuada com ausência de item(s).");
			}
			else
			{
				RunWorker(() => VenderItemAtendimentoGourmetTask(atendimentoItens), VenderItemAtendimentoGourmetTaskCompleted);
			}
		}

		private void VenderItemAtendimentoGourmetTask(IList<AtendimentoItemTempVW> atendimentoItens)
		{
			try
			{
				MostrarMensagemCarregandoAguarde();
				DesativarEntradaDeDados();
				EsconderGridCupom();

				IList<VendeItemArgs> vendeItemArgsList = GetVendeItemArgsListAtendimentoItens(atendimentoItens);

				IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgsList, true);
			}
			finally
			{
				AtivarEntradaDeDados();
				MostrarGridCupom();
			}
		}

		private void VenderItemAtendimentoGourmetTaskCompleted(TaskCompletionResult tcs)
		{
			try
			{
				HideLoader();
				if (tcs.IsCanceled)
					return;
				if (tcs.IsFaulted)
				{
					LimparDescricaoNaTela();
					AnalisarExcecao(tcs.Exception);

					SetFocus();
					return;
				}
			}
			catch (Exception ex)
			{
				AnalisarExcecao(ex);
				SetFocus();
			}
		}

		private void ValidarImportarComanda(ComandaVO comanda)
		{
			// With no open sale, the order is confirmed as a new sale; otherwise it is merged into
			// the current sale.
			if (Venda == null)
			{
				ValidarConfirmarAtendimentoGourmet(comanda);
			}
			else
			{
				IncluirAtendimentoGourmetNaMesclagem(comanda);
			}

		}

		private void ValidarConfirmarAtendimentoGourmet(ComandaVO comanda)
		{

			var atendimento = Helpers.AtendimentoMesaHelper.GetAtendimentoIntegroAoInclusaoNaVenda(comanda, Venda);
			if (atendimento == null)
			{
				return;
			}

			ConfirmarAtendimentoOuPreVenda(atendimento);

		}

		internal void CancelarAtendimentoOuPreVenda(AtendimentoTempVW atendimento)
		{
			ConfirmarOuCancelarAtendimentoOuPreVenda(new AtendimentoArgs {
				Atendimento = atendimento,
				IsCancelamento = true
			});
		}

		internal void ConfirmarAtendimentoOuPreVenda(AtendimentoTempVW atendimento)
		{
			ConfirmarOuCancelarAtendimentoOuPreVenda(new AtendimentoArgs {
				Atendimento = atendimento
			});
		}

		internal void EfetuarVendaAbastecimentos(IList<AbastecimentoTempVO> abastecimentos)
		{
			try
			{
				Update();
				RunWorker(() => EfetuarVendaAbastecimentosTask(abastecimentos), EfetuarVendaAbastecimentosTaskCompleted);
			}
			catch (Exception ex)
			{
				ShowError(ex);
				SetFocusEmpty();
			}
		}

		internal void GerarVendaDelivery(Domain.Entities.Operacao.ZeDelivery.PedidoAceitoVO pedidoAceito)
		{
			try
			{
				Update();
				RunWorker(() => GerarVendaDeliveryTask(pedidoAceito), GerarVendaDeliveryTaskCompleted);
			}
			catch (Exception ex)
			{
				ShowError(ex);
				SetFocusEmpty();
			}
		}

		private void ConfirmarOuCancelarAtendimentoOuPreVenda(AtendimentoArgs atendimentoArgs)
		{
			try
			{
				Update();

				RunWorker(() => ConfirmarOuCancelarAtendimentoOuPreVendaTask(atendimentoArgs),
					ConfirmarOuCancelarAtendimentoOuPreVendaTaskCompleted);
			}
			catch (Exception ex)
			{
				ShowError(ex);
				SetFocusEmpty();
			}
		}

		private void ConfirmarOuCancelarAtendimentoOuPreVendaTask(AtendimentoArgs atendimentoArgs)
		{
			// Incoming data is paused while the sale is being filled; the completion handler turns
			// it back on in its finally, so every path that starts this worker must reach that
			// handler.
			ReceiveData.PodeReceber = false;

			var atendimento = atendimentoArgs.Atendimento;

			var atendimentoClienteId = atendimento.Cliente?.Id;
			var atendimentoVendedorId = atendimento.Vendedor?.Id;
			var atendimentoCanalVendaId = atendimento.CanalVenda?.Id;

			var isCancelamento = atendimentoArgs.IsCancelamento;

			// The CPF-on-receipt prompt applies only when confirming, and only if the order has no
			// customer or just the default consumer customer.
			var isAplicarRegraClienteNotaNova = IsCpfNaNota && !isCancelamento &&
				(atendimentoClienteId == null || atendimentoClienteId == ClienteConsumidorId);

			var isAplicarRegraInformarOuAlterarVendedor = IsIdentificarVendedorNaAberturaVenda
				&& AppConfig.PreVenda.IsPermiteAlterarVendedor
				&& atendimentoVendedorId == null;

			var isAplicarInformarCanalVenda =
				IsIdentificarCanalVendaNaAberturaVenda && atendimentoCanalVendaId == null;

			// The sale is opened before the try, so a failure here skips the finally that
			// re-enables input; the completion handler still closes the sale through
			// FecharVendaSeEstiveIniciada.
			IniciarVendaSeEstiverLivre(atendimento,
				isAplicarRegraClienteNotaNova, isAplicarRegraInformarOuAlterarVendedor, isAplicarInformarCanalVenda);

			try
			{
				var atendimentoTipoDescription = string.Empty;

				MostrarMensagemCarregandoAguarde();
				DesativarEntradaDeDados();
				EsconderGridCupom();

				var atendimentoItens = Business.Operacoes.Atendimento.AtendimentoBusiness.GetAtendimentoItens(atendimento);
				IList<VendeItemArgs> vendeItemArgsList = GetVendeItemArgsListAtendimentoItens(atendimentoItens);

				// Cancelling still loads every item into a sale first, and then cancels that whole
				// sale, so the back office and the local coupon number stay linked.
				IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgsList, true);

				// Confirming ends here with the items left in the open sale.
				if (!isCancelamento)
					return;

				// The coupon number is read before CancelarVenda, because the log line below needs
				// it after the sale is cancelled.
				int cupomNumero = Venda.NumCOO;

				atendimentoTipoDescription = EnumUtils.Description(atendimento.Tipo);

				Helpers.VendaHelper.CancelarVenda(Venda, () =>
				{
#if false // another version's record of cancelled coupons: neither VendaCuponsCanceladosVO nor AppConfig.Bd exists here
					VendaCuponsCanceladosVO vendaCanceladaItem = null;
					AppConfig.Bd.GetConnection().SaveOrUpdate(vendaCanceladaItem);
#endif
				});

				// A failure in the back office is only shown as a warning, because by this point
				// the local sale has already been cancelled and cannot be reverted here.
				try
				{
					MostrarMensagemCarregando($"Cancelando {atendimentoTipoDescription} no Sistema Gestor");
					string observacao = $"Cancelamento de {atendimentoTipoDescription} PDV";
					if(atendimento.Tipo == PreVendaTipoEnum.PreVenda)
					{
						Helpers.PreVendaHelper.CancelarPreVendaNoSistemaGestor(atendimento, observacao);
					}
					else
					{
						Helpers.AtendimentoMesaHelper.CancelarAtendimentoNoSistemaGestor(atendimento);
					}
					GravarLogOperadorTask(
						$"Cancelou {atendimentoTipoDescription} {atendimento.Id} - COO {StringUtils.PadLeftZero(cupomNumero, 6)}");
					var msg = new StringBuilder(atendimentoTipoDescription);
                    // The message agrees in gender with the type name: pre-sales take the feminine
                    // form, other types the masculine.
                    if (atendimento.Tipo == PreVendaTipoEnum.PreVenda)
					{
						msg.Append(" cancelada ");
					}
					else
					{
						msg.Append(" cancelado ");
					}
					msg.Append("com sucesso.");

					ShowToastSucess(msg.ToString());
				}
				catch (Exception ex)
				{
					ShowWarning(MethodBase.GetCurrentMethod(),
						$"Falha ao cancelar {atendimentoTipoDescription} no Sistema Gestor.{NewLine(2)}{ex.Message}");
				}
			}
			finally
			{
				AtivarEntradaDeDados();
				MostrarGridCupom();

			}
		}

		private void ConfirmarOuCancelarAtendimentoOuPreVendaTaskCompleted(TaskCompletionResult tcs)
		{
			try
			{
				HideLoader();
				if (tcs.IsCanceled)
					return;
				if (tcs.IsFaulted)
				{
					LimparOuMostrarUltimoItemValidoNaTela();
					FecharVendaSeEstiveIniciada();
					AnalisarExcecao(tcs.Exception);

					SetFocus();
					return;
				}

				if (EstadoVenda.IsEstadoLivre())
					MostrarMensagemCaixaLivreNaTela();
			}
			catch (Exception ex)
			{
				FecharVendaSeEstiveIniciada();
				ShowError(ex);
			}
			finally
			{
				ReceiveData.PodeReceber = true;
			}
		}

		private IList<VendeItemArgs> GetVendeItemArgsListAtendimentoItens(
			IList<AtendimentoItemTempVW> atendimentoItens)
		{
			var vendeItemArgsList = new List<VendeItemArgs>();
			using (var ids = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
			{
				foreach (var item in atendimentoItens)
				{
					// Every item must resolve to a product in the current price table, or the
					// whole import throws before anything is added.
					if (item.Produto == null)
					{
						throw new InvalidOperationException(
							$"Produto '{item.Ean ?? item.Descricao}' inválido.");
					}

					var produto = ProdutoBusiness.GetProdutoByCodigo(ids, item.Produto.Id, TabelaPrecoId);
					if (null == produto)
					{
						throw new InvalidOperationException($"Produto '{item.Produto.Id}' inválido.");
					}

					var vendeItemArgs = new VendeItemArgs
					{
						Produto = produto,
						CodigoOuEan = item.Ean,
						Descricao = item.Descricao,
						Unidade = item.Produto.Unidade,
						Preco = item.PrecoVenda,
						Quantidade = item.Quantidade,
						Desconto = item.DescontoValor,
						Acrescimo = item.AcrescimoValor,
						Frete = item.FreteValor,
						ItemIdOrigem = item.Item,

					};
					// Origin data is copied only when the item carries its order, so lines without
					// one keep their origin fields empty.
					if (item.Atendimento != null)
					{
						vendeItemArgs.AtendimentoIdOrigem = item.Atendimento.Id;
						vendeItemArgs.ComandaOrigem = item.Atendimento.Comanda;
						vendeItemArgs.DataHoraOrigem = item.DataHora;
						vendeItemArgs.VendedorOrigem = item.Vendedor;
						vendeItemArgs.PontoVendaOrigem = item.PontoVenda;
						vendeItemArgs.AtendimentoMesaPedidoIdOrigem = item.AtendimentoMesaPedidoId;
					}

					vendeItemArgsList.Add(vendeItemArgs);
				}
			}

			return vendeItemArgsList;
		}

		private IList<VendeItemArgs> GetVendeItemArgsListFromAbastecimetos(
			IList<AbastecimentoTempVO> abastecimentos)
		{
			var vendeItemArgsList = new List<VendeItemArgs>();
			var todabelaPrecoPadraoId = TabelaPrecoPadraoId;
			var usarTodabelaPrecoPadrao = TabelaPreco.ClienteId.HasValue && TabelaPreco.ClienteId == (this.Venda.Cliente?.Id);

			using (var ids = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
			{
				foreach (var abastecimento in abastecimentos)
				{
					// A dispense must have a nozzle and the nozzle a product; a missing one aborts
					// the whole batch.
					if (abastecimento.Bico == null)
						throw new InvalidOperationException($"Abastecimento '{abastecimento.OrigemId}' não contém bico no Sistema Gestor.");

					var bicoId = Business.Operacoes.Abastecimento.AbastecimentoBusiness.GetBicoId(abastecimento.Bico);

					if (abastecimento.Bico.Produto == null)
						throw new InvalidOperationException($"Bico '{bicoId}' não contém produto no Sistema Gestor.");

					var produto = ProdutoBusiness.GetProdutoByCodigo(ids, abastecimento.Bico.Produto.Id, TabelaPreco.Id);
					var usarPrecoTabela = usarTodabelaPrecoPadrao;

					// Only retry against the default table when the current table is not already
					// the default, so the same lookup is never repeated.
					if (null == produto && TabelaPreco.Id != todabelaPrecoPadraoId)
					{
						produto = ProdutoBusiness.GetProdutoByCodigo(ids, abastecimento.Bico.Produto.Id, todabelaPrecoPadraoId);
						usarPrecoTabela = false;
					}

					if (null == produto)
					{
						throw new InvalidOperationException($"Produto '{abastecimento.Bico.Produto.Id}' inválido.");
					}

					// Fuel uses the default-table price only when the sale's customer owns the
					// current price table and the product was found there; falling back to the
					// default table clears that flag, so the price recorded on the dispense is
					// kept.
					var preco = usarPrecoTabela ? produto.PrecoTabela : abastecimento.PrecoUnitario;

					// A zero or negative price is rebuilt from the dispense totals, e.g. total
					// 150.00 over 30.000 volume gives 5.000 per unit. A zero VolumeTotal here
					// divides by zero and faults the worker.
					if (preco <= 0)
						preco = MathUtils.RoundD(abastecimento.PrecoTotal / abastecimento.VolumeTotal, 3);

					// Volume is recomputed from the total so that price times quantity reproduces
					// the dispensed total, e.g. 100.00 / 5.789 gives 17.274, which
					// AjustarQuantidade then corrects against the total.
					if (AppConfig.Abastecimento.IsCalculaPrecoTotalItem)
					{
						abastecimento.VolumeTotal = MathUtils.Round((abastecimento.PrecoTotal / preco), 3); //total divido pelo preco
						abastecimento.VolumeTotal = AjustarQuantidade(preco, abastecimento.VolumeTotal, abastecimento.PrecoTotal, 3);
					}

				
					// This changes the description on the loaded product instance, which is then
					// also passed into the sale item through Produto.
					produto.Descricao = CombustivelUtils.FormatCombustivelDescricao(produto.Descricao, bicoId);

					var vendeItemArgs = new VendeItemArgs
					{
						Produto = produto,
						CodigoOuEan = produto.Ean,
						Descricao = produto.Descricao,
						Unidade = produto.Unidade,
						Preco = preco,
						Quantidade = abastecimento.VolumeTotal,
						VendedorOrigem = abastecimento.Vendedor,
						Abastecimento = abastecimento,
						IsInsercaoManual = true
					};

					vendeItemArgsList.Add(vendeItemArgs);
				}
			}

			return vendeItemArgsList;
		}

		private void EfetuarVendaAbastecimentosTask(IList<AbastecimentoTempVO> abastecimentos)
		{
			// Same pause of incoming data as the order import; it is cleared again in
			// EfetuarVendaAbastecimentosTaskCompleted.
			ReceiveData.PodeReceber = false;

			IniciarVendaSeEstiverLivre();

			try
			{
				MostrarMensagemCarregandoAguarde();
				DesativarEntradaDeDados();
				EsconderGridCupom();

				IList<VendeItemArgs> vendeItemArgsList = GetVendeItemArgsListFromAbastecimetos(abastecimentos);

				IncluirVendaItemMostrarNoGridMostrarNaTela(vendeItemArgsList, true);
			}
			finally
			{
				AtivarEntradaDeDados();
				MostrarGridCupom();
			}
		}

		private void EfetuarVendaAbastecimentosTaskCompleted(TaskCompletionResult tcs)
		{
			try
			{
				HideLoader();
				if (tcs.IsCanceled)
					return;
				if (tcs.IsFaulted)
				{
					LimparOuMostrarUltimoItemValidoNaTela();
					FecharVendaSeEstiveIniciada();
					AnalisarExcecao(tcs.Exception);

					SetFocus();
					return;
				}

				if (EstadoVenda.IsEstadoLivre())
					MostrarMensagemCaixaLivreNaTela();
			}
			catch (Exception ex)
			{
				FecharVendaSeEstiveIniciada();
				AnalisarExcecao(ex);
				SetFocus();
			}
			finally
			{
				ReceiveData.PodeReceber = true;
			}
		}
	}
}

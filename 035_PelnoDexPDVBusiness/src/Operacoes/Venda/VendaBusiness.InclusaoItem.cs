/*
 * Adds a sale item to a sale, fills its tax and taxable-unit fields, and creates the records that
 * hang off it (tickets, add-ons, fuel dispensing links, delivery links). IncluirVendaItem
 * validates the arguments, copies product data into a new VendaItemVO, runs
 * CalcularPrecoUnitarioTributavel and CalcularImpostosVendaItem, and saves the item. It then
 * recomputes sale-level discount and service charges, and creates the dependent rows that need the
 * saved item's Id. Fuel items go through IncluirVendaItemAbastecimento, which refuses a dispensing
 * already in a valid sale before marking it and linking it. The query helpers without an
 * IEntityManager parameter open and dispose their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Business.Operacoes.Evento;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework.Util;
using Veltatec.Data.Utils;
using Veltatec.NFe.Util;
using PelnoDex.PDV.Business.BusinessArgs;
using PelnoDex.PDV.Business.Operacoes.Abastecimento;
using PelnoDex.PDV.Business.Operacoes.Atendimento;
using PelnoDex.PDV.Business.Operacoes.Delivery;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Domain;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Resources;

namespace PelnoDex.PDV.Business.Operacoes.Venda {
	public static partial class VendaBusiness {
		#region Private

		/// <summary>
		/// Fills the item's tax rates, bases and values in place. The base for every tax is
		/// precoTotal - desconto + acrescimo; freight is not part of it. Example: 100 - 10 + 5 =
		/// 95. If the CST gives a full ICMS base and the rate is 18, IcmsValor = round(95 * 18 /
		/// 100, 2) = 17.10.
		/// </summary>
		private static void CalcularImpostosVendaItem(VendaItemVO vendaItem, decimal precoTotal, decimal desconto, decimal acrescimo, string modelo, ProdutoVO produto = null) {
			// When no product is passed, the rates already stored on vendaItem are used, so a
			// recalculation keeps the item's existing rates.
			if (produto != null) {
				vendaItem.IcmsCst = produto.IcmsCst;
				vendaItem.IcmsAliquota = produto.IcmsAliquota;
				vendaItem.IcmsReducaoBaseCalculo = produto.IcmsReducaoBaseCalculo;
				vendaItem.PisCst = produto.PisCst;
				vendaItem.PisAliquota = produto.PisAliquota;
				vendaItem.CofinsCst = produto.CofinsCst;
				vendaItem.CofinsAliquota = produto.CofinsAliquota;
				vendaItem.ImpostoAproximadoFederalAliquota = produto.AliquotaFederal;
				vendaItem.ImpostoAproximadoEstadualAliquota = produto.AliquotaEstadual;
				vendaItem.ImpostoAproximadoMunicipalAliquota = produto.AliquotaMunicipal;
			}

			decimal valorBaseImpostos = precoTotal - desconto + acrescimo;
			decimal valorBaseIcms = valorBaseImpostos;
			decimal valorBasePis = valorBaseImpostos;
			decimal valorBaseCofins = valorBaseImpostos;

			// The ICMS credit uses IcmsCreditoPercentual, which IncluirVendaItem takes from
			// args.AproveitamentoIcmsStPercentual before calling here.
			vendaItem.IcmsCreditoBaseCalculoValor = ValorBaseCalculoCreditoIcms(vendaItem.IcmsCst, valorBaseImpostos);
			vendaItem.IcmsCreditoValor = MathUtils.Round((vendaItem.IcmsCreditoBaseCalculoValor * vendaItem.IcmsCreditoPercentual) / 100, 2);

			// The ICMS base depends on the CST, the reduction and the sale model. PIS and COFINS
			// below read IcmsValor, so this must be computed first.
			vendaItem.IcmsValorBaseCalculo = ValorBaseCalculoIcms(vendaItem.IcmsCst, vendaItem.IcmsReducaoBaseCalculo, valorBaseIcms, modelo);
			vendaItem.IcmsValor = MathUtils.Round((vendaItem.IcmsValorBaseCalculo * vendaItem.IcmsAliquota) / 100, 2);

			// When the item is flagged, ICMS is taken out of the PIS base and the result is
			// floored at zero. Example: base 95 with IcmsValor 17.10 gives a PIS base of 77.90.
			if (vendaItem.ExcluirIcmsDaBaseCalculoPisCofins && vendaItem.IcmsValor > 0 && vendaItem.IcmsValorBaseCalculo > 0) {
				valorBasePis -= vendaItem.IcmsValor;
				if (valorBasePis < 0) {
					valorBasePis = 0;
				}
			}

			vendaItem.PisValorBaseCalculo = ValorBaseCalculoPis(vendaItem.PisCst, valorBasePis);
			vendaItem.PisValor = MathUtils.Round((vendaItem.PisValorBaseCalculo * vendaItem.PisAliquota) / 100, 2);

			// Same deduction for COFINS, applied to its own copy of the base so each base is
			// floored on its own.
			if (vendaItem.ExcluirIcmsDaBaseCalculoPisCofins && vendaItem.IcmsValor > 0 && vendaItem.IcmsValorBaseCalculo > 0) {
				valorBaseCofins -= vendaItem.IcmsValor;
				if (valorBaseCofins < 0) {
					valorBaseCofins = 0;
				}
			}

			vendaItem.CofinsValorBaseCalculo = ValorBaseCalculoCofins(vendaItem.CofinsCst, valorBaseCofins);
			vendaItem.CofinsValor = MathUtils.Round((vendaItem.CofinsValorBaseCalculo * vendaItem.CofinsAliquota) / 100, 2);

			// The approximate tax figures use the undeducted, unreduced base whatever the CST is;
			// each is rounded to 2 decimals.
			vendaItem.ImpostoAproximadoValorBaseCalculo = valorBaseImpostos;

			vendaItem.ImpostoAproximadoFederalValor = MathUtils.Round((vendaItem.ImpostoAproximadoValorBaseCalculo * vendaItem.ImpostoAproximadoFederalAliquota) / 100, 2);
			vendaItem.ImpostoAproximadoEstadualValor = MathUtils.Round((vendaItem.ImpostoAproximadoValorBaseCalculo * vendaItem.ImpostoAproximadoEstadualAliquota) / 100, 2);
			vendaItem.ImpostoAproximadoMunicipalValor = MathUtils.Round((vendaItem.ImpostoAproximadoValorBaseCalculo * vendaItem.ImpostoAproximadoMunicipalAliquota) / 100, 2);
		}

		/// <summary>
		/// Reloads the sale's items that have a taxable unit, with the product's taxable fields,
		/// and recomputes their taxable-unit quantity and price. The throwaway VendaItemVO only
		/// serves as the target of the expressions that pick the columns to load.
		/// </summary>
		private static void CalcularAplicarPrecoUnitarioTributavel(IEntityManager em, VendaVO venda) {
			VendaItemVO vendaItemVO = new VendaItemVO();
			IList<VendaItemVO> vendaItemList = GetVendaItemComUnidadeTributavelCollection(em, venda, ExpressionList.New(
				() => vendaItemVO.Preco,
				() => vendaItemVO.Quantidade,
				() => vendaItemVO.Produto.EanTributavel,
				() => vendaItemVO.Produto.UnidadeTributavel,
				() => vendaItemVO.Produto.QuantidadeTributavel
			));

			// No qualifying items means nothing to update.
			if (vendaItemList.Count == 0)
				return;

			foreach (VendaItemVO vendaItem in vendaItemList) {
				CalcularPrecoUnitarioTributavel(vendaItem, vendaItem.Produto);

				// Saves only the four taxable-unit columns, so other item fields are left as they
				// are in storage.
				em.Save(vendaItem, () => vendaItem.EanTributavel, () => vendaItem.UnidadeTributavel, () => vendaItem.QuantidadeTributavel, () => vendaItem.PrecoUnitarioTributavel);
			}
		}

		/// <summary>
		/// Converts the sold quantity and price into the product's taxable unit. With no
		/// EanTributavel the item is left unchanged. Example: Quantidade 2, Preco 24 and
		/// QuantidadeTributavel 12 give QuantidadeTributavel 24 and PrecoUnitarioTributavel 2. A
		/// null product factor is treated as 1.
		/// </summary>
		private static void CalcularPrecoUnitarioTributavel(VendaItemVO vendaItem, ProdutoVO produto) {
			if (string.IsNullOrEmpty(produto.EanTributavel)) { return; }

			decimal quantidadeTributavel = produto.QuantidadeTributavel ?? 1;

			vendaItem.EanTributavel = produto.EanTributavel;
			vendaItem.UnidadeTributavel = produto.UnidadeTributavel;
			vendaItem.QuantidadeTributavel = vendaItem.Quantidade * quantidadeTributavel;
			vendaItem.PrecoUnitarioTributavel = vendaItem.Preco / quantidadeTributavel;
		}

		#endregion

		#region Public

		/// <summary>
		/// Creates, saves and links one sale item and returns its Id. The caller's entity manager
		/// is used for every save, so all rows written here share whatever unit of work em
		/// represents.
		/// </summary>
		public static int IncluirVendaItem(IEntityManager em, VendaVO venda, IncluirVendaItemBusinessArgs args) {
			//faz algumas validações adicionais
			if (args.Quantidade <= 0) {
				throw new InvalidOperationException("A quantidade do item deve ser maior que zero.");
			}

			ProdutoVW produto = args.Produto;
			// The no-discount rule is checked only for manual insertions. Items added by other
			// paths may carry a discount even when the product disallows it.
			if (args.IsInsercaoManual && args.Desconto > 0 && !produto.IsPermiteDescontoNaVenda) {
				throw new InvalidOperationException($"Produto '{produto.Id}' ({produto.DefaultText}) não permite efetuar venda com desconto.");
			}

			VendaItemVO vendaItem = new VendaItemVO();
			vendaItem.Venda = venda;
			vendaItem.Produto = EntityUtils.NewLoaded<ProdutoVO>(produto.Id);
			vendaItem.Ean = produto.Ean;
			vendaItem.Descricao = args.Descricao;
			vendaItem.Unidade = produto.Unidade;
			// A table price of zero means there is no list price, so the charged price is recorded
			// as the sale price too.
			vendaItem.PrecoVenda = (produto.PrecoTabela == 0) ? args.Preco : produto.PrecoTabela;
			vendaItem.Preco = args.Preco;
			vendaItem.Quantidade = args.Quantidade;

			vendaItem.DescontoMaximoPercentual = produto.DescontoMaximoPercentual;
			vendaItem.IsPermiteDescontoNaVenda = produto.IsPermiteDescontoNaVenda;

			vendaItem.DescontoValor = args.Desconto;
			// Discount, surcharge and freight percentages are all taken relative to
			// args.PrecoTotal with 3 decimals, not relative to the unit price.
			vendaItem.DescontoPercentual = FinancialsUtils.GetPercentualValue(args.PrecoTotal, args.Desconto, 3);

			vendaItem.AcrescimoValor = args.Acrescimo;
			vendaItem.AcrescimoPercentual = FinancialsUtils.GetPercentualValue(args.PrecoTotal, args.Acrescimo, 3);

			vendaItem.FreteValor = args.Frete;
			vendaItem.FretePercentual = FinancialsUtils.GetPercentualValue(args.PrecoTotal, args.Frete, 3);

			vendaItem.PrecoTotal = args.PrecoTotal;

			vendaItem.TabelaPreco = EntityUtils.NewLoaded<TabelaPrecoVO>(produto.TabelaPrecoId);
			vendaItem.PrecoNaoPromocional = produto.PrecoNaoPromocional;
			vendaItem.PrecoAtacado = produto.PrecoAtacado;
			vendaItem.QuantidadeAtacado = produto.QuantidadeAtacado;
			vendaItem.TipoPreco = TipoPrecoEnum.Nenhum;
			vendaItem.ProdutoNotaFiscalId = produto.ProdutoNotaFiscalId;

			vendaItem.IsPromocaoAtiva = produto.IsPromocaoAtiva;
			vendaItem.IsEpharma = produto.IsEpharma;
			vendaItem.IsComandaIndividual = produto.IsComandaIndividual;

			vendaItem.AtendimentoIdOrigem = args.AtendimentoIdOrigem;
			vendaItem.ItemIdOrigem = args.ItemIdOrigem;
			vendaItem.ComandaIdOrigem = args.ComandaOrigem?.Id;
			vendaItem.VendedorIdOrigem = args.VendedorOrigem?.Id;
			vendaItem.PontoVendaIdOrigem = args.PontoVendaOrigem?.Id;
			vendaItem.AtendimentoMesaPedidoIdOrigem = args.AtendimentoMesaPedidoIdOrigem;
			vendaItem.DataHoraOrigem = args.DataHoraOrigem;
			vendaItem.ProdutoPrincipalId = args.ProdutoPrincipalId;
			vendaItem.Observacao = args.Observacao;

			vendaItem.ExcluirIcmsDaBaseCalculoPisCofins = args.IsExcluirIcmsDaBaseCalculoPisCofins;
			vendaItem.IcmsCreditoPercentual = args.AproveitamentoIcmsStPercentual;

			vendaItem.IsServico = produto.IsServico;

			// Must run after Quantidade and Preco are set, because the taxable quantity and price
			// are derived from them.
			CalcularPrecoUnitarioTributavel(vendaItem, produto);

			vendaItem.Ncm = produto.Ncm.OnlyAlphaNumericChars();
			vendaItem.Cest = produto.Cest;
			vendaItem.Origem = produto.Origem;
			vendaItem.Cfop = produto.Cfop;
			vendaItem.ProdutoANP = produto.ProdutoANP;
			vendaItem.DescProdutoANP = produto.DescProdutoANP;

			// Taxes are computed after all item fields are filled. Desconto and acrescimo come
			// from args, and the sale's Modelo is passed for the ICMS base.
			CalcularImpostosVendaItem(vendaItem, args.PrecoTotal, args.Desconto, args.Acrescimo, venda.Modelo, produto);

			EntityUtils.FormatValues(vendaItem, e => e.Descricao, e => e.Observacao);
			// The ticket, add-on, fuel and delivery steps below read vendaItem.Id, so they must
			// stay after this save.
			em.Save(vendaItem);

			// Runs after every inclusion, because a new item changes the sale total that any
			// sale-level discount or surcharge was based on.
			ZerarDescontoOuAcrescimoVendaSeNecessario(em, venda);

			// Grouping matters here. Waiter fee or cover charge triggers the recalculation only in
			// a gourmet attendance, but a delivery fee percentage or value triggers it for any
			// sale.
			if ((IsAtendimentoGourmet(venda) && (venda.TaxaGarcomPercentual > 0 || venda.CouvertArtisticoValor > 0) || venda.TaxaEntregaPercentual > 0) || venda.TaxaEntregaValor > 0) {
				CalcularServicosGourmet(em, venda);
			}

			if (args.IsIngresso) {
				if (args.PontoVendaOrigem == null) {
					throw new InvalidOperationException("Ponto de Venda não informado nas configurações do PDV.");
				}

				// Ticket quantities must be whole. A fractional quantity such as 1.5 fails the
				// parse and throws.
				if (!int.TryParse(Convert.ToString(vendaItem.Quantidade), out int quantidadeIngresso)) {
					throw new InvalidOperationException($"Quantidade '{vendaItem.Quantidade}' de ingresso inválida.");
				}

				// One ticket row is saved per unit, with Ids 1..n inside the item. Each barcode is
				// built from the point of sale, sale, item Id and sequence. Example: quantity 3
				// gives sequences 1, 2 and 3.
				for (int sequenciaIngresso = 1; sequenciaIngresso <= quantidadeIngresso; sequenciaIngresso++) {
					string codigoBarra = EventoBusiness.GerarCodigoBarrasIngresso((double)args.PontoVendaOrigem.Id, (double)venda.Id, vendaItem.Id.Value, sequenciaIngresso);
					VendaItemIngressoVO vendaItemIngresso = new VendaItemIngressoVO();
					vendaItemIngresso.VendaItem = vendaItem;
					vendaItemIngresso.Id = sequenciaIngresso;
					vendaItemIngresso.DataHora = DateTime.Now;
					vendaItemIngresso.CodigoBarras = codigoBarra;
					em.Save(vendaItemIngresso);
				}
			}

			// For gourmet sales coming from an attendance item, the add-ons recorded on that item
			// are copied into sale add-ons. This reads venda.PreVendaId.Value, so a gourmet sale
			// is expected to have a pre-sale Id here.
			if (IsAtendimentoGourmet(venda) && vendaItem.ItemIdOrigem.HasValue) {
				IList<AtendimentoItemAdicionalMesaTempVO> atendimentoItemAdicionalMesaTempList = AtendimentoGourmetBusiness.GetAtendimentoItemAdicionais(em, venda.PreVendaId.Value, vendaItem.ItemIdOrigem.Value);

				foreach (AtendimentoItemAdicionalMesaTempVO atendimentoItemAdicionalMesa in atendimentoItemAdicionalMesaTempList) {
					VendaItemAdicionalVO vendaItemAdicional = new VendaItemAdicionalVO() {
						VendaItem = vendaItem,
						ProdutoAdicionalCategoriaItemId = atendimentoItemAdicionalMesa.ProdutoAdicionalCategoriaItemId,
						ProdutoAdicionalId = atendimentoItemAdicionalMesa.ProdutoAdicionalId,
						ProdutoAdicionalDescricao = atendimentoItemAdicionalMesa.ProdutoAdicionalDescricao,
						ProdutoBaseId = atendimentoItemAdicionalMesa.ProdutoBaseId,
						QtdeEmbalagem = atendimentoItemAdicionalMesa.QtdeEmbalagem,
						ProdutoAdicionalCategoriaItemModificadorId = atendimentoItemAdicionalMesa.ProdutoAdicionalCategoriaItemModificadorId,
						ProdutoAdicionalModificadorId = atendimentoItemAdicionalMesa.ProdutoAdicionalModificadorId,
						ProdutoAdicionalModificadorDescricao = atendimentoItemAdicionalMesa.ProdutoAdicionalModificadorDescricao,
						ProdutoModificadorId = atendimentoItemAdicionalMesa.ProdutoModificadorId,
						QtdeEmbalagemModificador = atendimentoItemAdicionalMesa.QtdeEmbalagemModificador,
						ProdutoAdicionalTipoId = atendimentoItemAdicionalMesa.ProdutoAdicionalTipoId,
						Quantidade = atendimentoItemAdicionalMesa.Quantidade,
						Valor = atendimentoItemAdicionalMesa.Valor,
						ValorTotal = atendimentoItemAdicionalMesa.ValorTotal
					};
					em.Save(vendaItemAdicional);
				}
			}

			// caso os itens adicionais tenham sido informados nos argumentos, salva eles na venda
			if (args.VendaItemAdicionalList?.Count > 0) {
				// Add-ons passed in the arguments are re-pointed to the newly saved item before
				// saving. This happens in addition to any copied from the attendance above.
				foreach (VendaItemAdicionalVO vendaItemAdicional in args.VendaItemAdicionalList) {
					vendaItemAdicional.VendaItem = vendaItem;
					em.Save(vendaItemAdicional);
				}
			}

			if (args.Abastecimento != null) {
				IncluirVendaItemAbastecimento(em, vendaItem, args.Abastecimento);
				// Only when the new item has Id 1, i.e. the first item of the sale, does a
				// dispensing seller different from the sale's seller replace it. Later fuel items
				// leave the seller alone. venda.Vendedor is dereferenced here.
				if (vendaItem.Id.GetValueOrDefault() == 1 && args.VendedorOrigem != null && args.VendedorOrigem.Id != venda.Vendedor.Id) {
					AtribuirVendedorVenda(em, venda, args.VendedorOrigem);
				}
			}

			// Links the accepted delivery order item to this sale item, only for delivery sales.
			if (IsVendaDelivery(venda) && args.PedidoAceitoItemZe != null) {
				DeliveryBusiness.AtribuirPedidoAceitoItemVendaItem(em, args.PedidoAceitoItemZe, vendaItem);
			}

			return vendaItem.Id.Value;
		}

		/// <summary>
		/// Sums PrecoTotal of the sale's non-cancelled items that have a fuel dispensing link,
		/// returning 0 when there are none thanks to COALESCE. Table and column names come from the
		/// entity mapping attributes, and it runs on its own entity manager.
		/// </summary>
		public static decimal GetAbastecimentoPrecoTotalByVenda(VendaVO venda) {
			decimal result = 0;
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null)) {
				VendaItemVO vendaItemVO = new VendaItemVO();
				VendaItemAbastecimentoVO vendaItemAbastecimentoVO = new VendaItemAbastecimentoVO();

				string sql = $"SELECT COALESCE(SUM(I.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.PrecoTotal).Name}), 0) AS {ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.PrecoTotal).Name} FROM {vendaItemVO.TableAttribute.Name} I INNER JOIN {vendaItemAbastecimentoVO.TableAttribute.Name} VI ON VI.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Venda.Id).Name} = I.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Venda.Id).Name} AND VI.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Id).Name} = I.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Id).Name} WHERE I.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Venda.Id).Name} = {venda.Id} AND I.{ManagedEntityUtils.GetColumnAttribute(() => vendaItemVO.Cancelado).Name} = 0";
				result = DataUtils.ExecuteScalar<decimal>(em, sql);
			}
			return result;
		}

		/// <summary>
		/// Checks the non-manual dispensings one by one and stops at the first one already in a
		/// valid sale, returning that sale item through the out parameter. With only manual entries
		/// it returns false without opening a connection and leaves the out value null.
		/// </summary>
		public static bool ContemAbastecimentoEmVendaValida(IList<AbastecimentoTempVO> abastecimentos, out VendaItemAbastecimentoVW vendaItemAbastecimento) {
			vendaItemAbastecimento = null;
			AbastecimentoTempVO[] abastecimentosNaoLancamentoManual = abastecimentos.Where((AbastecimentoTempVO a) => !a.IsLancamentoManual).ToArray();
			if (abastecimentosNaoLancamentoManual.Length == 0) {
				return false;
			}
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null)) {
				foreach (AbastecimentoTempVO abastecimentoTemp in abastecimentosNaoLancamentoManual) {
					if (ContemAbastecimentoEmVendaValida(em, abastecimentoTemp, out vendaItemAbastecimento)) {
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Opens a short-lived entity manager for callers that have none and delegates to the
		/// overload below.
		/// </summary>
		public static bool ContemAbastecimento(VendaVO vendaVO) {
			using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null)) {
				return ContemAbastecimento(em, vendaVO);
			}
		}

		/// <summary>
		/// True when the sale has at least one non-cancelled item linked to a dispensing. Max(1)
		/// limits the query to a single row, since only existence matters.
		/// </summary>
		public static bool ContemAbastecimento(IEntityManager em, VendaVO vendaVO) {
			VendaItemAbastecimentoVO vendaItemAbastecimentoVO = new VendaItemAbastecimentoVO();
			QueryCommand sql = QueryCommand.Of(em, vendaItemAbastecimentoVO)
				.Select(ExpressionList.New(() => vendaItemAbastecimentoVO.VendaItem.Id))
				.Where(DetachedCriteria.New(
					() => vendaItemAbastecimentoVO.VendaItem.Venda.Id == vendaVO.Id,
					() => vendaItemAbastecimentoVO.VendaItem.Cancelado == false
				))
				.Max(1);
			return DataUtils.Any(em, sql);
		}

		/// <summary>
		/// Throws with the dispensing-specific message when the dispensing already belongs to a
		/// valid sale, which stops the item inclusion before anything is marked.
		/// </summary>
		private static void ChecarSePodeIncluirVendaItemAbastecimento(IEntityManager em, AbastecimentoTempVO abastecimentoTemp) {
			if (ContemAbastecimentoEmVendaValida(em, abastecimentoTemp, out VendaItemAbastecimentoVW vendaItemAbastecimento)) {
				string mensagemAbastecimentoPostoEmVenda = AbastecimentoBusiness.GetMensagemDeAbastecimentoEmVendaValida(vendaItemAbastecimento);
				throw new InvalidOperationException(mensagemAbastecimentoPostoEmVenda);
			}
		}

		/// <summary>
		/// Order matters: the duplicate check runs first, then the temp dispensing is marked as in
		/// this sale, the local reading is updated, and the dispensing and its link to the item are
		/// created. The item must already be saved, since its Id is stored on the temp record.
		/// </summary>
		private static void IncluirVendaItemAbastecimento(IEntityManager em, VendaItemVO vendaItem, AbastecimentoTempVO abastecimentoTemp) {
			ChecarSePodeIncluirVendaItemAbastecimento(em, abastecimentoTemp);

			VendaVO venda = vendaItem.Venda;
			abastecimentoTemp.Estado = AbastecimentoEstadoTempEnum.EmVenda;
			abastecimentoTemp.VendaId = venda.Id;
			abastecimentoTemp.VendaItem = vendaItem.Id;

			em.Save(abastecimentoTemp, () => abastecimentoTemp.Estado, () => abastecimentoTemp.VendaId, () => abastecimentoTemp.VendaItem);

			//caso seja um lançamento local, atualizar estado
			if (abastecimentoTemp.IsLancamentoLocal) {
				// For a local launch, OrigemId identifies the reading record, which is moved to
				// the in-sale state as well.
				AbastecimentoLeituraVO abastecimentoLeitura = EntityUtils.NewLoaded<AbastecimentoLeituraVO>(abastecimentoTemp.OrigemId);
				abastecimentoLeitura.Estado = AbastecimentoEstadoEnum.EmVenda;
				em.Save(abastecimentoLeitura, () => abastecimentoLeitura.Estado);
			}

			OperadorVO operador = venda.Operador;
			OperacaoVO operacao = OperacaoBusiness.GerarGravarOperacao(operador, "IncluirVendaItemAbastecimento");

			FinanceiroRegistradoraAberturaVO financeiroRegistradoraAbertura = venda.RegistradoraAbertura;
			// Without an opening on the sale, the operator's open register session is looked up.
			// The fresh instance only gives the expression for loading the Id column.
			if (financeiroRegistradoraAbertura == null) {
				financeiroRegistradoraAbertura = new FinanceiroRegistradoraAberturaVO();
				financeiroRegistradoraAbertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, operador, ExpressionList.New(() => financeiroRegistradoraAbertura.Id));
			}

			AbastecimentoVO abastecimento = new AbastecimentoVO();
			abastecimento.Abertura = financeiroRegistradoraAbertura;
			abastecimento.Vendedor = abastecimentoTemp.Vendedor;
			abastecimento.Operacao = operacao;
			abastecimento.OrigemId = abastecimentoTemp.OrigemId;
			abastecimento.Bico = abastecimentoTemp.Bico;
			abastecimento.DataHora = abastecimentoTemp.DataHora;
			abastecimento.PrecoTotal = abastecimentoTemp.PrecoTotal;
			abastecimento.VolumeTotal = abastecimentoTemp.VolumeTotal;
			abastecimento.Encerrante = abastecimentoTemp.Encerrante;
			abastecimento.PrecoUnitario = abastecimentoTemp.PrecoUnitario;
			abastecimento.IsLancamentoManual = abastecimentoTemp.IsLancamentoManual;
			abastecimento.IsLancamentoLocal = abastecimentoTemp.IsLancamentoLocal;
			// The new dispensing is recorded as a sale dispensing in the pending state, carrying
			// the sale's COO number.
			abastecimento.Tipo = AbastecimentoTipoEnum.Venda;
			abastecimento.Estado = AbastecimentoEstadoEnum.Pendente;
			abastecimento.NumCOO = venda.NumCOO;
			em.Save(abastecimento);

			// Links the sale item to the dispensing. ContemAbastecimento and
			// GetAbastecimentoPrecoTotalByVenda find fuel items through this link.
			VendaItemAbastecimentoVO vendaItemAbastecimentoVO = new VendaItemAbastecimentoVO();
			vendaItemAbastecimentoVO.VendaItem = vendaItem;
			vendaItemAbastecimentoVO.Abastecimento = abastecimento;
			em.Save(vendaItemAbastecimentoVO);
		}

		#endregion
	}
}

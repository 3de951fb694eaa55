/*
 * Keeps the records of items a customer still has to withdraw for future-delivery sales, and
 * builds the fiscal notes that go with them. GerarRetirada writes one credit item per service item
 * when a sale is finalized. CancelarVendaRetirarItem writes matching cancel entries under a new
 * operation. GerarNotaPropriaRetirada turns a withdrawal operation's items into a new note with
 * per-item taxes and header totals. The two Adaptar...Faturamento/Entrega methods re-tax an
 * existing note's items with the company's future-delivery rule, then call AdaptarNotaFiscal for
 * the totals. Every method works through the caller's IEntityManager, and only the parameterless
 * ApagarRetiradasNaoConfirmadas opens its own manager and transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.Business.Cadastros.Cliente;
using PelnoDex.Business.Cadastros.Pessoa;
using PelnoDex.Business.Cadastros.Produto;
using PelnoDex.Business.Cadastros.Sistema;
using PelnoDex.Business.Operacoes.Atendimento;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Business.Operacoes.NotaFiscal;
using PelnoDex.Business.Preferencias.Empresa.Cadastro;
using PelnoDex.Business.Preferencias.Empresa.EFD;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente.Views;
using PelnoDex.Domain.Entities.Cadastro.EFD.Tabelas;
using PelnoDex.Domain.Entities.Cadastro.Pessoa;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal;
using PelnoDex.Domain.Entities.Operacao.NotaFiscal.Propria;
using PelnoDex.Domain.Entities.Operacao.RetirarItem;
using PelnoDex.Domain.Enums.Estoque.Retirada;
using PelnoDex.Domain.Enums.NotaFiscal;
using PelnoDex.Domain.Enums.RetirarItem;

namespace PelnoDex.Business.Operacoes.RetirarItem
{
	/// <summary>
	/// Stateless static class with no fields: all state is read and written through the
	/// IEntityManager passed in, so the caller's transaction decides what is kept when a method
	/// throws part way through.
	/// </summary>
	public static class RetirarItemBusiness
	{
		/// <summary>
		/// Creates the items to withdraw for a finalized sale, one per item of the sale's
		/// Atendimento, each marked as a credit in state Retirar. A second call for the same sale
		/// does nothing, because any existing item for that sale and company stops it before
		/// anything is written.
		/// </summary>
		public static void GerarRetirada(IEntityManager em, VendaVO venda, UsuarioVO usuario)
		{
			var retiradaItemVO = new RetirarOperacaoItemVO();

			// Only the Ids are loaded, because the list is used solely as an existence check for
			// this sale within the sale's own company.
			IList<RetirarOperacaoItemVO> retiradaItems = em.GetAllList(
				retiradaItemVO,
				ExpressionList.New(() => retiradaItemVO.Id),
				DetachedCriteria.New(() => retiradaItemVO.Venda.Id == venda.Id, () => retiradaItemVO.Venda.Empresa.Id == venda.Empresa.Id)
			);

			// Stops the sale from being credited twice when finalization runs again.
			if (retiradaItems.Count > 0) { return; }

			IList<AtendimentoItemVO> atendimentoItems = AtendimentoBusiness.GetAtendimentoItems(em, venda.Atendimento);
			foreach (var atendimentoItem in atendimentoItems)
			{
				// The empty instance exists only so the lambdas below can name property paths from
				// it; it is replaced right away by the filled entity returned by FillEntity.
				var databaseItem = new AtendimentoItemVO();
				// Loads the customer's Pessoa, the company, the packaging and the quantity for
				// this item, because the item from the list may not carry those paths.
				databaseItem = atendimentoItem.FillEntity(
					em,
					ExpressionList.New(
						() => databaseItem.Atendimento.Cliente.Pessoa.Id,
						() => databaseItem.Atendimento.Empresa.Id,
						() => databaseItem.ProdutoEmbalagem.Id,
						() => databaseItem.Quantidade
					));

				// The note text records the sale Id and the current time, so each generated item
				// can be traced back to the finalization that created it.
				var observacao = string.Format("Item à Retirar gerado ao finalizar Venda [{0}] - [{1}]",
					venda.Id, FormaterUtils.FormatDateTime(DateTime.Now));

				// This overload links the item to the sale and leaves RetirarOperacao null.
				// isCredito true marks it as quantity the customer is owed.
				GerarRetirarOperacaoItem(em, venda,
					databaseItem.Atendimento.Empresa,
					databaseItem.Atendimento.Cliente.Pessoa,
					databaseItem.ProdutoEmbalagem,
					databaseItem.Quantidade,
					RetirarItemOperacaoEnum.Retirar,
					true, observacao);
			}
		}

		/// <summary>
		/// Re-taxes every item of an existing note with the company's future-delivery billing rule,
		/// saves each item's tax fields, and returns the note with its header totals recomputed.
		/// The note itself is not saved here.
		/// </summary>
		public static NotaFiscalPropriaVO AdaptarNotaFiscalFaturamento(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
		{
			// The rule comes from the company's EFD preferences, so one rule applies to every item
			// of the note.
			var regraTributariaEntregaFutura = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaFaturamento(em, notaFiscalPropria.Empresa);

			if (regraTributariaEntregaFutura == null)
			{
				throw new Exception("Regra Tributária para faturamento de vendas futuras não definida nas preferências");
			}
			// Loads the fields named by TributacaoBusiness.RegraTributariaExpressionList, which
			// include the CSTs and rates the loop reads.
			regraTributariaEntregaFutura = regraTributariaEntregaFutura.FillEntity(
				TributacaoBusiness.RegraTributariaExpressionList);

			// Read once before the loop because it depends only on the company, not on the item.
			var excluirIcmsDaBaseCalculoPisCofins = PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, notaFiscalPropria.Empresa);
			foreach (var nfeItem in GetNotaFiscalPropriaItems(em, notaFiscalPropria))
			{
				// The item takes the header's CFOP, so header and items stay consistent after the
				// rule change.
				nfeItem.Cfop = notaFiscalPropria.Cfop;

				/* Recalcular a Tributação */
				var args = new TributacaoArgs();
				// The item's net total is passed as the suggested price, with its quantity
				// alongside. Freight, other expenses and insurance are forced to zero, and the
				// item's own discount value and percentage are passed through.
				args.PrecoInicial = 0;
				args.PrecoVendaSugerido = nfeItem.ValorTotalLiquido;
				args.Quantidade = nfeItem.Quantidade;
				args.PrecoFreteValor = 0;
				args.PrecoFretePercentual = 0;
				args.PrecoOutrasDespesasValor = 0;
				args.PrecoOutrasDespesasPercentual = 0;
				args.PrecoSeguroValor = 0;
				args.PrecoSeguroPercentual = 0;
				args.PrecoDescontosValor = nfeItem.DescontoValor;
				args.PrecoDescontosPercentual = nfeItem.DescontoPercentual;
				// CSTs and rates come from the future-delivery rule, not from the product's own
				// rule.
				args.PrecoCstIcms = regraTributariaEntregaFutura.CstIcmsSaida.Id;
				args.PrecoIcmsPercentual = regraTributariaEntregaFutura.AliquotaIcmsSaida;
				args.PrecoReducaoIcmsPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsSaida;
				args.PrecoReducaoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsStSaida;
				args.PrecoIcmsCreditoStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStCreditoSaida;
				args.PrecoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStSaida;
				args.PrecoMvaStPercentual = regraTributariaEntregaFutura.MvaSaida;
				args.PrecoPautaValor = regraTributariaEntregaFutura.PautaSaida;
				args.PrecoIpiPercentual = regraTributariaEntregaFutura.AliquotaIpiSaida;
				args.PrecoPisPercentual = regraTributariaEntregaFutura.AliquotaPisSaida;
				args.PrecoCofinsPercentual = regraTributariaEntregaFutura.AliquotaCofinsSaida;
				args.IsExcluirIcmsDaBaseCalculoPisCofins = excluirIcmsDaBaseCalculoPisCofins;

				// CalcularValores returns the bases and amounts. The rates written to the item
				// below are taken straight from the rule.
				var resultTributacao = TributacaoBusiness.CalcularValores(args);

				nfeItem.CstIcms = regraTributariaEntregaFutura.CstIcmsSaida;
				nfeItem.IcmsPercentual = regraTributariaEntregaFutura.AliquotaIcmsSaida;
				nfeItem.ReducaoIcmsPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsSaida;
				nfeItem.BaseCalculoIcms = resultTributacao.PrecoBaseCalculoIcms;
				nfeItem.IcmsValor = resultTributacao.PrecoIcmsValor;
				nfeItem.ModalidadeSt = regraTributariaEntregaFutura.ModalidadeStSaida;
				nfeItem.MvaPercentual = regraTributariaEntregaFutura.MvaSaida;
				nfeItem.PautaValor = regraTributariaEntregaFutura.PautaSaida;
				nfeItem.IcmsStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStSaida;
				nfeItem.ReducaoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsStSaida;
				nfeItem.BaseCalculoIcmsSt = resultTributacao.PrecoBaseCalculoIcmsSt;
				// The ST amount stored on the item is the result's PrecoCreditoIcmsStValor.
				nfeItem.IcmsStValor = resultTributacao.PrecoCreditoIcmsStValor;
				nfeItem.BaseCalculoIpi = resultTributacao.PrecoBaseCalculoIpi;
				nfeItem.CstIpi = regraTributariaEntregaFutura.CstIpiSaida;
				nfeItem.IpiPercentual = regraTributariaEntregaFutura.AliquotaIpiSaida;
				nfeItem.IpiValor = resultTributacao.PrecoIpiValor;
				nfeItem.BaseCalculoPis = resultTributacao.PrecoBaseCalculoPis;
				nfeItem.CstPis = regraTributariaEntregaFutura.CstPisSaida;
				nfeItem.PisPercentual = regraTributariaEntregaFutura.AliquotaPisSaida;
				nfeItem.PisValor = resultTributacao.PrecoPisValor;
				nfeItem.BaseCalculoCofins = resultTributacao.PrecoBaseCalculoCofins;
				nfeItem.CstCofins = regraTributariaEntregaFutura.CstCofinsSaida;
				nfeItem.CofinsPercentual = regraTributariaEntregaFutura.AliquotaCofinsSaida;
				nfeItem.CofinsValor = resultTributacao.PrecoCofinsValor;

				// The expression list names every tax field set above plus Cfop, so those are the
				// values this save is given.
				em.Save(nfeItem, ExpressionList.New(
					() => nfeItem.CstIcms,
					() => nfeItem.IcmsPercentual,
					() => nfeItem.ReducaoIcmsPercentual,
					() => nfeItem.BaseCalculoIcms,
					() => nfeItem.IcmsValor,
					() => nfeItem.ModalidadeSt,
					() => nfeItem.MvaPercentual,
					() => nfeItem.PautaValor,
					() => nfeItem.IcmsStPercentual,
					() => nfeItem.ReducaoIcmsStPercentual,
					() => nfeItem.BaseCalculoIcmsSt,
					() => nfeItem.IcmsStValor,
					() => nfeItem.BaseCalculoIpi,
					() => nfeItem.CstIpi,
					() => nfeItem.IpiPercentual,
					() => nfeItem.IpiValor,
					() => nfeItem.BaseCalculoPis,
					() => nfeItem.CstPis,
					() => nfeItem.PisPercentual,
					() => nfeItem.PisValor,
					() => nfeItem.BaseCalculoCofins,
					() => nfeItem.CstCofins,
					() => nfeItem.CofinsPercentual,
					() => nfeItem.CofinsValor,
					() => nfeItem.Cfop));
			}

			// Runs only after every item has been saved, so the header totals are computed from
			// the re-taxed items.
			var notaFiscalPropriaVO = AdaptarNotaFiscal(em, notaFiscalPropria);
			return notaFiscalPropriaVO;
		}

		/// <summary>
		/// Follows the same steps as AdaptarNotaFiscalFaturamento but uses the future-delivery rule
		/// for delivery, and does not set IsExcluirIcmsDaBaseCalculoPisCofins on the arguments.
		/// </summary>
		public static NotaFiscalPropriaVO AdaptarNotaFiscalEntrega(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
		{
			var regraTributariaEntregaFutura = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaEntrega(em, notaFiscalPropria.Empresa);

			if (regraTributariaEntregaFutura == null)
			{
				throw new Exception("Regra Tributária para faturamento de vendas futuras não definida nas preferências");
			}
			regraTributariaEntregaFutura = regraTributariaEntregaFutura.FillEntity(
				TributacaoBusiness.RegraTributariaExpressionList);

			// Same item set as the billing variant: every item whose parent note matches this
			// note's company, model, series and number.
			foreach (var nfeItem in GetNotaFiscalPropriaItems(em, notaFiscalPropria))
			{
				nfeItem.Cfop = notaFiscalPropria.Cfop;

				/* Recalcular a Tributação */
				var args = new TributacaoArgs();
				args.PrecoInicial = 0;
				args.PrecoVendaSugerido = nfeItem.ValorTotalLiquido;
				args.Quantidade = nfeItem.Quantidade;
				args.PrecoFreteValor = 0;
				args.PrecoFretePercentual = 0;
				args.PrecoOutrasDespesasValor = 0;
				args.PrecoOutrasDespesasPercentual = 0;
				args.PrecoSeguroValor = 0;
				args.PrecoSeguroPercentual = 0;
				args.PrecoDescontosValor = nfeItem.DescontoValor;
				args.PrecoDescontosPercentual = nfeItem.DescontoPercentual;
				args.PrecoCstIcms = regraTributariaEntregaFutura.CstIcmsSaida.Id;
				args.PrecoIcmsPercentual = regraTributariaEntregaFutura.AliquotaIcmsSaida;
				args.PrecoReducaoIcmsPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsSaida;
				args.PrecoReducaoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsStSaida;
				args.PrecoIcmsCreditoStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStCreditoSaida;
				args.PrecoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStSaida;
				args.PrecoMvaStPercentual = regraTributariaEntregaFutura.MvaSaida;
				args.PrecoPautaValor = regraTributariaEntregaFutura.PautaSaida;
				args.PrecoIpiPercentual = regraTributariaEntregaFutura.AliquotaIpiSaida;
				args.PrecoPisPercentual = regraTributariaEntregaFutura.AliquotaPisSaida;
				args.PrecoCofinsPercentual = regraTributariaEntregaFutura.AliquotaCofinsSaida;

				// Tax values come from CalcularValores. CSTs and rates are copied from the
				// delivery rule below.
				var resultTributacao = TributacaoBusiness.CalcularValores(args);

				nfeItem.CstIcms = regraTributariaEntregaFutura.CstIcmsSaida;
				nfeItem.IcmsPercentual = regraTributariaEntregaFutura.AliquotaIcmsSaida;
				nfeItem.ReducaoIcmsPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsSaida;
				nfeItem.BaseCalculoIcms = resultTributacao.PrecoBaseCalculoIcms;
				nfeItem.IcmsValor = resultTributacao.PrecoIcmsValor;
				nfeItem.ModalidadeSt = regraTributariaEntregaFutura.ModalidadeStSaida;
				nfeItem.MvaPercentual = regraTributariaEntregaFutura.MvaSaida;
				nfeItem.PautaValor = regraTributariaEntregaFutura.PautaSaida;
				nfeItem.IcmsStPercentual = regraTributariaEntregaFutura.AliquotaIcmsStSaida;
				nfeItem.ReducaoIcmsStPercentual = regraTributariaEntregaFutura.AliquotaReducaoIcmsStSaida;
				nfeItem.BaseCalculoIcmsSt = resultTributacao.PrecoBaseCalculoIcmsSt;
				nfeItem.IcmsStValor = resultTributacao.PrecoCreditoIcmsStValor;
				nfeItem.BaseCalculoIpi = resultTributacao.PrecoBaseCalculoIpi;
				nfeItem.CstIpi = regraTributariaEntregaFutura.CstIpiSaida;
				nfeItem.IpiPercentual = regraTributariaEntregaFutura.AliquotaIpiSaida;
				nfeItem.IpiValor = resultTributacao.PrecoIpiValor;
				nfeItem.BaseCalculoPis = resultTributacao.PrecoBaseCalculoPis;
				nfeItem.CstPis = regraTributariaEntregaFutura.CstPisSaida;
				nfeItem.PisPercentual = regraTributariaEntregaFutura.AliquotaPisSaida;
				nfeItem.PisValor = resultTributacao.PrecoPisValor;
				nfeItem.BaseCalculoCofins = resultTributacao.PrecoBaseCalculoCofins;
				nfeItem.CstCofins = regraTributariaEntregaFutura.CstCofinsSaida;
				nfeItem.CofinsPercentual = regraTributariaEntregaFutura.AliquotaCofinsSaida;
				nfeItem.CofinsValor = resultTributacao.PrecoCofinsValor;

				// Saves the recalculated tax fields and the CFOP of each item.
				em.Save(nfeItem, ExpressionList.New(
					() => nfeItem.CstIcms,
					() => nfeItem.IcmsPercentual,
					() => nfeItem.ReducaoIcmsPercentual,
					() => nfeItem.BaseCalculoIcms,
					() => nfeItem.IcmsValor,
					() => nfeItem.ModalidadeSt,
					() => nfeItem.MvaPercentual,
					() => nfeItem.PautaValor,
					() => nfeItem.IcmsStPercentual,
					() => nfeItem.ReducaoIcmsStPercentual,
					() => nfeItem.BaseCalculoIcmsSt,
					() => nfeItem.IcmsStValor,
					() => nfeItem.BaseCalculoIpi,
					() => nfeItem.CstIpi,
					() => nfeItem.IpiPercentual,
					() => nfeItem.IpiValor,
					() => nfeItem.BaseCalculoPis,
					() => nfeItem.CstPis,
					() => nfeItem.PisPercentual,
					() => nfeItem.PisValor,
					() => nfeItem.BaseCalculoCofins,
					() => nfeItem.CstCofins,
					() => nfeItem.CofinsPercentual,
					() => nfeItem.CofinsValor,
					() => nfeItem.Cfop));
			}

			// Header totals are recomputed after all items are saved.
			var notaFiscalPropriaVO = AdaptarNotaFiscal(em, notaFiscalPropria);
			return notaFiscalPropriaVO;
		}

		/// <summary>
		/// Sets each header total from NotaFiscalPropriaBusiness and returns the same instance. It
		/// does not save, so the caller has to persist the note to keep these values.
		/// </summary>
		public static NotaFiscalPropriaVO AdaptarNotaFiscal(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
		{
			notaFiscalPropria.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaFiscalPropria, em);
			notaFiscalPropria.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaFiscalPropria, em);
			notaFiscalPropria.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaFiscalPropria, em);
			notaFiscalPropria.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaFiscalPropria, em);
			notaFiscalPropria.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(notaFiscalPropria, em);
			notaFiscalPropria.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaFiscalPropria, em);
			notaFiscalPropria.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(notaFiscalPropria, em);
			notaFiscalPropria.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaFiscalPropria, em);
			notaFiscalPropria.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(notaFiscalPropria, em);
			notaFiscalPropria.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaFiscalPropria, em);
			notaFiscalPropria.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaFiscalPropria, em);
			notaFiscalPropria.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaFiscalPropria, em);
			notaFiscalPropria.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaFiscalPropria, em);
			notaFiscalPropria.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaFiscalPropria, em);
			notaFiscalPropria.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaFiscalPropria);
			notaFiscalPropria.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaFiscalPropria);
			notaFiscalPropria.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaFiscalPropria);
			// Computed after the other totals have been assigned, because GetTotalNotaValor
			// receives the note together with this net products total.
			var totalProdutoLiquido = NotaFiscalPropriaBusiness.GetTotalProdutosLiquido(notaFiscalPropria, em);
			notaFiscalPropria.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaFiscalPropria, totalProdutoLiquido);
			return notaFiscalPropria;
		}

		/// <summary>
		/// Builds and saves a new note for a withdrawal operation. It loads the operation's items,
		/// resolves model, company, series, customer and CFOP, prices each item from the company's
		/// default price table, taxes it with the product's own rule, saves it, then totals the
		/// header and saves the note as Autorizada.
		/// </summary>
		public static NotaFiscalPropriaVO GerarNotaPropriaRetirada(IEntityManager em, RetirarOperacaoVO retirarOperacao, UsuarioVO usuario)
		{
			var retiradaItemVO = new RetirarOperacaoItemVO();

			// Passing the entity itself as the expression loads whole items, since quantity,
			// packaging and company are all used below.
			IList<IManagedEntity> retiradaItems = em.GetAll(
				retiradaItemVO,
				ExpressionList.New(() => retiradaItemVO),
				DetachedCriteria.New(() => retiradaItemVO.RetirarOperacao.Id == retirarOperacao.Id, () => retiradaItemVO.RetirarOperacao.Empresa.Id == retirarOperacao.Empresa.Id)
			);

			// An operation with no items cannot produce a note, so the method stops before any
			// note is started.
			if (retiradaItems.Count == 0) { throw new Exception("Não é possível finalizar sem itens retirados."); }

			var modelo = new NotaFiscalModeloVO();
			// Looks up the modelo whose Id is "55". Only its Id is loaded.
			modelo = modelo.GetEntityByCriteria(em, ExpressionList.New(() => modelo.Id),
				DetachedCriteria.New(() => modelo.Id == "55"));

			var empresa = new EmpresaVW();
			// The company's municipality Sigla is loaded because it is compared with the
			// customer's to choose the CFOP.
			empresa = EmpresaBusiness.GetEmpresa(ConvertibleUtils.ToDouble(retirarOperacao.Empresa.Id), em,
				ExpressionList.New(() => empresa.Endereco.Municipio.Sigla));

			var serie = PreferenciaEmpresaEFDBusiness.GetSerieNFeVenda(em, empresa, false);

			var clienteVW = new ClienteVW();
			// The customer is found by the operation's Pessoa, and the address's municipality
			// Sigla is loaded for the CFOP choice.
			var cliente = clienteVW.GetEntityByCriteria(em, ExpressionList.New(() => clienteVW.Pessoa.Id, () => clienteVW.Endereco.Municipio.Sigla),
				DetachedCriteria.New(() => clienteVW.Pessoa.Id == retirarOperacao.Pessoa.Id));
			if (cliente.Endereco == null) { throw new Exception("O endereço do cliente é inválido."); }

			// In this method the future-delivery rule only supplies the CFOP. Item taxes come from
			// each product's own rule further down.
			var regraTributariaEntregaFutura = PreferenciaEmpresaEFDBusiness.GetRegraTributariaEntregaFuturaEntrega(em, retirarOperacao.Empresa);

			if (regraTributariaEntregaFutura == null)
			{
				throw new Exception("Regra Tributária para faturamento de vendas futuras não definida nas preferências");
			}
			regraTributariaEntregaFutura = regraTributariaEntregaFutura.FillEntity(
				TributacaoBusiness.RegraTributariaExpressionList);

			// If the company's Sigla is "SP" and the customer's is "RJ", CfopSaidaFora is used. If
			// both are "SP", CfopSaida is used.
			var cfop = empresa.Endereco.Municipio.Sigla != cliente.Endereco.Municipio.Sigla ?
				regraTributariaEntregaFutura.CfopSaidaFora.Id.ToInteger() :
				regraTributariaEntregaFutura.CfopSaida.Id.ToInteger();

			// The chosen CFOP Id is converted to an integer and used as the first key to load the
			// EfdCfopVO given to the note.
			var cfopDb = em.GetEntityByFirstKey<EfdCfopVO>(cfop);

			var nfpArgs = new NotaFiscalPropriaArgs
			{
				Empresa = empresa,
				Usuario = usuario,
				DestinatarioPessoa = retirarOperacao.Pessoa.FillEntity(),
				Modelo = modelo,
				Serie = serie,
				Cfop = cfopDb,
				DataEmissao = DateTime.Now,
				DataLancamento = DateTime.Now,
				DataSaida = DateTime.Now,
				HoraSaida = DateTime.Now.TimeOfDay
			};
			// Creates the note header from these arguments. Every item below is attached to the
			// returned note and takes its CFOP.
			var notaFiscal = NotaFiscalPropriaBusiness.IniciarNotaPropria(em, nfpArgs);

			// GetAll returns IManagedEntity, so each element is cast back to the item type.
			foreach (RetirarOperacaoItemVO retirarOperacaoItem in retiradaItems)
			{
				var produtoEmbalagemVO = new ProdutoEmbalagemVO();
				// Loads the packaging fields the note item copies: description, EAN, unit, NCM,
				// CEST and the packaging's tax rule Id.
				retirarOperacaoItem.ProdutoEmbalagem = retirarOperacaoItem.ProdutoEmbalagem.FillEntity(em, ExpressionList.New(
					() => produtoEmbalagemVO.Id,
					() => produtoEmbalagemVO.Ean,
					() => produtoEmbalagemVO.Descricao,
					() => produtoEmbalagemVO.ProdutoUnidade.Sigla,
					() => produtoEmbalagemVO.Produto.NCM.Id,
					() => produtoEmbalagemVO.Produto.NCM.Cest.Id,
					() => produtoEmbalagemVO.Produto.Cest.Id,
					() => produtoEmbalagemVO.RegraTributaria.Id)
				);

				var notaFiscalItem = new NotaFiscalPropriaItemVO();
				notaFiscalItem.NotaFiscalPropria = notaFiscal;
				notaFiscalItem.ProdutoEmbalagem = retirarOperacaoItem.ProdutoEmbalagem;
				notaFiscalItem.Cfop = notaFiscal.Cfop;
				notaFiscalItem.Descricao = notaFiscalItem.ProdutoEmbalagem.Descricao;
				notaFiscalItem.CodigoProduto = FormaterUtils.FormatString(notaFiscalItem.ProdutoEmbalagem.Id);
				notaFiscalItem.Unidade = notaFiscalItem.ProdutoEmbalagem.ProdutoUnidade.Sigla;
				notaFiscalItem.Ean = notaFiscalItem.ProdutoEmbalagem.Ean;
				notaFiscalItem.Ncm = notaFiscalItem.ProdutoEmbalagem.Produto.NCM;
				// The product's CEST is used when present. Otherwise the CEST of the product's NCM
				// is used.
				notaFiscalItem.Cest = notaFiscalItem.ProdutoEmbalagem.Produto.Cest ?? notaFiscalItem.ProdutoEmbalagem.Produto.NCM.Cest;

				// The default price table depends only on the company, so every item resolves to
				// the same table.
				var tabelaPreco = PreferenciaEmpresaEstoqueBusiness.GetTabelaPrecoPadrao(empresa);

				var produtoConsultaVW = new ProdutoConsultaVW();
				// The sale price is looked up for this company, price table and packaging.
				var produto = produtoConsultaVW.GetEntityByCriteria(em, ExpressionList.New(() => produtoConsultaVW.PrecoVenda),
					DetachedCriteria.New(() => produtoConsultaVW.Empresa.Id == empresa.Id, () => produtoConsultaVW.TabelaPreco.Id == tabelaPreco.Id, () => produtoConsultaVW.ProdutoEmbalagem.Id == notaFiscalItem.ProdutoEmbalagem.Id));

				// An item with no price for the default table stops the whole note.
				if (produto == null)
				{
					throw new Exception(string.Format("Produto {0}[{1}] não possui formação de preço.", notaFiscalItem.ProdutoEmbalagem.Descricao, notaFiscalItem.ProdutoEmbalagem.Id));
				}

				// Quantity comes from the withdrawal item and the unit price from the price table.
				notaFiscalItem.Quantidade = retirarOperacaoItem.Quantidade;
				notaFiscalItem.ValorUnitarioBruto = produto.PrecoVenda;
				// With no discount, gross and net totals are equal. For example, PrecoVenda 3.50
				// and Quantidade 4 give 14.00 for both, and the net unit price is 14.00 / 4 = 3.5,
				// rounded to 10 decimals.
				notaFiscalItem.DescontoValor = (0);
				notaFiscalItem.ValorTotalBruto = notaFiscalItem.ValorUnitarioBruto * notaFiscalItem.Quantidade;
				notaFiscalItem.ValorTotalLiquido = notaFiscalItem.ValorUnitarioBruto * notaFiscalItem.Quantidade;
				notaFiscalItem.ValorUnitarioLiquido = MathUtils.Round(notaFiscalItem.ValorTotalLiquido / notaFiscalItem.Quantidade, 10);
				notaFiscalItem.FreteValor = (0);
				notaFiscalItem.SeguroValor = (0);
				notaFiscalItem.OutrasDespesas = (0);
				// The tax rule is the packaging's own, loaded with the fields
				// TributacaoBusiness.RegraTributariaExpressionList names.
				var regraTributaria = retirarOperacaoItem.ProdutoEmbalagem.RegraTributaria.FillEntity(em, TributacaoBusiness.RegraTributariaExpressionList);

				// A packaging without a tax rule stops the note and reports the product Id.
				if (regraTributaria == null)
				{
					throw new Exception(string.Format("Produto sem regra tributária. Produto {0:0}.", retirarOperacaoItem.ProdutoEmbalagem.Produto.Id));
				}

				/* Recalcular a Tributação */
				var args = new TributacaoArgs();
				// Unlike the Adaptar methods, the discount percentage is fixed at zero and the
				// fiscal regime is passed in as well.
				args.PrecoInicial = 0;
				args.PrecoVendaSugerido = notaFiscalItem.ValorTotalLiquido;
				args.Quantidade = notaFiscalItem.Quantidade;
				args.PrecoFreteValor = 0;
				args.PrecoFretePercentual = 0;
				args.PrecoSeguroValor = 0;
				args.PrecoSeguroPercentual = 0;
				args.PrecoOutrasDespesasValor = 0;
				args.PrecoOutrasDespesasPercentual = 0;
				args.PrecoDescontosValor = notaFiscalItem.DescontoValor;
				args.PrecoDescontosPercentual = 0;
				args.PrecoCstIcms = regraTributaria.CstIcmsSaida.Id;
				args.PrecoIcmsPercentual = regraTributaria.AliquotaIcmsSaida;
				args.PrecoReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
				args.PrecoReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
				args.PrecoIcmsCreditoStPercentual = regraTributaria.AliquotaIcmsStCreditoSaida;
				args.PrecoIcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
				args.PrecoMvaStPercentual = regraTributaria.MvaSaida;
				args.PrecoPautaValor = regraTributaria.PautaSaida;
				args.PrecoIpiPercentual = regraTributaria.AliquotaIpiSaida;
				args.PrecoPisPercentual = regraTributaria.AliquotaPisSaida;
				args.PrecoCofinsPercentual = regraTributaria.AliquotaCofinsSaida;
				args.IsExcluirIcmsDaBaseCalculoPisCofins = PreferenciaEmpresaEFDBusiness.IsExcluirIcmsDaBaseCalculoPisCofins(em, notaFiscal.Empresa);
				// The regime is taken from the withdrawal item's company. No entity manager is
				// passed to this call.
				args.RegimeFiscal = PreferenciaEmpresaEFDBusiness.GetRegimeFiscal(retirarOperacaoItem.Empresa, false).Id;

				var resultTributacao = TributacaoBusiness.CalcularValores(args);

				// The item keeps a reference to the rule it was taxed with, along with the CSTs,
				// rates and computed amounts.
				notaFiscalItem.RegraTributaria = regraTributaria;
				notaFiscalItem.CstIcms = regraTributaria.CstIcmsSaida;
				notaFiscalItem.IcmsPercentual = regraTributaria.AliquotaIcmsSaida;
				notaFiscalItem.ReducaoIcmsPercentual = regraTributaria.AliquotaReducaoIcmsSaida;
				notaFiscalItem.BaseCalculoIcms = resultTributacao.PrecoBaseCalculoIcms;
				notaFiscalItem.IcmsValor = resultTributacao.PrecoIcmsValor;
				notaFiscalItem.ModalidadeSt = regraTributaria.ModalidadeStSaida;
				notaFiscalItem.MvaPercentual = regraTributaria.MvaSaida;
				notaFiscalItem.PautaValor = regraTributaria.PautaSaida;
				notaFiscalItem.IcmsStPercentual = regraTributaria.AliquotaIcmsStSaida;
				notaFiscalItem.ReducaoIcmsStPercentual = regraTributaria.AliquotaReducaoIcmsStSaida;
				notaFiscalItem.BaseCalculoIcmsSt = resultTributacao.PrecoBaseCalculoIcmsSt;
				notaFiscalItem.IcmsStValor = resultTributacao.PrecoCreditoIcmsStValor;
				notaFiscalItem.BaseCalculoIpi = resultTributacao.PrecoBaseCalculoIpi;
				notaFiscalItem.CstIpi = regraTributaria.CstIpiSaida;
				notaFiscalItem.IpiPercentual = regraTributaria.AliquotaIpiSaida;
				notaFiscalItem.IpiValor = resultTributacao.PrecoIpiValor;
				notaFiscalItem.BaseCalculoPis = resultTributacao.PrecoBaseCalculoPis;
				notaFiscalItem.CstPis = regraTributaria.CstPisSaida;
				notaFiscalItem.PisPercentual = regraTributaria.AliquotaPisSaida;
				notaFiscalItem.PisValor = resultTributacao.PrecoPisValor;
				notaFiscalItem.BaseCalculoCofins = resultTributacao.PrecoBaseCalculoCofins;
				notaFiscalItem.CstCofins = regraTributaria.CstCofinsSaida;
				notaFiscalItem.CofinsPercentual = regraTributaria.AliquotaCofinsSaida;
				notaFiscalItem.CofinsValor = resultTributacao.PrecoCofinsValor;

				// The accounting account depends on the company and the item's CFOP, which is the
				// note's CFOP.
				notaFiscalItem.ContaContabil = TributacaoBusiness.GetContaContabil(em, empresa, notaFiscalItem.Cfop);

				notaFiscalItem.Persisted = (true);
				// Each item is saved before the header totals are computed below.
				em.Save(notaFiscalItem);
			}

			// The same total sequence as AdaptarNotaFiscal, written inline, so it runs over the
			// items just saved.
			notaFiscal.BaseCalculoIcmsValor = NotaFiscalPropriaBusiness.GetTotalBaseIcms(notaFiscal, em);
			notaFiscal.IcmsValor = NotaFiscalPropriaBusiness.GetTotalIcms(notaFiscal, em);
			notaFiscal.BaseCalculoIcmsStValor = NotaFiscalPropriaBusiness.GetTotalBaseIcmsSt(notaFiscal, em);
			notaFiscal.IcmsStValor = NotaFiscalPropriaBusiness.GetTotalIcmsSt(notaFiscal, em);
			notaFiscal.BaseCalculoIpiValor = NotaFiscalPropriaBusiness.GetTotalBaseIpi(notaFiscal, em);
			notaFiscal.IpiValor = NotaFiscalPropriaBusiness.GetTotalIpi(notaFiscal, em);
			notaFiscal.BaseCalculoPisValor = NotaFiscalPropriaBusiness.GetTotalBasePis(notaFiscal, em);
			notaFiscal.PisValor = NotaFiscalPropriaBusiness.GetTotalPis(notaFiscal, em);
			notaFiscal.BaseCalculoCofinsValor = NotaFiscalPropriaBusiness.GetTotalBaseCofins(notaFiscal, em);
			notaFiscal.CofinsValor = NotaFiscalPropriaBusiness.GetTotalCofins(notaFiscal, em);
			notaFiscal.TotalProdutosValor = NotaFiscalPropriaBusiness.GetTotalProdutos(notaFiscal, em);
			notaFiscal.FreteValor = NotaFiscalPropriaBusiness.GetTotalFrete(notaFiscal, em);
			notaFiscal.SeguroValor = NotaFiscalPropriaBusiness.GetTotalSeguro(notaFiscal, em);
			notaFiscal.DescontoValor = NotaFiscalPropriaBusiness.GetTotalDesconto(notaFiscal, em);
			notaFiscal.OutrasDespesasValor = NotaFiscalPropriaBusiness.GetTotalOutrasDespesas(em, notaFiscal);
			notaFiscal.FcpValor = NotaFiscalPropriaBusiness.GetTotalFcp(em, notaFiscal);
			notaFiscal.FcpStValor = NotaFiscalPropriaBusiness.GetTotalFcpSt(em, notaFiscal);

			// Net products total is computed after the other totals and fed into the note total.
			var totalProdutoLiquido = NotaFiscalPropriaBusiness.GetTotalProdutosLiquido(notaFiscal, em);
			notaFiscal.TotalNotaValor = NotaFiscalPropriaBusiness.GetTotalNotaValor(notaFiscal, totalProdutoLiquido);

			// The note is saved in state Autorizada with a fixed observation. This is the only
			// save of the header in this method after IniciarNotaPropria.
			notaFiscal.Estado = (NotaFiscalPropriaEstado.Autorizada);
			notaFiscal.Observacao = ("Nota de retirada de venda para entrega futura");
			em.Save(notaFiscal);

			return notaFiscal;
		}

		/// <summary>
		/// Finds a note's items by its parent key (company, model, series and number), ordered by
		/// Id. Only the fields the Adaptar methods read or rewrite are loaded, CFOP included.
		/// </summary>
		private static IEnumerable<NotaFiscalPropriaItemVO> GetNotaFiscalPropriaItems(IEntityManager em, NotaFiscalPropriaVO notaFiscalPropria)
		{
			var nfeItem = new NotaFiscalPropriaItemVO();
			IList<NotaFiscalPropriaItemVO> notaFiscalPropriaItems = em.GetAllList(
				nfeItem,
				new OrderBy(() => nfeItem.Id),
				ExpressionList.New(
					() => nfeItem.NotaFiscalPropria.Empresa.Id,
					() => nfeItem.NotaFiscalPropria.Modelo.Id,
					() => nfeItem.NotaFiscalPropria.Serie,
					() => nfeItem.NotaFiscalPropria.Numero,
					() => nfeItem.ValorTotalLiquido,
					() => nfeItem.Quantidade,
					() => nfeItem.DescontoValor,
					() => nfeItem.ValorTotalBruto,
					() => nfeItem.Cfop),
				DetachedCriteria.New(
					() => nfeItem.NotaFiscalPropria.Empresa.Id == notaFiscalPropria.Empresa.Id,
					() => nfeItem.NotaFiscalPropria.Modelo.Id == notaFiscalPropria.Modelo.Id,
					() => nfeItem.NotaFiscalPropria.Serie == notaFiscalPropria.Serie,
					() => nfeItem.NotaFiscalPropria.Numero == notaFiscalPropria.Numero)
			);
			return notaFiscalPropriaItems;
		}

		/// <summary>
		/// Opens its own entity manager and transaction around the deletion. On any exception it
		/// rolls back and rethrows, so either all unconfirmed operations are removed or none are.
		/// The using block disposes the manager in both cases.
		/// </summary>
		public static void ApagarRetiradasNaoConfirmadas()
		{
			using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
			{
				try
				{
					em.BeginTransaction();
					ApagarRetiradasNaoConfirmadas(em);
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
		/// Deletes every withdrawal operation that is unconfirmed and still Aberto, together with
		/// all of its items. No transaction is opened here, so atomicity depends on the caller.
		/// </summary>
		public static void ApagarRetiradasNaoConfirmadas(IEntityManager em)
		{
			var retiradaOperacaoVO = new RetirarOperacaoVO();
			// Both conditions must hold. A confirmed open operation, or an unconfirmed one in
			// another state, is kept.
			IList<IManagedEntity> retiradas = em.GetAll(
				retiradaOperacaoVO,
				ExpressionList.New(() => retiradaOperacaoVO.Id),
				DetachedCriteria.New(
					() => retiradaOperacaoVO.IsConfirmado == false,
					() => retiradaOperacaoVO.Estado == RetiradaOperacaoEnum.Aberto
				)
			);

			foreach (var item in retiradas)
			{
				var retirarOperacao = (RetirarOperacaoVO)item;

				var retiradaOperacaoItemVO = new RetirarOperacaoItemVO();
				// Items are matched by operation Id alone. The company Id is loaded with them but
				// not used as a filter.
				IList<IManagedEntity> retiradaItems = em.GetAll(
					retiradaOperacaoItemVO,
					ExpressionList.New(() => retiradaOperacaoItemVO.Id, () => retiradaOperacaoItemVO.Empresa.Id),
					DetachedCriteria.New(
						() => retiradaOperacaoItemVO.RetirarOperacao.Id == retirarOperacao.Id
					)
				);

				foreach (var retiraritem in retiradaItems)
				{
					// Items are deleted before their operation, so no item is left pointing at an
					// operation that is already gone.
					em.Delete(retiraritem);
				}

				em.Delete(retirarOperacao);
			}
		}

		/// <summary>
		/// Reverses a cancelled sale's items to withdraw. It writes one confirmed CanceladoRetirada
		/// operation and, for each item of the sale, a debit entry in state CanceladoVenda. It does
		/// nothing when the sale has no items.
		/// </summary>
		public static void CancelarVendaRetirarItem(IEntityManager em, VendaVO venda, UsuarioVO usuario)
		{
			var retirarOperacaoItemVO = new RetirarOperacaoItemVO();

			IList<RetirarOperacaoItemVO> retiradaItems = em.GetAllList(
				retirarOperacaoItemVO,
				ExpressionList.New(
					() => retirarOperacaoItemVO.Pessoa.Id,
					() => retirarOperacaoItemVO.ProdutoEmbalagem.Id,
					() => retirarOperacaoItemVO.Empresa.Id,
					() => retirarOperacaoItemVO.Quantidade),
				DetachedCriteria.New(
					() => retirarOperacaoItemVO.Venda.Id == venda.Id,
					() => retirarOperacaoItemVO.Venda.Empresa.Id == venda.Empresa.Id)
			);

			if (retiradaItems.Count > 0)
			{
				// The new operation takes the Pessoa and company of the first item, so all of the
				// sale's items are assumed to share them.
				var retirarOperacaoItem = retiradaItems.First();

				var operacaoDescricao = "Operação de Cancelamento de Retirada";
				// The operation is saved before the checks below. If a check throws, the operation
				// and any earlier debit items are already written through em, and only the
				// caller's rollback removes them.
				var retirarOperacao = GerarRetirarOperacao(em, retirarOperacaoItem.Pessoa, retirarOperacaoItem.Empresa, usuario,
					operacaoDescricao, RetiradaOperacaoEnum.CanceladoRetirada, true);

				// The timestamp in the text is the operation's own Data, so every item of this
				// cancellation shows the same time.
				var observacao = string.Format("Cancelamento deste Item à Retirar foi evetuado devido ao cancelamento da Venda [{0}] - [{1}]",
					venda.Id, FormaterUtils.FormatDateTime(retirarOperacao.Data));

				foreach (RetirarOperacaoItemVO retirarOperacaoItemVO2 in retiradaItems)
				{
					{
						var retirarItemControleVW = new RetirarOperacaoItemControleVW();
						// Reads the pending balance for this customer, packaging and company from
						// open control records only.
						var retirarItemControle = retirarItemControleVW.GetEntityByCriteria(em,
							ExpressionList.New(
								() => retirarItemControleVW.Pessoa.Id,
								() => retirarItemControleVW.ProdutoEmbalagem.Id,
								() => retirarItemControleVW.ProdutoEmbalagem.Descricao,
								() => retirarItemControleVW.QuantidadeRestante),
							DetachedCriteria.New(
								() => retirarItemControleVW.Pessoa.Id == retirarOperacaoItemVO2.Pessoa.Id,
								() => retirarItemControleVW.ProdutoEmbalagem.Id == retirarOperacaoItemVO2.ProdutoEmbalagem.Id,
								() => retirarItemControleVW.Empresa.Id == retirarOperacaoItemVO2.Empresa.Id,
								() => retirarItemControleVW.IsConcluido == false)
						);

						// Cancelling is refused when the customer has already withdrawn part of
						// what the sale credited. For example, sale quantity 5 with 3 remaining
						// throws, while 3 with 3 remaining passes.
						if (retirarOperacaoItemVO2.Quantidade > retirarItemControle.QuantidadeRestante)
						{
							throw new Exception(string.Format("Não é possível Cancelar a venda.\nA Embalagem [{0} - {1}] já foi retirada.\nQuantidade Venda: {2}\nQuatidade Restante: {3}",
								retirarItemControle.ProdutoEmbalagem.Id, retirarItemControle.ProdutoEmbalagem.Descricao, retirarOperacaoItemVO2.Quantidade,
								retirarItemControle.QuantidadeRestante));
						}
					}

					// This overload links the debit to the cancel operation and leaves Venda null.
					// isCredito false marks it as reducing the balance.
					GerarRetirarOperacaoItem(em, retirarOperacao, retirarOperacaoItemVO2.Empresa, retirarOperacaoItemVO2.Pessoa,
						retirarOperacaoItemVO2.ProdutoEmbalagem,
						retirarOperacaoItemVO2.Quantidade, RetirarItemOperacaoEnum.CanceladoVenda, false, observacao);
				}
			}
		}

		/// <summary>
		/// Creates and saves a withdrawal operation with a new Operacao from OperacaoBusiness,
		/// using the given description, state and confirmation flag. The Operacao is saved first so
		/// the withdrawal saved after it references an existing record.
		/// </summary>
		public static RetirarOperacaoVO GerarRetirarOperacao(IEntityManager em, PessoaVO pessoa, EmpresaVO empresa, UsuarioVO usuario, string operacaoDescricao,
			RetiradaOperacaoEnum retiradaOperacaoEnum, bool isConfirmado)
		{
			var retirarOperacao = new RetirarOperacaoVO();
			retirarOperacao.Empresa = empresa;
			retirarOperacao.Pessoa = pessoa;
			retirarOperacao.Data = DateTime.Now;
			retirarOperacao.Usuario = usuario;
			retirarOperacao.Operacao = OperacaoBusiness.GerarOperacao(retirarOperacao.Empresa, retirarOperacao.Usuario, true);
			retirarOperacao.Operacao.Descricao = operacaoDescricao;
			retirarOperacao.Estado = retiradaOperacaoEnum;
			retirarOperacao.IsConfirmado = isConfirmado;

			em.Save(retirarOperacao.Operacao);
			em.Save(retirarOperacao);

			return retirarOperacao;
		}

		/// <summary>
		/// Overload for items that belong to a sale rather than to an operation. RetirarOperacao is
		/// passed as null.
		/// </summary>
		public static RetirarOperacaoItemVO GerarRetirarOperacaoItem(IEntityManager em,
			VendaVO venda, EmpresaVO empresa, PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem,
			decimal quantidade, RetirarItemOperacaoEnum estado, bool isCredito, string observacao)
		{
			return GerarRetirarOperacaoItem(em, null, venda, empresa, pessoa, produtoEmbalagem, quantidade, estado, isCredito, observacao);
		}

		/// <summary>
		/// Overload for items that belong to an operation rather than to a sale. Venda is passed as
		/// null.
		/// </summary>
		public static RetirarOperacaoItemVO GerarRetirarOperacaoItem(IEntityManager em, RetirarOperacaoVO retirarOperacao,
			EmpresaVO empresa, PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem,
			decimal quantidade, RetirarItemOperacaoEnum estado, bool isCredito, string observacao)
		{
			return GerarRetirarOperacaoItem(em, retirarOperacao, null, empresa, pessoa, produtoEmbalagem, quantidade, estado, isCredito, observacao);
		}

		/// <summary>
		/// Builds, saves and returns one item to withdraw. Every field is set from the arguments,
		/// and neither venda nor retirarOperacao is checked, so a direct caller may pass both, or
		/// neither, as null.
		/// </summary>
		public static RetirarOperacaoItemVO GerarRetirarOperacaoItem(IEntityManager em, RetirarOperacaoVO retirarOperacao, VendaVO venda,
			EmpresaVO empresa, PessoaVO pessoa, ProdutoEmbalagemVO produtoEmbalagem,
			decimal quantidade, RetirarItemOperacaoEnum estado, bool isCredito, string observacao)
		{
			var retirarOperacaoItem = new RetirarOperacaoItemVO();
			retirarOperacaoItem.Venda = venda;
			retirarOperacaoItem.RetirarOperacao = retirarOperacao;
			retirarOperacaoItem.Empresa = empresa;
			retirarOperacaoItem.Pessoa = pessoa;
			retirarOperacaoItem.ProdutoEmbalagem = produtoEmbalagem;
			retirarOperacaoItem.Quantidade = quantidade;
			retirarOperacaoItem.Estado = estado;
			retirarOperacaoItem.IsCredito = isCredito;
			retirarOperacaoItem.Observacao = observacao;
			em.Save(retirarOperacaoItem);

			return retirarOperacaoItem;
		}
	}
}

using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Cadastros.Produto;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Cliente;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Operacoes.Atendimento
{
    /// <summary>
    /// Classe que representa as operações sobre o Atendimento Gourmet pertinente ao sistema principal.
    /// </summary>
    public static partial class AtendimentoGourmetBusiness
    {
        /// <summary>
        /// Recupera o total geral de serviços do atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="taxaGarcomPercentual">Percentual da taxa de garçom.</param>
        /// <param name="couvertArtisticoValor">Valor do couvert artístico.</param>
        /// <param name="taxaEntregaPercentual">Percentual da taxa de entrega.</param>
        /// <param name="taxaEntregaValor">Valor da taxa de entrega.</param>
        /// <returns>Total geral dos serviços do atendimento.</returns>
        public static decimal GetServicosValorTotal(AtendimentoTempVW atendimento, decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor)
        {
            // A null tab counts as a zero total and as not being a delivery, so the overload below
            // returns zero.
            return GetServicosValorTotal(atendimento?.ValorTotal ?? decimal.Zero, taxaGarcomPercentual, couvertArtisticoValor, taxaEntregaPercentual, taxaEntregaValor, IsEntrega(atendimento));
        }

        /// <summary>
        /// Recupera o total geral de serviços do atendimento.
        /// </summary>
        /// <param name="atendimentoValorTotal">Valor total do atendimento.</param>
        /// <param name="taxaGarcomPercentual">Percentual da taxa de garçom.</param>
        /// <param name="couvertArtisticoValor">Valor do couvert artístico.</param>
        /// <param name="taxaEntregaPercentual">Percentual da taxa de entrega.</param>
        /// <param name="taxaEntregaValor">Valor da taxa de entrega.</param>
        /// <param name="isEntrega">Indica se o atendimento é do tipo <c>entrega</c>.</param>
        /// <returns>Total geral dos serviços do atendimento.</returns>
        public static decimal GetServicosValorTotal(decimal atendimentoValorTotal, decimal taxaGarcomPercentual, decimal couvertArtisticoValor, decimal taxaEntregaPercentual, decimal taxaEntregaValor, bool isEntrega)
        {
            // A zero total short-circuits everything, so a tab with no value never gets the cover
            // charge or a fixed delivery fee either.
            if (atendimentoValorTotal == decimal.Zero)
            { return decimal.Zero; }

            // Negative rates and amounts are clamped to zero so a bad setting can only drop a
            // charge, never reduce the total below the items' value.
            taxaGarcomPercentual = taxaGarcomPercentual < decimal.Zero ? decimal.Zero : taxaGarcomPercentual;
            couvertArtisticoValor = couvertArtisticoValor < decimal.Zero ? decimal.Zero : couvertArtisticoValor;
            // Delivery charges only apply to delivery tabs. On any other tab, or with a negative
            // input, both the delivery percentage and the fixed delivery value become zero.
            taxaEntregaPercentual = isEntrega && taxaEntregaPercentual >= decimal.Zero ? taxaEntregaPercentual : decimal.Zero;
            taxaEntregaValor = isEntrega && taxaEntregaValor >= decimal.Zero ? taxaEntregaValor : decimal.Zero;

            decimal garcomValor = FinancialsUtils.GetRealValue(atendimentoValorTotal, taxaGarcomPercentual);

            // A fixed delivery value takes precedence. The percentage is used only when no fixed
            // value was given, so the two are never added together. For example, a percentage of 5
            // with a fixed value of 8 charges 8; the same percentage with a fixed value of 0
            // charges what GetRealValue derives from 5 percent of the tab total.
            if (taxaEntregaPercentual > decimal.Zero && taxaEntregaValor == decimal.Zero)
            { taxaEntregaValor = FinancialsUtils.GetRealValue(atendimentoValorTotal, taxaEntregaPercentual); }

            // The result is the service charges only, without the items' value. GetValorTotal adds
            // the items afterwards.
            return garcomValor + couvertArtisticoValor + taxaEntregaValor;
        }

        /// <summary>
        /// Recupera o valor total do atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="servicosValorTotal">Valor dos serviços do atendimento.</param>
        /// <returns>Valor total do atendimento.</returns>
        public static decimal GetValorTotal(AtendimentoTempVW atendimento, decimal servicosValorTotal)
        {
            // Unlike the decimal overload, this one reads ValorTotal directly, so the tab must not
            // be null.
            return atendimento.ValorTotal + servicosValorTotal;
        }

        /// <summary>
        /// Recupera o valor total do atendimento.
        /// </summary>
        /// <param name="atendimentoValorTotal">Valor total do atendimento.</param>
        /// <param name="servicosValorTotal">Valor dos serviços do atendimento.</param>
        /// <returns>Valor total do atendimento.</returns>
        public static decimal GetValorTotal(decimal atendimentoValorTotal, decimal servicosValorTotal)
        {
            return atendimentoValorTotal + servicosValorTotal;
        }

        /// <summary>
        /// Recupera o valor total líquido do atendimento.
        /// </summary>
        /// <param name="atendimentoValorTotal">Valor total do atendimento.</param>
        /// <param name="servicosValorTotal">Valor total dos serviços do atendimento.</param>
        /// <param name="faturamentoValorTotal">Valor total do faturamento do atendimento.</param>
        /// <returns>Valor total líquido do atendimento.</returns>
        public static decimal GetValorTotalLiquido(decimal atendimentoValorTotal, decimal servicosValorTotal, decimal faturamentoValorTotal)
        {
            // The net value is what is still left to pay. A positive result means the invoices or
            // payments do not yet cover the items plus services, and a negative result means they
            // exceed them.
            return GetValorTotal(atendimentoValorTotal, servicosValorTotal) - faturamentoValorTotal;
        }

        /// <summary>
        /// Recupera o valor total líquido do atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="servicosValorTotal">Valor total dos serviços do atendimento.</param>
        /// <returns>Valor total líquido do atendimento.</returns>
        public static decimal GetValorTotalLiquido(AtendimentoTempVW atendimento, decimal servicosValorTotal)
        {
            // This overload runs a database query for the sum of the invoices, while the
            // validation below uses the ValorTotalFaturamentos already loaded on the tab.
            decimal atendimentoFaturamentoValorTotal = GetAtendimentoFaturamentoValorTotal(atendimento);
            return GetValorTotalLiquido(atendimento.ValorTotal, servicosValorTotal, atendimentoFaturamentoValorTotal);
        }

        /// <summary>
        /// Recupera a informação do faturamento ou do pagamento do atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns>Informação de faturamento ou pagamento.</returns>
        private static string GetFaturamentoInfo(AtendimentoTempVW atendimento)
        {
            // The same wording is reused in the validation messages, lower-cased there, so a
            // delivery tab is described in terms of invoices and any other tab in terms of
            // payments.
            return IsEntrega(atendimento) ? "Faturamento" : "Pagamento";
        }

        /// <summary>
        /// Valida o atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="servicosValorTotal">Valor total dos serviços do atendimento.</param>
        /// <param name="isCancelamento">Indica se a validação é chamada das operações de cancelamento.</param>
        public static void ValidarAtendimento(AtendimentoTempVW atendimento, decimal servicosValorTotal, bool isCancelamento)
        {
            // A single entity manager is shared between the unsent-order check and the generic tab
            // validation at the end, so both read through the same connection.
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                (bool contem, AtendimentoMesaPedidoTempVO atendimentoPedidoNaoEnviado) = ContemAtendimentoPedidoNaoEnviado(em, atendimento);

                // Any order that was never sent and still holds items blocks the tab. The message
                // names the tab's own salesperson, not the one who created the pending order.
                if (contem)
                { throw new InvalidOperationException(GetComandaContemPedidoNaoEnviadoInfo(atendimento.Comanda, atendimento.Vendedor, atendimentoPedidoNaoEnviado)); }

                string faturamentoInfo = GetFaturamentoInfo(atendimento).ToLower();

                // The payment coverage checks are skipped on cancellation, because a cancelled
                // delivery does not need to be fully invoiced.
                if (!isCancelamento && IsEntrega(atendimento))
                {
                    // A delivery tab with no invoices at all is rejected before any arithmetic,
                    // which gives a clearer message than the coverage check would.
                    if (atendimento.ValorTotalFaturamentos == decimal.Zero)
                    { throw new InvalidOperationException(string.Format("Atendimento '{0}' não contém {1}(s).", atendimento.Id, faturamentoInfo)); }

                    decimal atendimentoValorTotal = GetValorTotal(atendimento, servicosValorTotal);
                    decimal valorTotalLiquido = GetValorTotalLiquido(atendimento.ValorTotal, servicosValorTotal, atendimento.ValorTotalFaturamentos);

                    // Together with the next check, this requires the invoices to match the total
                    // exactly. For example, with items of 90 and services of 10 the total is 100:
                    // invoices of 95 fail here, invoices of 105 fail below, and only 100 passes.
                    if (valorTotalLiquido > decimal.Zero)
                    { throw new InvalidOperationException(string.Format("Atendimento '{0}' não contém {1}(s) com Valor Total igual ou superior à {2}.", atendimento.Id, faturamentoInfo, FormaterUtils.FormatCurrency(atendimentoValorTotal))); }

                    // Over-invoicing is rejected as well, because the net value would be negative
                    // and the check above would not catch it.
                    if (atendimento.ValorTotalFaturamentos > atendimentoValorTotal)
                    { throw new InvalidOperationException(string.Format("Atendimento '{0}' com Valor Total de {1} está inferior ao Valor Total ({2}) do(s) {3}(s).", atendimento.Id, FormaterUtils.FormatCurrency(atendimentoValorTotal), FormaterUtils.FormatCurrency(atendimento.ValorTotalFaturamentos), faturamentoInfo)); }
                }

                // The generic tab rules run last, only after the gourmet-specific checks have
                // passed.
                AtendimentoBusiness.ValidarAtendimento(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera um atendimento específico através de um cliente (IdCliente).
        /// </summary>
        /// <param name="cliente">Entidade de cliente.</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Atendimento.</returns>
        public static AtendimentoTempVW GetAtendimentoPorCliente(ClienteVO cliente, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (cliente == null || !cliente.Id.HasValue)
            { return null; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoTempVW atendimento = new AtendimentoTempVW();
                // Only open tabs of the client are searched. If several exist, ordering by Id
                // makes FirstOrDefault return the oldest one.
                DetachedCriteria criteria = DetachedCriteria.New(() => ((int)atendimento.Tipo) == (int)PreVendaTipoEnum.AtendimentoEmAberto, () => atendimento.Cliente.Id == cliente.Id);

                // When no projection is given, only these columns are loaded, so any other
                // property on the returned tab stays unset.
                expressions = expressions ?? ExpressionList.New(() => atendimento
                , () => atendimento.Comanda.Id, () => atendimento.Comanda.Descricao, () => atendimento.Comanda.IsBloqueada, () => atendimento.Comanda.IsEntrega
                , () => atendimento.LocalizacaoComanda.Id, () => atendimento.LocalizacaoComanda.Descricao
                , () => atendimento.Entregador.Id, () => atendimento.Entregador.Nome
                , () => atendimento.Vendedor.Id, () => atendimento.Vendedor.Descricao
                , () => atendimento.Cliente.Id, () => atendimento.Cliente.NomeRazao, () => atendimento.Cliente.CpfCnpj
                , () => atendimento.ValorTotal, () => atendimento.QuantidadeTotalItens);

                return em.GetAllArray(atendimento, OrderBy.New(() => atendimento.Id), expressions, criteria).FirstOrDefault();
            }
        }

        /// <summary>
        /// Recupera um atendimento específico através de uma comanda (IdComanda).
        /// </summary>
        /// <param name="comanda">Entidade da comanda</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Atendimento.</returns>
        public static AtendimentoTempVW GetAtendimentoPorComanda(ComandaVO comanda, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (comanda == null || !comanda.Id.HasValue)
            { return null; }

            // The comanda Id is converted to double, because the lookups by Id work with double
            // keys.
            return GetAtendimentoPorComandaId((double)comanda.Id.Value, expressions);
        }

        /// <summary>
        /// Recupera um atendimento específico através de uma comanda (IdComanda).
        /// </summary>
        /// <param name="comandaId">Id da comanda.</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Atendimento.</returns>
        public static AtendimentoTempVW GetAtendimentoPorComandaId(double comandaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            double[] comandaIds = new[] { comandaId };
            IList<AtendimentoTempVW> atendimentos = GetAtendimentosPorComandaIds(comandaIds, expressions);

            // Returns null when no open tab exists for the comanda.
            return atendimentos.FirstOrDefault();
        }

        /// <summary>
        /// Recupera um ou mais atendimentos específicos através de um ou mais Id de comandas (IdComandas).
        /// </summary>
        /// <param name="comandaIds">Lista de Id das comandas.</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Uma coleção de atendimentos.</returns>
        public static IList<AtendimentoTempVW> GetAtendimentosPorComandaIds(IList<double> comandaIds, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoPorComandaIds(em, comandaIds, expressions);
            }
        }

        /// <summary>
        /// Remove o atendimento por comanda.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="comandaId">Id da comanda.</param>
        public static void ExcluirAtendimentosPorComandaId(IEntityManager em, double comandaId)
        {
            // Delegates to the batch version with a single Id, so both follow the same deletion
            // rules.
            ExcluirAtendimentosPorComandaIds(em, new double[] { comandaId });
        }

        /// <summary>
        /// Exclui o atendimento com base no Id do atendimento.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        public static void ExcluirAtendimento(double atendimentoId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
				// The deletion runs in its own transaction. On any failure it is rolled back and
				// the original exception is rethrown unchanged.
				try
				{
					em.BeginTransaction();

					ExcluirAtendimento(em, atendimentoId);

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
        /// Exclui o atendimento com base no Id do atendimento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        public static void ExcluirAtendimento(IEntityManager em, double atendimentoId)
        {
            // Only tabs of the open-tab type are targeted, so a pre-sale of another type with the
            // same Id is left alone.
            AtendimentoBusiness.ExcluirAtendimento(em, atendimentoId, PreVendaTipoEnum.AtendimentoEmAberto);
        }

        /// <summary>
        /// Recupera um atendimento específico por id.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Atendimento.</returns>
        public static AtendimentoTempVW GetAtendimento(double atendimentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimento(em, atendimentoId, expressions);
            }
        }

        /// <summary>
        /// Recupera um atendimento específico por id.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="expressions">Lista de expressões para retorno das propriedades específicas.</param>
        /// <returns>Atendimento.</returns>
        public static AtendimentoTempVW GetAtendimento(IEntityManager em, double atendimentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            AtendimentoTempVW atendimento = new AtendimentoTempVW();

            // The default projection loads the comanda, location, client, salesperson and courier
            // columns. Callers that need IsEntrega must include Comanda.IsEntrega when they pass
            // their own list.
            expressions = expressions ?? ExpressionList.New(() => atendimento, () => atendimento.Comanda.Id, () => atendimento.Comanda.Descricao, () => atendimento.Comanda.IsEntrega, () => atendimento.Comanda.IsBloqueada
                                                           , () => atendimento.LocalizacaoComanda.Id, () => atendimento.LocalizacaoComanda.Descricao, () => atendimento.Cliente.Id, () => atendimento.Cliente.CpfCnpj, () => atendimento.Cliente.NomeRazao
                                                           , () => atendimento.Vendedor.Id, () => atendimento.Vendedor.Descricao, () => atendimento.Entregador.Id, () => atendimento.Entregador.Nome);

            return AtendimentoBusiness.GetAtendimento(em, atendimentoId, PreVendaTipoEnum.AtendimentoEmAberto, expressions);
        }

        /// <summary>
        /// Recupera a lista de expressão do item do atendimento.
        /// </summary>
        /// <param name="atendimentoItem">Entidade de item de atendimento.</param>
        /// <returns>Expressões para a query do pedido/atendimento.</returns>
        private static IEnumerable<Expression<Func<object>>> GetAtendimentoItemDefaultExpressionList(AtendimentoItemTempVW atendimentoItem)
        {
            // A null template is replaced so the returned expressions always refer to a live
            // instance. The caller's template must be the same object used in the query for the
            // expressions to bind to it.
            atendimentoItem = atendimentoItem ?? new AtendimentoItemTempVW();
            return ExpressionList.New(() => atendimentoItem.Atendimento.Id, () => atendimentoItem.Atendimento.Comanda.Id, () => atendimentoItem.Atendimento.Comanda.Descricao, () => atendimentoItem.Atendimento.Comanda.IsBloqueada
                                                           , () => atendimentoItem.Item, () => atendimentoItem.Produto.Id, () => atendimentoItem.Ean, () => atendimentoItem.Descricao, () => atendimentoItem.PrecoUnitarioBruto, () => atendimentoItem.PrecoVenda, () => atendimentoItem.Quantidade
                                                           , () => atendimentoItem.DescontoValor, () => atendimentoItem.PrecoTotalLiquido, () => atendimentoItem.DataHora, () => atendimentoItem.Vendedor.Id, () => atendimentoItem.VendedorDescricao, () => atendimentoItem.PontoVenda.Id
                                                           , () => atendimentoItem.AtendimentoMesaPedidoId, () => atendimentoItem.IsKit, () => atendimentoItem.ProdutoPrincipalId, () => atendimentoItem.Observacao
                                                           , () => atendimentoItem.HasAdicional);
        }

        /// <summary>
        /// Recupera a lista de expressão do pedido/atendimento.
        /// </summary>
        /// <param name="atendimentoMesaPedido">Entidade de atendimento pedido mesa.</param>
        /// <returns>Expressões para a query do pedido/atendimento.</returns>
        private static IEnumerable<Expression<Func<object>>> GetAtendimentoPedidoDefaultExpressionList(AtendimentoMesaPedidoTempVW atendimentoMesaPedido)
        {
            // Same binding rule as the item list: these expressions only work against the instance
            // they were built from.
            atendimentoMesaPedido = atendimentoMesaPedido ?? new AtendimentoMesaPedidoTempVW();
            return ExpressionList.New(() => atendimentoMesaPedido.Atendimento.Id, () => atendimentoMesaPedido.Atendimento.Comanda.Id, () => atendimentoMesaPedido.Item, () => atendimentoMesaPedido.Produto.Id, () => atendimentoMesaPedido.Ean, () => atendimentoMesaPedido.Descricao
                                                             , () => atendimentoMesaPedido.PrecoUnitarioBruto, () => atendimentoMesaPedido.Quantidade, () => atendimentoMesaPedido.PrecoVenda, () => atendimentoMesaPedido.DescontoValor, () => atendimentoMesaPedido.PrecoTotalLiquido, () => atendimentoMesaPedido.DataHora
                                                             , () => atendimentoMesaPedido.Vendedor.Id, () => atendimentoMesaPedido.VendedorDescricao, () => atendimentoMesaPedido.PontoVenda.Id, () => atendimentoMesaPedido.AtendimentoMesaPedidoId, () => atendimentoMesaPedido.IsKit, () => atendimentoMesaPedido.ProdutoPrincipalId
                                                             , () => atendimentoMesaPedido.Observacao, () => atendimentoMesaPedido.HasAdicional, () => atendimentoMesaPedido.DataHoraEnvio, () => atendimentoMesaPedido.DataHoraImpressao);
        }

        /// <summary>
        /// Recupera os ids dos atendimentos na venda.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="venda">Entidade de venda.</param>
        private static IList<double> GetAtendimentoIds(IEntityManager em, VendaVO venda)
        {
            // The venda must carry both PreVendaId and Id. A missing value throws when Value is
            // read.
            double preVendaId = (double)venda.PreVendaId.Value;
            double vendaId = (double)venda.Id.Value;
            // The HashSet starts with the sale's own pre-sale, so a merged tab that is the same
            // pre-sale is not listed twice.
            HashSet<double> atendimentoIds = new HashSet<double> { preVendaId };

            AtendimentoMescladoVO atendimentoMeclado = new AtendimentoMescladoVO();
            IList<AtendimentoMescladoVO> atendimntoMesclados = GetAtendimentosMesclados(em, vendaId, ExpressionList.New(() => atendimentoMeclado.AtendimentoId));

            atendimntoMesclados.ForEach(a => atendimentoIds.Add(a.AtendimentoId));

            // The order of the returned Ids follows HashSet enumeration, not any query order.
            return atendimentoIds.ToArray();
        }

        /// <summary>
        /// Recupera os produtos dos atendimentos.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="expression">Propriedades do item.</param>
        /// <returns>Coleção de produtos de atendimentos.</returns>
        public static IList<AtendimentoItemTempVW> GetAtendimentoItens(AtendimentoTempVO atendimento, IEnumerable<Expression<Func<object>>> expression = null)
        {
            // A null tab, or one without an Id, yields an empty array instead of querying the
            // database.
            if (atendimento == null || !atendimento.Id.HasValue)
            { return new AtendimentoItemTempVW[0]; }

            return GetAtendimentoItens((double)atendimento.Id.Value, expression);
        }

        /// <summary>
        /// Recupera os produtos dos atendimentos.
        /// </summary>
        /// <param name="atendimentoId">Id de atendimento.</param>
        /// <param name="expression">Propriedades do item.</param>
        /// <returns>Coleção de produtos de atendimentos.</returns>
        public static IList<AtendimentoItemTempVW> GetAtendimentoItens(double atendimentoId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoItens(em, new double[] { atendimentoId }, expression);
            }
        }

        /// <summary>
        /// Recupera um pedido do atendimento específico.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="itemId">Id do item do pedido.</param>
        /// <param name="expression">Propriedades do pedido/atendimento.</param>
        /// <returns>Um pedido de atendimento.</returns>
        public static AtendimentoMesaPedidoTempVW GetAtendimentoPedido(double atendimentoId, double itemId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoPedido(em, atendimentoId, itemId, expression);
            }
        }

        /// <summary>
        /// Recupera um pedido do atendimento específico.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="itemId">Id do item do pedido.</param>
        /// <param name="expression">Propriedades do pedido/atendimento.</param>
        /// <returns>Um pedido de atendimento.</returns>
        public static AtendimentoMesaPedidoTempVW GetAtendimentoPedido(IEntityManager em, double atendimentoId, double itemId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            AtendimentoMesaPedidoTempVW atendimentoMesaPedido = new AtendimentoMesaPedidoTempVW();

            expression = expression ?? GetAtendimentoPedidoDefaultExpressionList(atendimentoMesaPedido);

            // Filtering by tab type keeps orders of other pre-sale types out even when the Ids
            // collide.
            DetachedCriteria criteria = DetachedCriteria.New(() => (double?)atendimentoMesaPedido.Item == itemId, () => atendimentoMesaPedido.Atendimento.Id == atendimentoId, () => (int)atendimentoMesaPedido.Atendimento.Tipo == (int)PreVendaTipoEnum.AtendimentoEmAberto);
            return EntityUtils.GetEntityByCriteria<AtendimentoMesaPedidoTempVW>(em, atendimentoMesaPedido, expression, criteria);
        }

        /// <summary>
        /// Recupera uma lista de pedidos de um atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="expression">Lista de propriedades ou campos.</param>
        /// <returns>Lista de pedidos do atendimento.</returns>
        public static IList<AtendimentoMesaPedidoTempVW> GetAtendimentoPedidos(AtendimentoTempVW atendimento, IEnumerable<Expression<Func<object>>> expression = null)
        {
            if (atendimento == null || !atendimento.Id.HasValue)
            { return new AtendimentoMesaPedidoTempVW[0]; }

            return GetAtendimentoPedidos((double)atendimento.Id.Value, expression);
        }

        /// <summary>
        /// Recupera uma lista de pedidos de um atendimento.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="expression">Lista de propriedades ou campos.</param>
        /// <returns>Lista de pedidos do atendimento.</returns>
        public static IList<AtendimentoMesaPedidoTempVW> GetAtendimentoPedidos(double atendimentoId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoPedidos(em, atendimentoId, expression);
            }
        }

        /// <summary>
        /// Recupera uma lista de pedidos de um atendimento.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="expression">Lista de propriedades ou campos.</param>
        /// <returns>Lista de pedidos do atendimento.</returns>
        public static IList<AtendimentoMesaPedidoTempVW> GetAtendimentoPedidos(IEntityManager em, double atendimentoId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            AtendimentoMesaPedidoTempVW atendimentoMesaPedido = new AtendimentoMesaPedidoTempVW();

            expression = expression ?? GetAtendimentoPedidoDefaultExpressionList(atendimentoMesaPedido);
            DetachedCriteria criteria = DetachedCriteria.New(() => atendimentoMesaPedido.Atendimento.Id == atendimentoId, () => (int)atendimentoMesaPedido.Atendimento.Tipo == (int)PreVendaTipoEnum.AtendimentoEmAberto);

            // Orders are sorted by order number and then by item, so the items of one order come
            // back together and in sequence.
            return QueryCommand.Of(em, atendimentoMesaPedido)
                               .Select(expression)
                               .Where(criteria).OrderBy(OrderBy.NewArray(() => atendimentoMesaPedido.AtendimentoMesaPedidoId, () => atendimentoMesaPedido.Item))
                               .ToArray<AtendimentoMesaPedidoTempVW>();
        }

        /// <summary>
        /// Recupera uma lista de pedidos sem finalizar, de um atendimento específico e de um vendedor específico.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="vendedorId">Id do vendedor.</param>
        /// <param name="expression">Propriedades do pedido/atendimento.</param>
        /// <returns>Lista de um pedido de atendimento.</returns>
        public static IList<AtendimentoMesaPedidoTempVW> GetAtendimentoPedidosAbertos(double atendimentoId, double vendedorId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoPedidosAbertos(em, atendimentoId, vendedorId, expression);
            }
        }

        /// <summary>
        /// Recupera uma lista de pedidos sem finalizar, de um atendimento específico e de um vendedor específico.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="vendedorId">Id do vendedor.</param>
        /// <param name="expression">Propriedades do pedido/atendimento.</param>
        /// <returns>Lista de um pedido de atendimento.</returns>
        public static IList<AtendimentoMesaPedidoTempVW> GetAtendimentoPedidosAbertos(IEntityManager em, double atendimentoId, double vendedorId, IEnumerable<Expression<Func<object>>> expression = null)
        {
            AtendimentoMesaPedidoTempVW atendimentoMesaPedido = new AtendimentoMesaPedidoTempVW();

            expression = expression ?? GetAtendimentoPedidoDefaultExpressionList(atendimentoMesaPedido);
            // An order with a null DataHoraEnvio has not been sent. Only those belonging to the
            // given salesperson are returned.
            DetachedCriteria criteria = DetachedCriteria.New(() => atendimentoMesaPedido.Vendedor.Id == vendedorId,
                                                             () => atendimentoMesaPedido.Atendimento.Id == atendimentoId,
                                                             () => (int)atendimentoMesaPedido.Atendimento.Tipo == (int)PreVendaTipoEnum.AtendimentoEmAberto,
                                                             () => atendimentoMesaPedido.DataHoraEnvio == null);

            return em.GetAllArray<AtendimentoMesaPedidoTempVW>(atendimentoMesaPedido, expression, criteria);
        }

        /// <summary>
        /// Recupera os adicionais de um atendimento.
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="atendimentoItem">Id do item de um atendimento.</param>
        /// <returns>Lista de adicionais de um atendimento.</returns>
        public static IList<AtendimentoItemAdicionalMesaTempVO> GetAtendimentoItensAdicionais(double atendimentoId, int atendimentoItem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoItemAdicionalMesaTempVO atendimentoMesaItemAdicional = new AtendimentoItemAdicionalMesaTempVO();
                // The whole add-on entity is loaded, filtered by tab and by item number.
                return em.GetAllArray<AtendimentoItemAdicionalMesaTempVO>(atendimentoMesaItemAdicional, ExpressionList.New(() => atendimentoMesaItemAdicional), DetachedCriteria.New(() => atendimentoMesaItemAdicional.AtendimentoId == atendimentoId, () => atendimentoMesaItemAdicional.Item == atendimentoItem));
            }
        }

        /// <summary>
        /// Recupera o último Id do atendimento mesclado.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="venda">Idetntidade de venda.</param>
        /// <returns>O último Id do atendimento mesclado na venda.</returns>
        private static double GetUltimoAtendimentoMescladoId(IEntityManager em, VendaVO venda)
        {
            AtendimentoMescladoTempVO atendimentoMesclado = new AtendimentoMescladoTempVO();
            // The largest Id among the merge rows already saved for this sale is returned, or zero
            // when there are none.
            return (double)EntityUtils.GetMaxValue<decimal>(em, atendimentoMesclado, () => atendimentoMesclado.Id, DetachedCriteria.New(() => atendimentoMesclado.VendaId == venda.Id));
        }

        /// <summary>
        /// Inclui os atendimendo para serem mesclados.
        /// </summary>
        /// <param name="atendimentos">Coleção de entidades de atendimentos.</param>
        /// <param name="venda">Entidade de venda em processamento.</param>
        public static IList<AtendimentoItemTempVW> IncluirAtendimentosMesclagem(IList<AtendimentoTempVW> atendimentos, VendaVO venda)
        {
            // Nothing is written when there are no tabs or the sale has no Id yet. An empty array
            // is returned instead.
            if (atendimentos == null || atendimentos.Count == 0 || venda == null || !venda.Id.HasValue)
            { return new AtendimentoItemTempVW[0]; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
				IList<AtendimentoItemTempVW> atendimentoItens;

				try
				{
					em.BeginTransaction();

					List<double> atendimentoIds = new List<double>();
					double atendimentoMescladoId = GetUltimoAtendimentoMescladoId(em, venda);

					// When the sale has no merge rows yet, the first group is numbered 1.
					// Otherwise the existing maximum is reused, so new rows join the current group
					// instead of opening a new one.
					if (atendimentoMescladoId == 0)
					{ atendimentoMescladoId++; }

					// Every tab merged in this call gets the same merge Id and is told apart by
					// AtendimentoId.
					foreach (AtendimentoTempVW atendimento in atendimentos)
					{
						AtendimentoMescladoTempVO atendimentoMesclado = new AtendimentoMescladoTempVO();

						atendimentoMesclado.Id = atendimentoMescladoId;
						atendimentoMesclado.AtendimentoId = (double)atendimento.Id.Value;
						atendimentoMesclado.VendaId = venda.Id;
						atendimentoMesclado.Comanda = atendimento.Comanda;
						atendimentoMesclado.LocalizacaoComanda = atendimento.LocalizacaoComanda;
						atendimentoMesclado.Vendedor = atendimento.Vendedor;
						atendimentoMesclado.Cliente = atendimento.Cliente;
						atendimentoMesclado.DataHora = atendimento.DataHora;
						// The merge rows are saved before the items are read, inside the same
						// transaction, so a failure while reading the items also discards these
						// rows.
						em.Save(atendimentoMesclado);

						atendimentoIds.Add((double)atendimento.Id.Value);
					}

					// The items of all the merged tabs are read in one query through the same
					// entity manager, and they are returned only after the commit succeeds.
					atendimentoItens = GetAtendimentoItens(em, atendimentoIds);

					em.CommitTransaction();
				}
				catch
				{
					em.RollbackTransaction();
					throw;
				}

				return atendimentoItens;
            }
        }

        /// <summary>
        /// Conclui a mesclagem de atendimentos.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="venda">Entidade de venda.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="comandaId">Id da comanda.</param>
        /// <returns>Informação de atendimentos mesclados para relatório.</returns>
        public static IList<AtendimentoMescladoVO> ConcluirAtendimentoMesclagem(IEntityManager em, VendaVO venda, double atendimentoId, double comandaId)
        {
            if (venda == null || !venda.Id.HasValue)
            { return new AtendimentoMescladoVO[0]; }

            double vendaId = (double)venda.Id.Value;
            List<AtendimentoMescladoVO> atendimentosMesclados = new List<AtendimentoMescladoVO>();

            AtendimentoMescladoTempVO atendimentoMescladoTemp = new AtendimentoMescladoTempVO();
            // The temporary merge rows for the sale are the source. They are copied to the
            // permanent table and then deleted.
            AtendimentoMescladoTempVO[] atendimentosMescladosTemp = em.GetAllArray<AtendimentoMescladoTempVO>(atendimentoMescladoTemp, ExpressionList.New(() => atendimentoMescladoTemp),
                                                                                                                                          DetachedCriteria.New(() => atendimentoMescladoTemp.VendaId == vendaId));
            // With no merge rows, the target tab is not added to the result either, so the caller
            // receives an empty list.
            if (!atendimentosMescladosTemp.Any())
            { return atendimentosMesclados; }

            foreach (AtendimentoMescladoTempVO atendimentoMesclado in atendimentosMescladosTemp)
            {
                AtendimentoMescladoVO atendimento = new AtendimentoMescladoVO()
                {
                    Id = atendimentoMesclado.Id,
                    AtendimentoId = atendimentoMesclado.AtendimentoId,
                    VendaId = ConvertibleUtils.ToDouble(atendimentoMesclado.VendaId),
                    Comanda = atendimentoMesclado.Comanda,
                    LocalizacaoComanda = atendimentoMesclado.LocalizacaoComanda,
                    Vendedor = atendimentoMesclado.Vendedor,
                    Cliente = atendimentoMesclado.Cliente,
                    DataHora = atendimentoMesclado.DataHora
                };

                // The permanent copy is saved before the source tab is deleted, so the report
                // still has the comanda, salesperson and client after the tab is gone.
                em.Save(atendimento);

                atendimentosMesclados.Add(atendimento);
                // Each merged tab is removed as an open tab once its contents belong to the sale.
                AtendimentoBusiness.ExcluirAtendimento(em, atendimentoMesclado.AtendimentoId, PreVendaTipoEnum.AtendimentoEmAberto);
            }

            // Exclui o atendimento mesclado
            ExcluirAtendimentoMesclado(em, vendaId);

            // The tab that received the merge is appended without a saved row. It only carries its
            // Id and a comanda loaded by Id, so it appears in the report alongside the merged
            // ones.
            atendimentosMesclados.Add(new AtendimentoMescladoVO() { AtendimentoId = atendimentoId, Comanda = EntityUtils.NewLoaded<ComandaVO>(comandaId) });

            // The output is sorted by tab Id, so the receiving tab falls into its numeric place in
            // the list.
            return atendimentosMesclados.OrderBy(a => a.AtendimentoId).ToArray();
        }

        /// <summary>
        /// Verifica se a venda contém uma comanda.
        /// </summary>
        /// <param name="venda">Entidade de venda.</param>
        /// <param name="comanda">Entidade de comanda.</param>
        public static bool ContemComandaNaVenda(VendaVO venda, ComandaVO comanda)
        {
            if (comanda == null || !comanda.Id.HasValue || venda == null || !venda.Id.HasValue)
            { return false; }

            return ContemComandaNaVenda(venda, (double)comanda.Id.Value);
        }

        /// <summary>
        /// Verifica se a venda contém uma comanda.
        /// </summary>
        /// <param name="venda">Entidade de venda.</param>
        /// <param name="comandaId">Id da comanda.</param>
        public static bool ContemComandaNaVenda(VendaVO venda, double comandaId)
        {            
            // The sale's own comanda is checked first, so the query on merged tabs runs only when
            // it does not match.
            if (venda.ComandaId == comandaId)
            { return true; }

            // The sale must not be null here: unlike the overload above, this one reads ComandaId
            // without a check.
            return ContemAtendimentoMesclados(venda, comandaId);
        }

        /// <summary>
        /// Exclui os dados dos atendimentos mesclados.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="vendaId">Id de venda.</param>
        public static void ExcluirAtendimentoMesclado(IEntityManager em, double vendaId)
        {
            AtendimentoMescladoTempVO atendimentoMesclado = new AtendimentoMescladoTempVO();
            // All temporary merge rows of the sale are deleted at once, whatever their merge Id.
            em.Delete(atendimentoMesclado, DetachedCriteria.New(() => atendimentoMesclado.VendaId == vendaId));
        }

        /// <summary>
        /// Efetua o pagamento do atendimento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="operacao">Entidade de Operação.</param>
        public static void EfetuarPagamentoAtendimento(IEntityManager em, double atendimentoId, OperacaoVO operacao)
        {
            AtendimentoPagamentoVO atendimentoPagamento = new AtendimentoPagamentoVO();

            atendimentoPagamento.AtendimentoId = atendimentoId;
            atendimentoPagamento.Operacao = operacao;

            // Each call saves a new payment row. Nothing here prevents two rows for the same tab.
            em.Save(atendimentoPagamento);
        }

        /// <summary>
        /// Recupera a entidade da tabela de pagamento de atendimentos.
        /// </summary>
        /// <param name="operacaoId">Id de entidade de operação.</param>
        /// <returns>Entidade de pagamento de atendimento.</returns>
        public static AtendimentoPagamentoVO GetPagamentoAtendimento(double operacaoId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPagamentoAtendimento(em, operacaoId);
            }
        }

        /// <summary>
        /// Recupera a entidade da tabela de pagamento de atendimentos.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="operacaoId">Id de entidade de operação.</param>
        /// <returns>Entidade de pagamento de atendimento.</returns>
        public static AtendimentoPagamentoVO GetPagamentoAtendimento(IEntityManager em, double operacaoId)
        {
            AtendimentoPagamentoVO atendimentoPagamento = new AtendimentoPagamentoVO();
            // The payment is looked up by the operation that paid it, not by the tab.
            return EntityUtils.GetEntityByCriteria<AtendimentoPagamentoVO>(em, atendimentoPagamento, ExpressionList.New(() => atendimentoPagamento), DetachedCriteria.New(() => atendimentoPagamento.Operacao.Id == operacaoId));
        }

        /// <summary>
        /// Verifica se o atendimento contém comanda.
        /// </summary>
        /// <param name="venda">Entidade de venda.</param>
        /// <param name="comandaId">Id de comanda.</param>
        /// <returns><c>true</c> se o atendimento contém comanda, senão <c>false</c>.</returns>
        public static bool ContemAtendimentoMesclados(VendaVO venda, double comandaId)
        {
            if (venda == null || !venda.Id.HasValue)
            { return false; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoMescladoTempVO atendimentoMeclado = new AtendimentoMescladoTempVO();
                // Only one row is fetched, which is enough to answer whether any merged tab of
                // this sale used the comanda.
                QueryCommand query = em.Query(atendimentoMeclado, ExpressionList.New(() => atendimentoMeclado.AtendimentoId),
                                                                  DetachedCriteria.New(() => atendimentoMeclado.VendaId == venda.Id
                                                                                          , () => atendimentoMeclado.Comanda.Id == comandaId), 0, 1);

                return query.ToArray().Any();
            }
        }

        /// <summary>
        /// Recupera a lista de Id de atendimentos mesclados.
        /// </summary>
        /// <param name="venda">Entidade de venda.</param>
        /// <returns>Lista de Id de atendimentos mesclados na venda.</returns>
        public static IList<double> GetAtendimentoMescladosIds(VendaVO venda)
        {
            if (venda == null || !venda.Id.HasValue)
            { return new double[0]; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoMescladoTempVO atendimentoMeclado = new AtendimentoMescladoTempVO();

                AtendimentoMescladoTempVO[] atendimentos = em.GetAllArray<AtendimentoMescladoTempVO>(atendimentoMeclado, ExpressionList.New(() => atendimentoMeclado.AtendimentoId),
                                                                                                                                        DetachedCriteria.New(() => atendimentoMeclado.VendaId == venda.Id));
                // Returns an empty list when nothing is merged, and an empty array when the sale
                // has no Id.
                return atendimentos.Select(a => a.AtendimentoId).ToList();
            }
        }

        /// <summary>
        /// Recupera os Id de atentimentos mesclados na venda que já foram efetuados o pagamento por meio de faturamento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="venda">Entidade de venda.</param>
        /// <returns>Lista de Id de atendimentos mesclados na venda.</returns>
        private static IList<double> GetAtendimentoFaturamentoEfetuadoPagamentoIds(IEntityManager em, VendaVO venda)
        {
            VendaPagamentoVO vendaPagamento = new VendaPagamentoVO();
            // Only sale payments that came from a tab invoice are read. Those carry an origin in
            // the form produced by FormatAtendimentoFaturamentoIdOrigemGestor.
            QueryCommand query = em.Query(vendaPagamento, ExpressionList.New(() => vendaPagamento.IdOrigemAtendimentoFaturamento),
                                                          DetachedCriteria.New(() => vendaPagamento.Venda.Id == venda.Id, () => vendaPagamento.IdOrigemAtendimentoFaturamento != null));
            double[] ids = null;
            VendaPagamentoVO[] pagamentos = query.ToArray<VendaPagamentoVO>();

            // When the sale has no such payments, the method returns null, not an empty array.
            if (pagamentos.Any())
            {
                ids = new double[pagamentos.Length];

                for (int i = 0; i < pagamentos.Length; i++)
                {
                    // The origin has the form "tabId|invoiceId", and the element at index 1 is the
                    // text after the bar. For example, "15|3" yields 3.
                    string[] formattedId = pagamentos[i].IdOrigemAtendimentoFaturamento.Split('|');
                    ids[i] = ConvertibleUtils.ToDouble(formattedId[1]);
                }
            }

            return ids;
        }

        /// <summary>
        /// Recupera o status de um atendimento.
        /// </summary>
        /// <param name="atendimentoId">Id de um atendimento.</param>
        /// <returns><c>true</c> se é entrega, senão <c>false</c>.</returns>
        public static bool IsEntrega(double atendimentoId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return IsEntrega(em, atendimentoId);
            }
        }

        /// <summary>
        /// Recupera o status de um atendimento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id de um atendimento.</param>
        /// <returns><c>true</c> se é entrega, senão <c>false</c>.</returns>
        public static bool IsEntrega(IEntityManager em, double atendimentoId)
        {
            AtendimentoTempVW atendimento = new AtendimentoTempVW();
            // Only Comanda.IsEntrega is projected, so the returned tab is good for nothing but
            // this check.
            atendimento = GetAtendimento(em, atendimentoId, ExpressionList.New(() => atendimento.Comanda.IsEntrega));

            // A missing tab, or one without a comanda, counts as not being a delivery.
            return IsEntrega(atendimento);
        }

        /// <summary>
        /// Recupera o status de um atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns><c>true</c> se é entrega, senão <c>false</c>.</returns>
        public static bool IsEntrega(AtendimentoTempVO atendimento)
        {
            return IsEntrega(atendimento?.Comanda);
        }

        /// <summary>
        /// Recupera o status de uma comanda.
        /// </summary>
        /// <param name="comanda">Entidade de comanda.</param>
        /// <returns><c>true</c> se é entrega, senão <c>false</c>.</returns>
        public static bool IsEntrega(ComandaVO comanda)
        {
            // A null comanda, or a null flag, counts as not being a delivery.
            return comanda?.IsEntrega ?? false;
        }

        /// <summary>
        /// Recupera menos algumas propriedades de <see cref="AtendimentoFaturamentoTempVO"/>, dos atendimentos faturados de uma venda.
        /// </summary>
        /// <param name="venda">Entidade de venda.</param>
        /// <returns>Atendimentos faturados na venda.</returns>
        public static IList<AtendimentoFaturamentoTempVO> GetAtendimentoFaturamentos(VendaVO venda, IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetAtendimentoFaturamentos(em, venda, expressionsUsed);
            }
        }

        /// <summary>
        /// Recupera o valor total dos faturamentos do atendimento.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns>Valor total dos faturamentos do atendimento.</returns>
        public static decimal GetAtendimentoFaturamentoValorTotal(AtendimentoTempVO atendimento)
        {
            // The tab itself must not be null. Without a comanda the delivery status cannot be
            // read, so zero is returned without querying.
            if (atendimento.Comanda == null)
            { return decimal.Zero; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoFaturamentoTempVO atendimentoFaturamento = new AtendimentoFaturamentoTempVO();
                // Delivery tabs sum their unconfirmed invoices. All other tabs sum only confirmed
                // ones.
                bool isConfirmado = !IsEntrega(atendimento);

                // Matching on both the Id and the type keeps records of other pre-sale types with
                // the same Id out of the sum.
                DetachedCriteria criteria = DetachedCriteria.New(() => atendimentoFaturamento.Atendimento.Id == atendimento.Id
                                                                     , () => ((int)atendimentoFaturamento.Atendimento.Tipo) == (int)atendimento.Tipo
                                                                     , () => atendimentoFaturamento.IsConfirmado == isConfirmado);

                return EntityUtils.GetSumValue<decimal>(em, atendimentoFaturamento, () => atendimentoFaturamento.Valor, criteria);
            }
        }

        /// <summary>
        /// Recupera o valor total dos faturamentos de um atendimento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="venda">Entidade de venda.</param>
        public static decimal GetAtendimentoFaturamentoValorTotal(IEntityManager em, VendaVO venda)
        {
            AtendimentoFaturamentoTempVO atendimentoFaturamento = new AtendimentoFaturamentoTempVO();
            IList<AtendimentoFaturamentoTempVO> atendimentoFaturamentos = GetAtendimentoFaturamentos(em, venda, ExpressionList.New(() => atendimentoFaturamento.Valor));

            // Only the Valor column is loaded, and the totals are summed in memory. With no
            // invoices the result is zero.
            return atendimentoFaturamentos.Sum(x => x.Valor);
        }

        /// <summary>
        /// Recupera a lista de atendimentos que foram mesclados para originar uma venda.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="vendaId">Id da venda.</param>
        /// <param name="expressions">Expressões adicionais da consulta.</param>
        /// <returns>Lista de atendimentos que foram mesclados para originar uma venda.</returns>
        public static IList<AtendimentoMescladoVO> GetAtendimentosMesclados(IEntityManager em, double vendaId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            AtendimentoMescladoVO atendimentoMeclado = new AtendimentoMescladoVO();
            // By default the whole merge row is loaded together with its comanda, salesperson and
            // client.
            expressions = expressions ?? ExpressionList.New(() => atendimentoMeclado, () => atendimentoMeclado.Comanda, () => atendimentoMeclado.Vendedor, () => atendimentoMeclado.Cliente);
            return em.GetAllArray<AtendimentoMescladoVO>(atendimentoMeclado, expressions, DetachedCriteria.New(() => atendimentoMeclado.VendaId == vendaId));
        }

        /// <summary>
        /// Recupera o último pedido do atendimento que não finalizou o envio.
        /// <para>Estas validações não se aplicam quando atendimentoVendaId if NULL.</para>
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="expressions">Propriedades da entidade do pedido.</param>
        /// <returns>
        /// Retorna um pedido de atendimento e se o pedido contem itens.
        /// <para>Tuple (AtendimentoPedito, possuiItensNaComanda)</para>
        /// </returns>
        public static (AtendimentoMesaPedidoTempVO, bool) GetUltimoAtendimentoPedidoAberto(AtendimentoTempVO atendimento, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            return GetUltimoAtendimentoPedidoAberto(atendimento, atendimento?.Vendedor, expressions);
        }

        /// <summary>
        /// Recupera o último pedido do atendimento que não finalizou o envio.
        /// <para>Estas validações não se aplicam quando atendimentoVendaId if NULL.</para>
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <param name="vendedor">Entidade de vendedor logado.</param>
        /// <param name="expressions">Propriedades da entidade do pedido.</param>
        /// <returns>
        /// Retorna um pedido de atendimento e se o pedido contem itens.
        /// <para>Tuple (AtendimentoPedito, possuiItensNaComanda)</para>
        /// </returns>
        public static (AtendimentoMesaPedidoTempVO, bool) GetUltimoAtendimentoPedidoAberto(AtendimentoTempVO atendimento, VendedorVO vendedor, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            // With no salesperson there is nothing to look up, so (null, false) is returned. The
            // first overload passes the tab's own salesperson.
            if (atendimento == null || !atendimento.Id.HasValue || vendedor == null)
            { return (null, false); }

            return GetUltimoAtendimentoPedidoAberto((double)atendimento.Id.Value, vendedor.Id, expressions);
        }

        /// <summary>
        /// Recupera o último pedido do atendimento que não finalizou o envio.
        /// <para>Estas validações não se aplicam quando atendimentoVendaId if NULL.</para>
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="vendedorId">Id do vendedor.</param>
        /// <param name="expressions">Propriedades da entidade do pedido.</param>
        /// <returns>
        /// Retorna um pedido de atendimento e se o pedido contem itens.
        /// <para>Tuple (AtendimentoPedito, possuiItensNaComanda)</para>
        /// </returns>
        public static (AtendimentoMesaPedidoTempVO, bool) GetUltimoAtendimentoPedidoAberto(double atendimentoId, double vendedorId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoMesaPedidoTempVO atendimentoPedido = new AtendimentoMesaPedidoTempVO();

                expressions = expressions ?? ExpressionList.New(() => atendimentoPedido.Id,
                                                                () => atendimentoPedido.AtendimentoId,
                                                                () => atendimentoPedido.VendedorId);

                // The criteria use the raw order columns, so unlike the view queries this one does
                // not filter by tab type.
                QueryCommand query = QueryCommand.Of(em, atendimentoPedido)
                                                 .Select(expressions)
                                                 .Where(DetachedCriteria.New(() => atendimentoPedido.AtendimentoId == atendimentoId,
                                                                             () => atendimentoPedido.VendedorId == vendedorId,
                                                                             () => atendimentoPedido.DataHoraEnvio == null))
                                                 .OrderBy(OrderByDesc.New(() => atendimentoPedido.Id))
                                                 .Max(1);

                atendimentoPedido = query.ToArray<AtendimentoMesaPedidoTempVO>().FirstOrDefault();

                // The flag is true only when the order already has items, so an empty order found
                // here still returns false.
                bool possuiItensNaComanda = false;
                if (atendimentoPedido != null)
                {
                    possuiItensNaComanda = GetAtendimentoItemCount(em, atendimentoId, atendimentoPedido.Id) > 0;
                }

                return (atendimentoPedido, possuiItensNaComanda);
            }            
        }

        /// <summary>
        /// Recupera o último pedido do atendimento que não finalizou o envio. Formato usado para exibição em tela.
        /// <para>Estas validações não se aplicam quando atendimentoVendaId if NULL.</para>
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns>Retorna o pedido de atendimento.</returns>
        public static AtendimentoMesaPedidoTempVW GetUltimoAtendimentoPedido(AtendimentoTempVO atendimento, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            if (atendimento == null || !atendimento.Id.HasValue)
            { return null; }

            return GetUltimoAtendimentoPedido((double)atendimento.Id.Value, expressions);
        }

        /// <summary>
        /// Recupera o último pedido do atendimento que não finalizou o envio. Formato usado para exibição em tela.
        /// <para>Estas validações não se aplicam quando atendimentoVendaId if NULL.</para>
        /// </summary>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <returns>Retorna o pedido de atendimento.</returns>
        public static AtendimentoMesaPedidoTempVW GetUltimoAtendimentoPedido(double atendimentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                AtendimentoMesaPedidoTempVW atendimentoMesaPedido = new AtendimentoMesaPedidoTempVW();

                expressions = expressions ?? ExpressionList.New(() => atendimentoMesaPedido.Atendimento.Id,
                                                                 () => atendimentoMesaPedido.AtendimentoMesaPedidoId, () => atendimentoMesaPedido.DataHora, () => atendimentoMesaPedido.DataHoraEnvio,
                                                                 () => atendimentoMesaPedido.Vendedor.Id, () => atendimentoMesaPedido.VendedorDescricao);

                // The search covers every order of the tab, sent or not, and returns a single row
                // ordered by send date, most recent first.
                QueryCommand query = QueryCommand.Of(em, atendimentoMesaPedido)
                                                 .Select(expressions)
                                                 .Where(DetachedCriteria.New(() => atendimentoMesaPedido.Atendimento.Id == atendimentoId))
                                                 .OrderBy(OrderByDesc.New(() => atendimentoMesaPedido.DataHoraEnvio))
                                                 .Max(1);

                return query.ToArray<AtendimentoMesaPedidoTempVW>().FirstOrDefault();
            }            
        }

        /// <summary>
        /// Recupera um pedido de atendimento que não finalizou o envio. Formato usado para exibição em tela.
        /// </summary>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns>
        /// Retorna o primeiro pedido de atendimento e se o pedido contem itens.
        /// <para>Tuple (AtendimentoPedito, possuiItensNaComanda)</para>
        /// </returns>
        public static (bool, AtendimentoMesaPedidoTempVO) ContemAtendimentoPedidoNaoEnviado(AtendimentoTempVW atendimento)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemAtendimentoPedidoNaoEnviado(em, atendimento);
            }
        }

        /// <summary>
        /// Recupera um pedido de atendimento que não finalizou o envio. Formato usado para exibição em tela.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimento">Entidade de atendimento.</param>
        /// <returns>
        /// Retorna o primeiro pedido de atendimento e se o pedido contem itens.
        /// <para>Tuple (AtendimentoPedito, possuiItensNaComanda)</para>
        /// </returns>
        public static (bool, AtendimentoMesaPedidoTempVO) ContemAtendimentoPedidoNaoEnviado(IEntityManager em, AtendimentoTempVW atendimento)
        {
            AtendimentoMesaPedidoTempVO atendimentoPedido = new AtendimentoMesaPedidoTempVO();

            // Any one unsent order of the tab is taken, whoever created it. No ordering is
            // applied, so which order comes back is not defined.
            QueryCommand query = QueryCommand.Of(em, atendimentoPedido)
                                             .Select(() => atendimentoPedido.Id,
                                                     () => atendimentoPedido.AtendimentoId,
                                                     () => atendimentoPedido.VendedorId)
                                             .Where(DetachedCriteria.New(() => atendimentoPedido.AtendimentoId == atendimento.Id,
                                                                         () => atendimentoPedido.DataHoraEnvio == null))
                                             .Max(1);

            atendimentoPedido = query.ToArray<AtendimentoMesaPedidoTempVO>().FirstOrDefault();

            // An order with no items does not count as pending. Both the no-order and the
            // empty-order cases return (false, null).
            if (atendimentoPedido == null)
            {
                return (false, null);
            }

            // The tab must carry an Id here, because Value is read without a check.
            int quantidade = GetAtendimentoItemCount(em, (double)atendimento.Id.Value, atendimentoPedido.Id);

            if (quantidade > 0)
            {
                return (true, atendimentoPedido);
            }

            return (false, null);
        }

        /// <summary>
        /// Recupera a quantidade de itens de um pedido.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="atendimentoPedidoId">Id do atendimento pedido.</param>
        /// <returns>Quantidade de itens do pedido.</returns>
        private static int GetAtendimentoItemCount(IEntityManager em, double atendimentoId, double atendimentoPedidoId)
        {
            AtendimentoItemTempVO atendimentoItemTemp = new AtendimentoItemTempVO();
            // Items are counted by the order number they were added under, within the given tab.
            return EntityUtils.GetCountValue(em, atendimentoItemTemp, DetachedCriteria.New(() => atendimentoItemTemp.Atendimento.Id == atendimentoId,
                                                                                            () => atendimentoItemTemp.AtendimentoMesaPedidoId == atendimentoPedidoId));
        }

        /// <summary>
        /// Verifica se item do atendimento possui um grupo obrigatório definido.
        /// </summary>
        /// <param name="grupoId">Id do grupo de produtos opcional.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="grupo">Grupo de produtos opcional.</param>
        /// <returns><c>true</c> se o atendimento possui os levels necessários, senão <c>false</c>.</returns>
        public static bool ComteItemComGrupoObrigatorioAtendimento(double? grupoId, double atendimentoId, out ProdutoGrupoVO grupo)
        {
            grupo = null;

            // A null group means no group is required, so the check passes.
            if (!grupoId.HasValue)
            { return true; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return ContemItemComGrupoObrigatorioAtendimento(em, grupoId, atendimentoId, out grupo);
            }
        }

        /// <summary>
        /// Verifica se item do atendimento possui um grupo obrigatório definido.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="grupoId">Id do grupo de produtos opcional.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="grupo">Grupo de produtos opcional.</param>
        /// <returns><c>true</c> se o atendimento possui os levels necessários, senão <c>false</c>.</returns>
        public static bool ContemItemComGrupoObrigatorioAtendimento(IEntityManager em, double? grupoId, double atendimentoId, out ProdutoGrupoVO grupo)
        {
            grupo = null;

            if (!grupoId.HasValue)
            { return true; }

            grupo = ProdutoGrupoBusiness.GetGrupoById(em, (double)grupoId.Value);

            // A group Id that does not resolve to a group is treated as an error, not as "not
            // required".
            if (grupo == null)
            { throw new InvalidOperationException(string.Format("Grupo '{0}' inválido.", grupoId)); }

            AtendimentoItemTempVO atendimentoItem = new AtendimentoItemTempVO();
            // Only the product group of each item is loaded. A tab with no items never satisfies a
            // required group.
            AtendimentoItemTempVO[] atendimentoItens = em.GetAllArray<AtendimentoItemTempVO>(atendimentoItem, ExpressionList.New(() => atendimentoItem.Produto.GrupoId), DetachedCriteria.New(() => atendimentoItem.Atendimento.Id == atendimentoId));

            if (atendimentoItens.Length == 0)
            { return false; }

            return atendimentoItens.Any(item => item.Produto.GrupoId == grupoId);
        }

        /// <summary>
        /// Verifica se item do atendimento possui um grupo obrigatório definido.
        /// </summary>
        /// <param name="grupoId">Id do grupo de produtos opcional.</param>
        /// <param name="atendimento">Entidade de atendimento.</param>
        public static void ChecarSeExisteItemComGrupoObrigatorioAtendimento(double? grupoId, AtendimentoTempVO atendimento)
        {
            // Without a group or a tab Id there is nothing to require, and the check is silently
            // skipped.
            if (grupoId.HasValue && atendimento?.Id != null)
            {
                ChecarSeExisteItemComGrupoObrigatorioAtendimento(grupoId, (double)atendimento.Id.Value);
            }
        }

        /// <summary>
        /// Verifica se item do atendimento possui um grupo obrigatório definido.
        /// </summary>
        /// <param name="grupoId">Id do grupo de produtos opcional.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        public static void ChecarSeExisteItemComGrupoObrigatorioAtendimento(double? grupoId, double atendimentoId)
        {
            ChecarSeExisteItemComGrupoObrigatorioAtendimento(grupoId, new double[] { atendimentoId });
        }

        /// <summary>
        /// Verifica se item do atendimento possui um grupo obrigatório definido.
        /// </summary>
        /// <param name="grupoId">Id do grupo de produtos opcional.</param>
        /// <param name="atendimentoIds">Lista de Id de atendimentos.</param>
        public static void ChecarSeExisteItemComGrupoObrigatorioAtendimento(double? grupoId, IList<double> atendimentoIds)
        {
            if (!grupoId.HasValue)
            { return; }

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                // The tabs are checked in the given order, and the first one that fails stops the
                // rest by throwing.
                foreach (var atendimentoId in atendimentoIds)
                {
                    bool contem = ContemItemComGrupoObrigatorioAtendimento(em, grupoId, atendimentoId, out ProdutoGrupoVO grupo);

                    if (!contem)
                    {
                        AtendimentoTempVW atendimento = new AtendimentoTempVW();
                        // The tab is reloaded only to name its comanda in the message, which
                        // happens only on failure.
                        atendimento = GetAtendimento(em, atendimentoId, ExpressionList.New(() => atendimento.Comanda.Id));

                        // The grupo out value is never null at this point, because
                        // ContemItemComGrupoObrigatorioAtendimento either returns it or throws for
                        // an unknown group.
                        throw new InvalidOperationException(string.Format("É necessário incluir um produto vinculado ao grupo '{0}' ({1}) na comanda '{2}'.", grupo.Id, grupo.DefaultText, atendimento.Comanda.Id));
                    }
                }
            }
        }

        /// <summary>
        /// Recupera os adicionais de um atendimento.
        /// </summary>
        /// <param name="em">Entity Manager do banco de dados.</param>
        /// <param name="atendimentoId">Id do atendimento.</param>
        /// <param name="atendimentoItem">Id do item de um atendimento.</param>
        /// <returns>Lista de adicionais de um atendimento.</returns>
        public static IList<AtendimentoItemAdicionalMesaTempVO> GetAtendimentoItemAdicionais(IEntityManager em, double atendimentoId, int atendimentoItem)
        {
            AtendimentoItemAdicionalMesaTempVO atendimentoItemAdicionalVO = new AtendimentoItemAdicionalMesaTempVO();
            return em.GetAllArray(atendimentoItemAdicionalVO, DetachedCriteria.New(() => atendimentoItemAdicionalVO.AtendimentoId == atendimentoId, () => atendimentoItemAdicionalVO.Item == atendimentoItem));
        }

        /// <summary>
        /// Recupera a formatação para o Id de origem no Atendimento por faturamento.
        /// </summary>
        /// <param name="atendimentoFaturamento">Entidade de <see cref="AtendimentoFaturamentoTempVO"/>.</param>
        /// <returns>Uma formatação no padrão: IdAtendimento|IdAtendimentoFaturamento.</returns>
        internal static string FormatAtendimentoFaturamentoIdOrigemGestor(AtendimentoFaturamentoTempVO atendimentoFaturamento)
        {
            // The origin is produced only for invoices of open tabs. For any other type null is
            // returned, and such payments then stay out of the lookup that reads these origins.
            if (atendimentoFaturamento == null || atendimentoFaturamento.Atendimento == null || atendimentoFaturamento.Atendimento.Tipo != PreVendaTipoEnum.AtendimentoEmAberto)
            { return null; }

            // The "{0:0}" format writes the Ids without decimals. For example, tab 15 and invoice
            // 3 give "15|3", which is the form split again by
            // GetAtendimentoFaturamentoEfetuadoPagamentoIds.
            return string.Format("{0:0}|{1:0}", atendimentoFaturamento.Atendimento.Id, atendimentoFaturamento.Id);
        }

        /// <summary>
        /// Recupera a informação da comanda.
        /// </summary>
        /// <param name="comanda">Entidade de comanda.</param>
        /// <returns>Informação da comanda.</returns>
        public static string GetComandaInfo(ComandaVO comanda)
        {
            // The comanda must not be null. The text has the form 'Id' (description).
            return string.Format("'{0}' ({1})", comanda.Id, comanda.DefaultText);
        }

        /// <summary>
        /// Recupera a informação do vendedor.
        /// </summary>
        /// <param name="vendedor">Entidade de vendedor.</param>
        /// <returns>Informação do vendedor.</returns>
        public static string GetVendedorInfo(VendedorVO vendedor)
        {
            return string.Format("'{0}' ({1})", vendedor.Id, vendedor.DefaultText);
        }

        /// <summary>
        /// Recupera a informação de comanda contém pedido não finalizado.
        /// </summary>
        /// <param name="comanda">>Entidade de comanda.</param>
        /// <param name="vendedor">>Entidade de vendedor.</param>
        /// <param name="atendimentoPedidoNaoEnviado">>Entidade de pedido.</param>
        /// <returns>Informação de comanda contém pedido não finalizado.</returns>
        public static string GetComandaContemPedidoNaoEnviadoInfo(ComandaVO comanda, VendedorVO vendedor, AtendimentoMesaPedidoTempVO atendimentoPedidoNaoEnviado)
        {
            // The order must not be null. ValidarAtendimento calls this only after a pending order
            // was found.
            return string.Format("Comanda {0} contém pedido ({1}) não enviado do vendedor {2}.", GetComandaInfo(comanda), atendimentoPedidoNaoEnviado.Id, GetVendedorInfo(vendedor));
        }
    }
}

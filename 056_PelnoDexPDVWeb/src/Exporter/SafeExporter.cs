/*
 * Serves restaurant table and delivery service data for one company from the Safe back-office
 * database to the point-of-sale web layer, by overriding Exporter calls. Each method that returns
 * a WsResult opens an entity manager for the given empresaId in a using block, reads view rows
 * through criteria and expression lists, and packs the outcome into a WsResult. Any exception is
 * turned into the result of ResultComErro rather than thrown. The two map methods first check the
 * Restaurante module release and skip the query when it is blocked. The gourmet detail methods
 * collect QueryCommand objects per atendimento and pass them, with the still-open manager, to
 * CompressDataSet.
 */
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using Safe.Data.Utils;
using Safe.Domain.Entities.Cadastro.Atendimento;
using Safe.Domain.Entities.Cadastro.Cliente;
using Safe.Domain.Entities.Operacao.Atendimento;
using Safe.Domain.Entities.Operacao.Venda;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Exporter
{
    /// <summary>
    /// Exporter backed by the Safe database: every query goes through an entity manager from
    /// SafeEntityUtils, and release checks and atendimento lookups are delegated to
    /// SafeIntegratorBusiness.
    /// </summary>
    public class SafeExporter : Exporter
    {
        /// <summary>
        /// Returns the runtime type name, so a subclass reports its own name rather than
        /// SafeExporter.
        /// </summary>
        public override string ToString()
        {
            return GetType().Name;
        }

        /// <summary>
        /// Lists non-delivery atendimentos for the table map, projected to the columns the map
        /// shows, with an optional text or numeric search narrowed by the two flags.
        /// </summary>
        public override WsResult GetAtendimentosGourmetMapa(int empresaId, string filtro, bool isSomenteComanda, bool isSomenteLocalizacao)
        {
            var wsResult = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // ConfigureWsResult returns the object that is used from here on, so the
                    // blocked flag and the data fields below all land on that returned instance.
                    wsResult = ChecarLiberacaoSafe(em, "Restaurante").ConfigureWsResult(wsResult);

                    // When the Restaurante module is blocked, no query runs and the result goes
                    // back with no data.
                    if (!wsResult.IsBloqueado)
                    {
                        // This blank instance is only a target for the lambdas below, which name
                        // its members to build criteria and projections.
                        var atendimentoGourmetMapa = new PdvAtendimentoMesaMapaVW();

                        // The base restriction keeps table service only; delivery rows go through
                        // GetAtendimentosDeliveryMapa instead.
                        var criteria = DetachedCriteria.New(() => atendimentoGourmetMapa.IsEntrega == false);

                        // A null filtro adds no search, so every non-delivery atendimento is
                        // returned.
                        if (filtro != null)
                        {
                            // The disjunction ORs the alternatives together, and it is then ANDed
                            // onto the base restriction at the end of this block.
                            var paginado = Restrictions.Disjunction();

                            // Text prefix matches apply only to a free search, not when the search
                            // is restricted to ticket cards or to locations.
                            if (!isSomenteComanda && !isSomenteLocalizacao)
                            {
                                paginado.Add(() => atendimentoGourmetMapa.ClienteNome.IsLike(filtro, MatchMode.Start));
                                paginado.Add(() => atendimentoGourmetMapa.Comprador.IsLike(filtro, MatchMode.Start));
                                paginado.Add(() => atendimentoGourmetMapa.ClienteCpfCnpj.IsLike(filtro, MatchMode.Start));
                                paginado.Add(() => atendimentoGourmetMapa.ClienteRgIe.IsLike(filtro, MatchMode.Start));
                                paginado.Add(() => atendimentoGourmetMapa.ClienteFone.IsLike(filtro, MatchMode.Start));
                            }

                            // Numeric filters are added only when filtro parses as a number; for
                            // example "12" with no flags matches names or documents starting with
                            // "12" as well as atendimento Id 12 or ClienteId 12.
                            if (double.TryParse(filtro, out double id))
                            {
                                // With isSomenteComanda the number is compared with the ticket
                                // card id instead of the atendimento or client ids.
                                if (isSomenteComanda)
                                {
                                    paginado.Add(() => atendimentoGourmetMapa.ComandaId == id);
                                }

                                if (isSomenteLocalizacao)
                                {
                                    // The cast lets the number be compared with a nullable
                                    // location id.
                                    paginado.Add(() => atendimentoGourmetMapa.LocalizacaoComandaId == (double?)id);
                                }

                                // With both flags false, the number can match either the
                                // atendimento itself or its client.
                                if (!isSomenteComanda && !isSomenteLocalizacao)
                                {
                                    paginado.Add(() => atendimentoGourmetMapa.Id == id);
                                    paginado.Add(() => atendimentoGourmetMapa.ClienteId == id);
                                }
                            }

                            // Appending to the conjunction makes the match required in addition to
                            // IsEntrega being false.
                            criteria.Conjunction.Add(paginado);
                        }

                        // The same expression list drives both the select and the serializer, so
                        // the serialized fields line up with the queried columns.
                        var expressionList = ExpressionList.New(
                            () => atendimentoGourmetMapa.Id,
                            () => atendimentoGourmetMapa.ComandaId,
                            () => atendimentoGourmetMapa.ComandaDescricao,
                            () => atendimentoGourmetMapa.LocalizacaoComandaId,
                            () => atendimentoGourmetMapa.LocalizacaoComandaDescricao,
                            () => atendimentoGourmetMapa.VendedorId,
                            () => atendimentoGourmetMapa.VendedorNome,
                            () => atendimentoGourmetMapa.ClienteId,
                            () => atendimentoGourmetMapa.ClienteNome,
                            () => atendimentoGourmetMapa.ValorTotal,
                            () => atendimentoGourmetMapa.ValorTotalFaturamento,
                            () => atendimentoGourmetMapa.Comprador);

                        // Only the projected columns are filled on the returned entities.
                        var atendimentos = em.GetAllArray(atendimentoGourmetMapa, expressionList, criteria);

                        var resultGetAtendimentosMesaMapa = DynamicSerializer.EntitySerializeList(atendimentos, expressionList);

                        wsResult.Result = Compress(resultGetAtendimentosMesaMapa);

                        // Count is the number of rows found, not the size of the compressed
                        // payload.
                        wsResult.Count = atendimentos.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch covers the manager, the release check and the query alike, so any
                // failure returns an error result named after this method.
                return ResultComErro(nameof(GetAtendimentosGourmetMapa), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Lists delivery atendimentos for the delivery map, optionally only those already assigned
        /// to a courier, with a name, phone or number search.
        /// </summary>
        public override WsResult GetAtendimentosDeliveryMapa(int empresaId, string filtro, bool isSomenteSaiuEntrega)
        {
            var wsResult = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    wsResult = ChecarLiberacaoSafe(em, "Restaurante").ConfigureWsResult(wsResult);

                    if (!wsResult.IsBloqueado)
                    {
                        var atendimentoEntregaMapa = new PdvAtendimentoMesaMapaVW();

                        // Same view as the table map, but restricted to delivery rows.
                        var criteria = DetachedCriteria.New(() => atendimentoEntregaMapa.IsEntrega == true);

                        if (isSomenteSaiuEntrega)
                        {
                            // A non-null EntregadorId is the code's test for the order having gone
                            // out for delivery.
                            criteria.Add(() => atendimentoEntregaMapa.EntregadorId != null);
                        }

                        if (filtro != null)
                        {
                            var paginado = Restrictions.Disjunction();

                            paginado.Add(() => atendimentoEntregaMapa.ClienteNome.IsLike(filtro, MatchMode.Start));
                            // The phone matches anywhere in the number, while the name only
                            // matches as a prefix.
                            paginado.Add(() => atendimentoEntregaMapa.ClienteFone.IsLike(filtro, MatchMode.Anywhere));

                            // A numeric filter also matches the ticket card id or the atendimento
                            // id; for example "7" finds atendimento 7 and any atendimento on
                            // ticket card 7.
                            if (double.TryParse(filtro, out double id))
                            {
                                paginado.Add(() => atendimentoEntregaMapa.ComandaId == id);
                                paginado.Add(() => atendimentoEntregaMapa.Id == id);
                            }

                            // The search is ANDed with the delivery restriction and with the
                            // courier restriction when present.
                            criteria.Conjunction.Add(paginado);
                        }

                        var expressionList = ExpressionList.New(
                            () => atendimentoEntregaMapa.Id,
                            () => atendimentoEntregaMapa.ComandaId,
                            () => atendimentoEntregaMapa.ComandaDescricao,
                            () => atendimentoEntregaMapa.ClienteId,
                            () => atendimentoEntregaMapa.ClienteNome,
                            () => atendimentoEntregaMapa.ValorTotal,
                            () => atendimentoEntregaMapa.EntregadorId);

                        // EntregadorId is projected so the client can tell which rows are already
                        // out for delivery.
                        var atendimentos = em.GetAllArray(atendimentoEntregaMapa, expressionList, criteria);

                        var resultGetAtendimentosEntregaMapa = DynamicSerializer.EntitySerializeList(atendimentos, expressionList);

                        wsResult.Result = Compress(resultGetAtendimentosEntregaMapa);

                        wsResult.Count = atendimentos.Length;
                    }
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAtendimentosDeliveryMapa), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Exports a header-only view of every open table atendimento, with no Restaurante release
        /// check.
        /// </summary>
        public override WsResult GetAllAtendimentosGourmet(int empresaId)
        {
            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    var atendimentoMesa = new PdvAtendimentoMesaVW();

                    // A null comandaIds asks for atendimentos without filtering by ticket card;
                    // only Id, ComandaId and ClienteId are loaded because the query builder needs
                    // just those.
                    var atendimentos = SafeIntegratorBusiness.GetAtendimentosMesaVW(em,
                        comandaIds: null,
                        expressions: ExpressionList.New(() => atendimentoMesa.Id, () => atendimentoMesa.ComandaId, () => atendimentoMesa.ClienteId));

                    // Passing true keeps only the atendimento row per id, leaving out ticket card,
                    // client, payments, items and orders.
                    var querys = GetAtendimentoGourmetQueryDict(em, atendimentos, true);

                    // The call stays inside the using block because the manager is handed over
                    // with the queries and is disposed when the block exits.
                    return CompressDataSet(em, querys);
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAllAtendimentosGourmet), ex);
            }
        }

        /// <summary>
        /// Exports the full detail of one table atendimento: its ticket card, client, header,
        /// payments, installments, items and orders.
        /// </summary>
        public override WsResult GetAtendimentoGourmet(int empresaId, double atendimentoId)
        {
            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    var atendimentoMesa = new PdvAtendimentoMesaVW();

                    var atendimentoVW = SafeIntegratorBusiness.GetAtendimentoMesaVW(em,
                        id: atendimentoId,
                        expressions: ExpressionList.New(() => atendimentoMesa.Id, () => atendimentoMesa.ComandaId, () => atendimentoMesa.ClienteId));

                    // An unknown id throws, and the catch below turns that message into the error
                    // result.
                    if (atendimentoVW == null)
                    {
                        throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
                    }

                    // A single-element array reuses the same builder as the multi-atendimento
                    // calls, so the keys still carry the atendimento id.
                    var querys = GetAtendimentoGourmetQueryDict(em, new PdvAtendimentoMesaVW[] { atendimentoVW });

                    return CompressDataSet(em, querys);
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAtendimentoGourmet), ex);
            }
        }

        /// <summary>
        /// Exports full details of the atendimentos on the given ticket cards, or just the ticket
        /// card rows when none of them has an atendimento.
        /// </summary>
        public override WsResult GetAtendimentosGourmetPorComandas(int empresaId, double[] comandaIds)
        {
            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    var atendimentoMesa = new PdvAtendimentoMesaVW();

                    var atendimentos = SafeIntegratorBusiness.GetAtendimentosMesaVW(em,
                        comandaIds: comandaIds,
                        expressions: ExpressionList.New(() => atendimentoMesa.Id, () => atendimentoMesa.ComandaId, () => atendimentoMesa.ClienteId));

                    // With no open atendimento, the client still gets the ticket card rows
                    // themselves, in list form rather than keyed by atendimento.
                    if (atendimentos.Count == 0)
                    {
                        return CompressDataSet(em, GetComandaQueryList(em, comandaIds));
                    }

                    return CompressDataSet(em, GetAtendimentoGourmetQueryDict(em, atendimentos));
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAtendimentosGourmetPorComandas), ex);
            }
        }

        /// <summary>
        /// Builds the delivery customer identification of one atendimento from its sale consumer
        /// record and returns it as a single compressed object.
        /// </summary>
        public override WsResult GetAtendimentoIdentificacaoConsumidorDelivery(int empresaId, double atendimentoId)
        {
            var wsResult = new WsResult();

            try
            {
                using (var em = SafeEntityUtils.CreateEntityManager(empresaId))
                {
                    // The blank instance lets the lambdas name members; the variable is then
                    // overwritten by the loaded row, or by null when the id is not found.
                    var atendimentoMesa = new PdvAtendimentoMesaVW();
                    atendimentoMesa = SafeIntegratorBusiness.GetAtendimentoMesaVW(em,
                        id: atendimentoId,
                        expressions: ExpressionList.New(() => atendimentoMesa.Id, () => atendimentoMesa.ComandaId, () => atendimentoMesa.ClienteId, () => atendimentoMesa.Observacoes));

                    if (atendimentoMesa == null)
                    {
                        throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
                    }

                    // The same pattern as above: a blank instance for the expression lambdas, then
                    // replaced by the row whose Venda equals the atendimento id.
                    var identificaConsumidorSafe = new VendaEcfVO();
                    identificaConsumidorSafe = em.GetEntityByCriteria(identificaConsumidorSafe,
                        ExpressionList.New(() => identificaConsumidorSafe.NomeRazao, () => identificaConsumidorSafe.CpfCnpj, () => identificaConsumidorSafe.Endereco, () => identificaConsumidorSafe.Bairro, () => identificaConsumidorSafe.Perimetro, () => identificaConsumidorSafe.Numero, () => identificaConsumidorSafe.CEP, () => identificaConsumidorSafe.UF, () => identificaConsumidorSafe.Fone, () => identificaConsumidorSafe.Email, () => identificaConsumidorSafe.IBGECidade),
                        DetachedCriteria.New(() => identificaConsumidorSafe.Venda == atendimentoId)
                    );

                    // An atendimento without a consumer record is an error here, not an empty
                    // result.
                    if (identificaConsumidorSafe == null)
                    {
                        throw new InvalidOperationException($"Atendimento '{atendimentoId}' não contém identificação de consumidor no Sistema Gestor.");
                    }

                    // Client and observations come from the atendimento row and the rest from the
                    // consumer record; Perimetro goes into Complemento, IBGECidade into
                    // MunicipioId, and the address is always marked as the default one.
                    var atendimentoConsumidor = new AtendimentoIdentificaConsumidorDelivery
                    {
                        ClienteId = atendimentoMesa.ClienteId,
                        CpfCnpj = identificaConsumidorSafe.CpfCnpj,
                        NomeRazao = identificaConsumidorSafe.NomeRazao,
                        Endereco = identificaConsumidorSafe.Endereco,
                        Numero = identificaConsumidorSafe.Numero,
                        Bairro = identificaConsumidorSafe.Bairro,
                        Complemento = identificaConsumidorSafe.Perimetro,
                        Cep = identificaConsumidorSafe.CEP,
                        MunicipioId = identificaConsumidorSafe.IBGECidade,
                        IsEnderecoPadrao = true,
                        Fone = identificaConsumidorSafe.Fone,
                        Email = identificaConsumidorSafe.Email,
                        Observacao = atendimentoMesa.Observacoes,
                    };

                    wsResult.Result = Compress(atendimentoConsumidor);
                    // Exactly one object is returned, so the count is fixed at 1.
                    wsResult.Count = 1;
                }
            }
            catch (Exception ex)
            {
                return ResultComErro(nameof(GetAtendimentoIdentificacaoConsumidorDelivery), ex);
            }

            return wsResult;
        }

        /// <summary>
        /// Builds one query per result set, keyed "&lt;table description&gt;#&lt;atendimento
        /// id&gt;". Because the id is in every key, several atendimentos can share one dictionary.
        /// Dictionary.Add throws on a duplicate key, so the same atendimento must not appear twice
        /// in the input. An empty input gives an empty dictionary.
        /// </summary>
        /// <summary>
        /// The ticket cards among the given ids, as one table named by the view's description.
        /// </summary>
        private static IList<QueryCommand> GetComandaQueryList(IEntityManager em, double[] comandaIds)
        {
            // The blank instance only serves as the target of the lambdas in the query below.
            var comanda = new PdvMesaVW();
            // The In restriction takes an object array, so the double ids are boxed; a null
            // comandaIds makes Cast throw, and the caller's catch turns that into an error result.
            var ids = comandaIds.Cast<object>().ToArray();
            // Selects the same ticket card columns as the per-atendimento ticket card query, for
            // every id in the list at once.
            var queryComanda = em.Query(comanda, ExpressionList.New(() => comanda.Id, () => comanda.Descricao, () => comanda.Numero, () => comanda.IsBloqueada, () => comanda.IsEntrega), DetachedCriteria.New(() => RestrictionExtensions.In(comanda.Id, ids)));

            return new List<QueryCommand> { queryComanda };
        }

        /// <summary>
        /// With isApenasCabecalho true only the atendimento row per id is queried; otherwise ticket
        /// card, client, payments, installments, items and orders are added around it.
        /// </summary>
        private IDictionary<string, QueryCommand> GetAtendimentoGourmetQueryDict(IEntityManager em, IEnumerable<PdvAtendimentoMesaVW> atendimentos, bool isApenasCabecalho = false)
        {
            var querys = new Dictionary<string, QueryCommand>();

            foreach (var atendimento in atendimentos)
            {
                // The id is converted once to double and reused both in the key and in every
                // AtendimentoId comparison below.
                var atendimentoId = atendimento.Id.ToDouble();

                // The suffix is appended to each table description; a view whose description is D
                // and atendimento 15 give the key "D#15".
                var key = $"#{atendimentoId}";

                if (!isApenasCabecalho)
                {
                    // A ComandaId of zero is treated as no ticket card, so no ticket card query is
                    // added for that atendimento.
                    if (atendimento.ComandaId != 0)
                    {
                        var comanda = new PdvMesaVW();
                        // The lambda captures this iteration's atendimento; since C# 5 each
                        // foreach iteration has its own variable, so every query sees its own
                        // ComandaId.
                        var queryComanda = em.Query(comanda, ExpressionList.New(() => comanda.Id, () => comanda.Descricao, () => comanda.Numero, () => comanda.IsBloqueada, () => comanda.IsEntrega), DetachedCriteria.New(() => comanda.Id == atendimento.ComandaId));

                        querys.Add($"{queryComanda.EntityInstance.TableAttribute.Description}{key}", queryComanda);
                    }

                    // A ClienteId of zero is treated as no client, so no client query is added.
                    if (atendimento.ClienteId != 0)
                    {
                        var cliente = new PdvClienteVW();
                        // The expression list names the whole entity rather than chosen columns,
                        // so the client view is selected in full.
                        var queryCliente = em.Query(cliente, ExpressionList.New(() => cliente), DetachedCriteria.New(() => cliente.Id == atendimento.ClienteId));

                        querys.Add($"{queryCliente.EntityInstance.TableAttribute.Description}{key}", queryCliente);
                    }
                }

                var atendimentoMesa = new PdvAtendimentoMesaVW();
                // The atendimento header is queried in both modes; its criteria come from the
                // input row's primary key rather than an Id comparison.
                var queryAtendimento = em.Query(atendimentoMesa, ExpressionList.New(
                        () => atendimentoMesa.Id,
                        () => atendimentoMesa.Tipo,
                        () => atendimentoMesa.VendedorId,
                        () => atendimentoMesa.ClienteId,
                        () => atendimentoMesa.DataHora,
                        () => atendimentoMesa.ValorTotal,
                        () => atendimentoMesa.Comprador,
                        () => atendimentoMesa.ComandaId,
                        () => atendimentoMesa.LocalizacaoComandaId,
                        () => atendimentoMesa.NumeroIntegrantes,
                        () => atendimentoMesa.EntregadorId,
                        () => atendimentoMesa.Observacoes
                        ),
                    DetachedCriteria.NewFromKeys(atendimentoMesa, atendimento.PrimaryKey));

                // In header-only mode this is the only entry per atendimento.
                querys.Add($"{queryAtendimento.EntityInstance.TableAttribute.Description}{key}", queryAtendimento);

                if (!isApenasCabecalho)
                {
                    // Payment rows of the atendimento, including card, bank and account holder
                    // details.
                    var atendimentoMesaFaturamento = new PdvAtendimentoFaturamentoMesaVW();
                    var queryAtendimentoMesaFaturamento = em.Query(atendimentoMesaFaturamento, ExpressionList.New(
                            () => atendimentoMesaFaturamento.Id,
                            () => atendimentoMesaFaturamento.AtendimentoId,
                            () => atendimentoMesaFaturamento.Tipo,
                            () => atendimentoMesaFaturamento.FormaPagamentoId,
                            () => atendimentoMesaFaturamento.Valor,
                            () => atendimentoMesaFaturamento.QuantidadeParcelas,
                            () => atendimentoMesaFaturamento.IsConfirmado,
                            () => atendimentoMesaFaturamento.RedeCartaoId,
                            () => atendimentoMesaFaturamento.BandeiraCartaoId,
                            () => atendimentoMesaFaturamento.NrAutorizacao,
                            () => atendimentoMesaFaturamento.NrDoc,
                            () => atendimentoMesaFaturamento.Fone,
                            () => atendimentoMesaFaturamento.IsCredito,
                            () => atendimentoMesaFaturamento.BancoId,
                            () => atendimentoMesaFaturamento.Agencia,
                            () => atendimentoMesaFaturamento.NumeroConta,
                            () => atendimentoMesaFaturamento.TitularCpfCnpj,
                            () => atendimentoMesaFaturamento.TitularNome,
                            () => atendimentoMesaFaturamento.TitularFone),
                        DetachedCriteria.New(() => atendimentoMesaFaturamento.AtendimentoId == atendimentoId));

                    querys.Add($"{queryAtendimentoMesaFaturamento.EntityInstance.TableAttribute.Description}{key}", queryAtendimentoMesaFaturamento);

                    // Installments are keyed by AtendimentoId like the payments, and carry
                    // AtendimentoFaturamentoId to tie each one to its payment row.
                    var atendimentoMesaFaturamentoParcela = new PdvAtendimentoFaturamentoMesaParcelaVW();
                    var queryAtendimentoMesaFaturamentoParcela = em.Query(atendimentoMesaFaturamentoParcela, ExpressionList.New(
                            () => atendimentoMesaFaturamentoParcela.Id,
                            () => atendimentoMesaFaturamentoParcela.AtendimentoId,
                            () => atendimentoMesaFaturamentoParcela.Tipo,
                            () => atendimentoMesaFaturamentoParcela.AtendimentoFaturamentoId,
                            () => atendimentoMesaFaturamentoParcela.Emissao,
                            () => atendimentoMesaFaturamentoParcela.Vencimento,
                            () => atendimentoMesaFaturamentoParcela.Valor,
                            () => atendimentoMesaFaturamentoParcela.NumeroCheque),
                        DetachedCriteria.New(() => atendimentoMesaFaturamentoParcela.AtendimentoId == atendimentoId));

                    querys.Add($"{queryAtendimentoMesaFaturamentoParcela.EntityInstance.TableAttribute.Description}{key}", queryAtendimentoMesaFaturamentoParcela);

                    // Item rows have no Id column in the projection; Item and AtendimentoId are
                    // selected along with prices, discounts, additions and kit data.
                    var atendimentoMesaItem = new PdvAtendimentoItemMesaVW();
                    // AtendimentoMesaPedidoId is selected so items can be matched to the order
                    // rows queried next.
                    var queryAtendimentoMesaItem = em.Query(atendimentoMesaItem, ExpressionList.New(
                            () => atendimentoMesaItem.AtendimentoId,
                            () => atendimentoMesaItem.Tipo,
                            () => atendimentoMesaItem.Item,
                            () => atendimentoMesaItem.ProdutoId,
                            () => atendimentoMesaItem.Ean,
                            () => atendimentoMesaItem.Descricao,
                            () => atendimentoMesaItem.PrecoVenda,
                            () => atendimentoMesaItem.PrecoUnitarioBruto,
                            () => atendimentoMesaItem.PrecoUnitarioLiquido,
                            () => atendimentoMesaItem.DescontoValor,
                            () => atendimentoMesaItem.DescontoPercentual,
                            () => atendimentoMesaItem.AcrescimoValor,
                            () => atendimentoMesaItem.AcrescimoPercentual,
                            () => atendimentoMesaItem.Quantidade,
                            () => atendimentoMesaItem.PrecoTotalBruto,
                            () => atendimentoMesaItem.PrecoTotalLiquido,
                            () => atendimentoMesaItem.IsKit,
                            () => atendimentoMesaItem.ProdutoPrincipalId,
                            () => atendimentoMesaItem.DataHora,
                            () => atendimentoMesaItem.VendedorId,
                            () => atendimentoMesaItem.PontoVendaId,
                            () => atendimentoMesaItem.AtendimentoMesaPedidoId,
                            () => atendimentoMesaItem.Observacao,
                            () => atendimentoMesaItem.HasAdicional),
                        DetachedCriteria.New(() => atendimentoMesaItem.AtendimentoId == atendimentoId));

                    querys.Add($"{queryAtendimentoMesaItem.EntityInstance.TableAttribute.Description}{key}", queryAtendimentoMesaItem);

                    // Order rows of the atendimento, with the times they were created, sent and
                    // printed.
                    var atendimentoMesaPedido = new PdvAtendimentoMesaPedidoVW();
                    var queryAtendimentoMesaPedido = em.Query(atendimentoMesaPedido, ExpressionList.New(
                            () => atendimentoMesaPedido.Id,
                            () => atendimentoMesaPedido.AtendimentoId,
                            () => atendimentoMesaPedido.VendedorId,
                            () => atendimentoMesaPedido.PontoVendaId,
                            () => atendimentoMesaPedido.DataHora,
                            () => atendimentoMesaPedido.DataHoraEnvio,
                            () => atendimentoMesaPedido.DataHoraImpressao),
                        DetachedCriteria.New(() => atendimentoMesaPedido.AtendimentoId == atendimentoId));

                    querys.Add($"{queryAtendimentoMesaPedido.EntityInstance.TableAttribute.Description}{key}", queryAtendimentoMesaPedido);
                }
            }

            // Entries are in insertion order per atendimento: ticket card, client, header,
            // payments, installments, items, orders, skipping the ones not added.
            return querys;
        }

        /// <summary>
        /// Delegates the module release check to SafeIntegratorBusiness; both map methods pass
        /// "Restaurante" and leave isChecarCadastro at false.
        /// </summary>
        private static LiberacaoSistemaDtoResponse ChecarLiberacaoSafe(IEntityManager em, string modulo, bool isChecarCadastro = false)
        {
            return SafeIntegratorBusiness.ChecarLiberacao(em, modulo, isChecarCadastro);
        }
    }
}

/*
 * Serves restaurant attendance data for a point-of-sale web service as compressed WsResult
 * payloads, and each call opens its own entity manager for the PelnoDexEntity store and disposes
 * it when done. The two map methods first run the license check for the Restaurante module. Unless
 * the result comes back blocked, they query one summary view filtered by company, the delivery
 * flag and an optional search text, then serialize the chosen columns to JSON and compress it. The
 * gourmet detail methods load attendances through PelnoDexIntegratorBusiness, build named
 * QueryCommands per attendance with GetAtendimentoGourmetQueryDict and pass them to
 * CompressDataSet. Each WsResult method catches any exception and returns ResultComErro under its
 * own name instead of throwing.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Serialization.Serializers;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Operacao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.PDV;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.Models.Operacoes.Liberacao;
using PelnoDex.PDV.Web.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Results;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Exporter
{
    public partial class PelnoDexExporter : Exporter
    {
        #region method
        /// <summary>
        /// Uses the runtime type, so a subclass instance reports its own class name rather than
        /// PelnoDexExporter.
        /// </summary>
        public override string ToString()
        {
            return this.GetType().Name;
        }
        /// <summary>
        /// Returns the dine-in attendances (IsEntrega false) of one company for the map screen. The
        /// flags narrow a numeric filter to the ticket id or the location id. Result holds the
        /// compressed JSON of the selected columns and Count holds the row count.
        /// </summary>
        public override WsResult GetAtendimentosGourmetMapa(int empresaId, string filtro, bool isSomenteComanda, bool isSomenteLocalizacao)
        {
            // Created up front so the license check can write its state into it before any query
            // runs.
            var result = new WsResult();
            try
            {

                // The using block disposes the entity manager even when a query throws, before the
                // catch below builds the error result.
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    #region verificacao de licensa
                    // Checks the license for the Restaurante module without checking the
                    // registration. ConfigureWsResult copies the outcome into result, including
                    // IsBloqueado, which gates everything below.
                    result = ChecarLiberacaoVeltatec(
                        em
                        , empresaId
                        , "Restaurante"
                        , false
                    ).ConfigureWsResult(result);
                    #endregion

                    // When the license is blocked, the method returns the configured result with
                    // no data and no Count.
                    if (!result.IsBloqueado)
                    {
                        #region captura dados do atendimento gourmet
                        // The empty view instance is only the target that the criteria and column
                        // lambdas below refer to. Its values are never set here.
                        var atendimentoGourmetMapa = new AtendimentoMesaMapaPdvVW();

                        // The base criteria always restrict to the company and to non-delivery
                        // rows. Any search filter is ANDed onto these two conditions later.
                        var dc = DetachedCriteria.New(
                            () => atendimentoGourmetMapa.EmpresaId == empresaId
                            , () => atendimentoGourmetMapa.IsEntrega == false
                        );

                        // A null filter skips all search terms, so every non-delivery attendance
                        // of the company is returned.
                        if (filtro != null)
                        {
                            // The terms added below are combined with OR, so a row matches when
                            // any single term matches.
                            var disjunction = Restrictions.Disjunction();
                            // With neither flag set, the text is tried as a prefix of the client
                            // name, buyer, CPF/CNPJ, RG/IE and phone columns. For example, "Ana"
                            // matches a ClienteNome of "Ana Paula" but not "Mariana".
                            if (!isSomenteComanda && !isSomenteLocalizacao)
                            {
                                disjunction.Add(
                                    () => atendimentoGourmetMapa.ClienteNome.IsLike(filtro, MatchMode.Start)
                                );
                                disjunction.Add(
                                    () => atendimentoGourmetMapa.Comprador.IsLike(filtro, MatchMode.Start)
                                );
                                disjunction.Add(
                                    () => atendimentoGourmetMapa.ClienteCpfCnpj.IsLike(filtro, MatchMode.Start)
                                );
                                disjunction.Add(
                                    () => atendimentoGourmetMapa.ClienteRgIe.IsLike(filtro, MatchMode.Start)
                                );
                                disjunction.Add(
                                    () => atendimentoGourmetMapa.ClienteFone.IsLike(filtro, MatchMode.Start)
                                );
                            }
                            // double.TryParse uses the current culture. A numeric filter adds id
                            // comparisons on top of any prefix terms, while non-numeric text adds
                            // none.
                            if (double.TryParse(filtro, out double id))
                            {
                                // With isSomenteComanda set and filter "42", the only term is
                                // ComandaId == 42, because the text prefix terms were skipped
                                // above.
                                if (isSomenteComanda)
                                {
                                    disjunction.Add(
                                        () => atendimentoGourmetMapa.ComandaId == id
                                    );
                                }

                                // When both flags are set, filter "42" yields ComandaId == 42 OR
                                // LocalizacaoComandaId == 42.
                                if (isSomenteLocalizacao)
                                {
                                    disjunction.Add(
                                        () => atendimentoGourmetMapa.LocalizacaoComandaId == (double?)id
                                    );
                                }

                                // With neither flag set, filter "42" yields the five prefix terms
                                // plus Id == 42 and ClienteId == 42, and any one of them matching
                                // is enough.
                                if (!isSomenteComanda && !isSomenteLocalizacao)
                                {
                                    disjunction.Add(
                                        () => atendimentoGourmetMapa.Id == id
                                    );
                                    disjunction.Add(
                                        () => atendimentoGourmetMapa.ClienteId == id
                                    );
                                }
                            }
                            // Attaches the OR group to the criteria's conjunction, so it narrows
                            // the company and IsEntrega conditions instead of replacing them.
                            dc.Conjunction.Add(disjunction);
                        }


                        // The same column list drives both the query and the serializer, so a
                        // column added here appears in the JSON without further changes.
                        var columns = ExpressionList.New(
                            () => atendimentoGourmetMapa.Id
                            , () => atendimentoGourmetMapa.Tipo
                            , () => atendimentoGourmetMapa.ComandaId
                            , () => atendimentoGourmetMapa.ComandaDescricao
                            , () => atendimentoGourmetMapa.LocalizacaoComandaId
                            , () => atendimentoGourmetMapa.LocalizacaoComandaDescricao
                            , () => atendimentoGourmetMapa.VendedorId
                            , () => atendimentoGourmetMapa.VendedorNome
                            , () => atendimentoGourmetMapa.ClienteId
                            , () => atendimentoGourmetMapa.ClienteNome
                            , () => atendimentoGourmetMapa.ValorTotal
                            , () => atendimentoGourmetMapa.ValorTotalFaturamento
                            , () => atendimentoGourmetMapa.Comprador
                        );

                        // Loads every matching row into an array in one call. No paging is
                        // applied.
                        var items = em.GetAllArray(atendimentoGourmetMapa, columns, dc);

                        // Serializes only the listed columns of each row, in the order given by
                        // columns.
                        var json = DynamicSerializer.EntitySerializeList(
                            items
                            , columns
                        );

                        // Count is the number of rows before compression, so a caller can see the
                        // size without unpacking Result.
                        result.Result = Compress(json);
                        result.Count = items.Length;


                        #endregion
                    }
                }
            }
            catch (Exception exc)
            {
                // Any failure becomes an error WsResult tagged with this method's name. That
                // includes the license check and the query.
                return ResultComErro(nameof(GetAtendimentosGourmetMapa), exc);
            }
            return result;
        }
        /// <summary>
        /// Delivery counterpart of the map query: it reads the same view with IsEntrega true, has a
        /// smaller column set including EntregadorId, and uses an option that keeps only rows with
        /// a courier assigned.
        /// </summary>
        public override WsResult GetAtendimentosDeliveryMapa(int empresaId, string filtro
            , bool isSomenteSaiuEntrega
        )
        {
            var result = new WsResult();
            try
            {

                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    #region verificacao de licensa
                    result = ChecarLiberacaoVeltatec(
                        em
                        , empresaId
                        , "Restaurante"
                        , false
                    ).ConfigureWsResult(result);
                    #endregion

                    if (!result.IsBloqueado)
                    {
                        #region captura dados do atendimentoentrega gourmet
                        // The same summary view as the dine-in map, told apart only by the
                        // IsEntrega condition below.
                        var atendimentoEntregaMapa = new AtendimentoMesaMapaPdvVW();

                        var dc = DetachedCriteria.New(
                            () => atendimentoEntregaMapa.EmpresaId == empresaId
                            , () => atendimentoEntregaMapa.IsEntrega == true
                        );
                        // EntregadorId != default keeps rows whose courier id differs from its
                        // type's default value, which is what "sent out for delivery" means here.
                        if (isSomenteSaiuEntrega)
                        {
                            dc.Add(
                                () => atendimentoEntregaMapa.EntregadorId != default
                            );
                        }                        

                        // The phone is matched anywhere in the column while the name must match
                        // from the start. For example, "9876" finds a ClienteFone of "11
                        // 99876-0000", but "Paula" does not find a ClienteNome of "Ana Paula".
                        if (filtro != null)
                        {
                            var disjunction = Restrictions.Disjunction();
                            disjunction.Add(
                                () => atendimentoEntregaMapa.ClienteNome.IsLike(filtro, MatchMode.Start)
                            );
                            disjunction.Add(
                                () => atendimentoEntregaMapa.ClienteFone.IsLike(filtro, MatchMode.Anywhere)
                            );
                            // A numeric filter also matches the ticket id or the attendance id.
                            // There are no flags here to narrow it, unlike the dine-in map.
                            if (double.TryParse(filtro, out double id))
                            {
                                disjunction.Add(
                                    () => atendimentoEntregaMapa.ComandaId == id
                                );
                                disjunction.Add(
                                    () => atendimentoEntregaMapa.Id == id
                                );
                            }
                            // The OR group is ANDed with the company, IsEntrega and optional
                            // courier conditions.
                            dc.Conjunction.Add(disjunction);
                        }

                        // Unlike the dine-in map, this list has no location, seller or billing
                        // total columns and adds EntregadorId.
                        var columns = ExpressionList.New(
                            () => atendimentoEntregaMapa.Id
                            , () => atendimentoEntregaMapa.Tipo
                            , () => atendimentoEntregaMapa.ComandaId
                            , () => atendimentoEntregaMapa.ComandaDescricao
                            , () => atendimentoEntregaMapa.ClienteId
                            , () => atendimentoEntregaMapa.ClienteNome
                            , () => atendimentoEntregaMapa.ValorTotal
                            , () => atendimentoEntregaMapa.EntregadorId
                        );

                        var items = em.GetAllArray(atendimentoEntregaMapa, columns, dc);

                        var json = DynamicSerializer.EntitySerializeList(
                            items
                            , columns
                        );

                        result.Result = Compress(json);
                        // Count is taken from the uncompressed array, as in the dine-in map.
                        result.Count = items.Length;


                        #endregion
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures are returned as an error WsResult under this method's name rather than
                // rethrown.
                return ResultComErro(nameof(GetAtendimentosDeliveryMapa), exc);
            }
            return result;
        }
        /// <summary>
        /// Returns header-only data for every open table attendance of the company. Passing null as
        /// the ticket ids is how GetAtendimentosMesa is asked for all of them.
        /// </summary>
        public override WsResult GetAllAtendimentosGourmet(int empresaId)
        {
            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    var atendimento = new AtendimentoVO();

                    // Only Id, Comanda.Id and Cliente.Id are loaded, which is all
                    // GetAtendimentoGourmetQueryDict reads from each attendance.
                    var atendimentos = PelnoDexIntegratorBusiness.GetAtendimentosMesa(
                        em
                        , empresaId
                        , null
                        , ExpressionList.New(
                            () => atendimento.Id
                            , () => atendimento.Comanda.Id
                            , () => atendimento.Cliente.Id
                        )
                    );

                    // true asks for the header query only, so each attendance adds one entry to
                    // the dictionary.
                    var dataSetDict = GetAtendimentoGourmetQueryDict(em, empresaId, atendimentos, true);

                    // The license check is not run on this path, unlike the map methods.
                    var result = CompressDataSet(em, dataSetDict);

                    return result;
                }
            }
            catch (Exception exc)
            {
                return ResultComErro(nameof(GetAllAtendimentosGourmet), exc);
            }
           
        }
        /// <summary>
        /// Returns the full detail set for one attendance: the ticket, client, header, billing,
        /// installments, items, item add-ons and orders, with the ticket and client included only
        /// when set.
        /// </summary>
        public override WsResult GetAtendimentoGourmet(int empresaId, double atendimentoId)
        {
            try
            {
                WsResult result;
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    var atendimento = new AtendimentoVO();

                    // This overload takes the company, the attendance id and the columns, and
                    // returns null when no attendance matches.
                    atendimento = PelnoDexIntegratorBusiness.GetAtendimento(em, empresaId, atendimentoId
                        , ExpressionList.New(
                            () => atendimento.Id, () => atendimento.Comanda.Id, () => atendimento.Cliente.Id
                        )
                    );

                    // The exception is caught below and turned into an error result, so the caller
                    // never sees it thrown.
                    if (atendimento == null) throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");

                    // Wrapping the single attendance in an array reuses the multi-attendance
                    // builder. false requests every detail query, not just the header.
                    var queryList = GetAtendimentoGourmetQueryDict(em, empresaId, new AtendimentoVO[] { atendimento }, false);

                    result = CompressDataSet(em, queryList);

                }
                return result;
            }
            catch (Exception exc)
            {
                return ResultComErro(nameof(GetAtendimentoGourmet), exc);
            }
            
        }
        /// <summary>
        /// Returns full details for the attendances open on the given tickets. When none are open,
        /// it returns the ticket rows themselves so the caller still gets ticket data.
        /// </summary>
        public override WsResult GetAtendimentosGourmetPorComandas(int empresaId, double[] comandaIds)
        {
            try
            {
                WsResult result;
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    var atendimento = new AtendimentoVO();

                    // comandaIds restricts the attendance lookup to these tickets. With a null
                    // array, GetAllAtendimentosGourmet gets all of them.
                    var atendimentos = PelnoDexIntegratorBusiness.GetAtendimentosMesa(
                        em
                        , empresaId
                        , comandaIds
                        , ExpressionList.New(
                            () => atendimento.Id
                            , () => atendimento.Comanda.Id
                            , () => atendimento.Cliente.Id
                        ));


                    // For example, tickets 5 and 7 with no open attendance yield one query over
                    // ComandaPdvVW for ids 5 and 7, and no attendance data.
                    if (atendimentos.Count == 0)
                    {
                        // GetComandaQueryList returns a list, not a dictionary. Its single query
                        // is passed directly to CompressDataSet.
                        result = CompressDataSet(em, GetComandaQueryList(em, empresaId, comandaIds));
                    }
                    else
                    {
                        // Each attendance contributes up to eight queries, keyed by table
                        // description plus "#" and its id.
                        var complementQueryDict = GetAtendimentoGourmetQueryDict(em, empresaId, atendimentos, false);
                        result = CompressDataSet(em, complementQueryDict);
                    }

                }
                return result;
            }
            catch (Exception exc)
            {
                return ResultComErro(nameof(GetAtendimentosGourmetPorComandas), exc);
            }
            
        }
        /// <summary>
        /// Builds the consumer identification of a delivery attendance from the attendance and its
        /// identification record, and fails with a message when the attendance, its client or the
        /// identification is missing.
        /// </summary>
        public override WsResult GetAtendimentoIdentificacaoConsumidorDelivery(int empresaId, double atendimentoId)
        {
            var result = new WsResult();
            try
            {
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
                {
                    #region captura dados do cliente
                    var atendimentoElretec = new AtendimentoVO();

                    // The null argument selects a different GetAtendimento overload from the one
                    // used in GetAtendimentoGourmet. Empresa.Id is loaded because the
                    // identification lookup below matches on it.
                    atendimentoElretec = PelnoDexIntegratorBusiness.GetAtendimento(em, empresaId, null, atendimentoId
                        , ExpressionList.New(
                            () => atendimentoElretec.Id, () => atendimentoElretec.Empresa.Id, () => atendimentoElretec.Cliente.Id, () => atendimentoElretec.Observacoes
                        )
                    );
                    // Each missing piece throws InvalidOperationException with its own message,
                    // which the catch returns as an error result.
                    if (atendimentoElretec == null) throw new InvalidOperationException($"Atendimento '{atendimentoId}' inválido no Sistema Gestor.");
                    if (atendimentoElretec.Cliente == null) throw new InvalidOperationException($"Atendimento '{atendimentoId}' com cliente inválido no Sistema Gestor.");

                    var identificaConsumidorElretec = new AtendimentoIdentificacaoConsumidorVO();

                    // Fetches one identification record for this attendance and its company,
                    // reading only the listed columns.
                    identificaConsumidorElretec = EntityUtils.GetEntityByCriteria(em, identificaConsumidorElretec,
                        ExpressionList.New(
                            () => identificaConsumidorElretec.NomeRazao, () => identificaConsumidorElretec.CpfCnpj, () => identificaConsumidorElretec.EnderecoId, () => identificaConsumidorElretec.Endereco, () => identificaConsumidorElretec.Numero, () => identificaConsumidorElretec.Bairro, () => identificaConsumidorElretec.Complemento, () => identificaConsumidorElretec.Cep, () => identificaConsumidorElretec.EnderecoTipoDescricao, () => identificaConsumidorElretec.Municipio.Id, () => identificaConsumidorElretec.Padrao, () => identificaConsumidorElretec.Fone, () => identificaConsumidorElretec.Email
                        ),
                        DetachedCriteria.New(
                            () => identificaConsumidorElretec.Atendimento.Id == atendimentoElretec.Id
                            , () => identificaConsumidorElretec.Atendimento.Empresa.Id == atendimentoElretec.Empresa.Id
                        )
                    );

                    // A null here means there is no identification row for this attendance and
                    // company.
                    if (identificaConsumidorElretec == null) throw new InvalidOperationException($"Atendimento '{atendimentoId}' não contém identificação de consumidor no Sistema Gestor.");

                    // ClienteId and Observacao come from the attendance, and all other fields come
                    // from the identification record.
                    var atendimentoIdentificaConsumidorDelivery = new AtendimentoIdentificaConsumidorDelivery()
                    {
                        ClienteId = atendimentoElretec.Cliente.Id,
                        NomeRazao = identificaConsumidorElretec.NomeRazao,
                        CpfCnpj = identificaConsumidorElretec.CpfCnpj,
                        EnderecoId = identificaConsumidorElretec.EnderecoId,
                        Endereco = identificaConsumidorElretec.Endereco,
                        Numero = identificaConsumidorElretec.Numero,
                        Bairro = identificaConsumidorElretec.Bairro,
                        Complemento = identificaConsumidorElretec.Complemento,
                        Cep = identificaConsumidorElretec.Cep,
                        EnderecoTipo = identificaConsumidorElretec.EnderecoTipoDescricao,
                        MunicipioId = identificaConsumidorElretec.Municipio?.Id,
                        IsEnderecoPadrao = identificaConsumidorElretec.Padrao,
                        Fone = identificaConsumidorElretec.Fone,
                        Email = identificaConsumidorElretec.Email,
                        Observacao = atendimentoElretec.Observacoes
                    };

                    #endregion

                    result.Result = Compress(atendimentoIdentificaConsumidorDelivery);
                    // Count is fixed at 1 because exactly one identification object is returned.
                    result.Count = 1;
                }
                return result;
            }
            catch (Exception exc)
            {
                // Any of the three checks above, or a query failure, ends here as an error result
                // under this method's name.
                return ResultComErro(nameof(GetAtendimentoIdentificacaoConsumidorDelivery), exc);
            }
            
        }
        #endregion

        #region local methods

        /// <summary>
        /// The company's ticket cards among the given ids, as one table named by the view's
        /// description.
        /// </summary>
        private static IList<QueryCommand> GetComandaQueryList(IEntityManager em, int empresaId, double[] comandaIds)
        {
            // Target instance for the ComandaPdvVW column and criteria lambdas. Its values are not
            // used.
            var comanda = new ComandaPdvVW();
            // The ids are boxed into an object array for the In restriction. Cast throws
            // ArgumentNullException on a null comandaIds.
            var ids = comandaIds.Cast<object>().ToArray();
            // One query reads the listed ticket columns for all the ids, limited to the company.
            // Ids that belong to another company or do not exist are simply absent.
            var queryComanda = em.Query(comanda,
                ExpressionList.New(
                    () => comanda.Id, () => comanda.Descricao, () => comanda.Numero, () => comanda.IsBloqueada, () => comanda.IsEntrega
                ),
                DetachedCriteria.New(
                    () => RestrictionExtensions.In(comanda.Id, ids)
                    , () => comanda.EmpresaId == empresaId
                ));

            // Returned as a one-element list to match the list form CompressDataSet accepts.
            return new List<QueryCommand> { queryComanda };
        }

        /// <summary>
        /// Builds, per attendance, named queries over the PDV views and keys each by the view's
        /// table description plus "#id". With isApenasCabecalho true, only the header query is
        /// added per attendance.
        /// </summary>
        private IDictionary<string, QueryCommand> GetAtendimentoGourmetQueryDict(IEntityManager em, int empresaId,
           IEnumerable<AtendimentoVO> atendimentos, bool isApenasCabecalho = false)
        {
            // Keys must be unique. Dictionary.Add throws if the same attendance id appears twice
            // in the input.
            var queryList = new Dictionary<string, QueryCommand>();

            // Empty input yields an empty dictionary.
            foreach (var atendimento in atendimentos)
            {
                var atendimentoId = atendimento.Id.ToDouble();
                // For attendance 57, every key from this pass ends in "#57", which keeps the same
                // view distinct across attendances.
                var postFix = $"#{atendimentoId}";


                // The ticket and client queries are detail data and are skipped in header-only
                // mode.
                if (!isApenasCabecalho)
                {
                    #region comanda

                    // Attendances without a ticket or a client get no query for it, so the key set
                    // can differ between attendances.
                    if (atendimento.Comanda != null)
                    {
                        var comanda = new ComandaPdvVW();
                        var queryComanda = em.Query(comanda,
                            ExpressionList.New(
                                () => comanda.Id, () => comanda.Descricao, () => comanda.Numero, () => comanda.IsBloqueada, () => comanda.IsEntrega
                            ),
                            DetachedCriteria.New(
                                () => comanda.Id == atendimento.Comanda.Id
                                , () => comanda.EmpresaId == empresaId
                            ));

                        queryList.Add(queryComanda.EntityInstance.TableAttribute.Description + postFix, queryComanda);
                    }

                    #endregion
                    #region cliente

                    if (atendimento.Cliente != null)
                    {
                        var cliente = new ClientePdvVW();
                        // Selects the whole ClientePdvVW entity instead of a column list. The
                        // criteria filter only by client id, with no company condition.
                        var queryCliente = em.Query(cliente,
                            ExpressionList.New(() => cliente),
                            DetachedCriteria.New(
                                () => cliente.Id == atendimento.Cliente.Id
                            ));

                        queryList.Add(queryCliente.EntityInstance.TableAttribute.Description + postFix, queryCliente);
                    }
                    #endregion
                }

                #region atendimentomesa
                // The header query is added in both modes and is the only one in header-only mode.
                // It is limited to this attendance id and the company.
                var atendimentoMesa = new AtendimentoMesaPdvVW();
                var queryAtendimentoMesa = em.Query(atendimentoMesa,
                    ExpressionList.New(
                        () => atendimentoMesa.Id, () => atendimentoMesa.Tipo, () => atendimentoMesa.VendedorId, () => atendimentoMesa.ClienteId, () => atendimentoMesa.DataHora,
                        () => atendimentoMesa.ValorTotal, () => atendimentoMesa.Comprador, () => atendimentoMesa.ComandaId, () => atendimentoMesa.LocalizacaoComandaId
                        , () => atendimentoMesa.NumeroIntegrantes, () => atendimentoMesa.EntregadorId, () => atendimentoMesa.Observacoes
                    ),
                    DetachedCriteria.New(
                        () => atendimentoMesa.Id == atendimentoId
                        , () => atendimentoMesa.EmpresaId == empresaId
                    ));

                // For attendance 57 in full mode, this is the third entry after the ticket and
                // client entries when both exist.
                queryList.Add(queryAtendimentoMesa.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesa);
                #endregion
                #region item
                // The billing, installment, item, add-on and order queries all filter by
                // AtendimentoId and EmpresaId, and each returns every row of that attendance.
                if (!isApenasCabecalho)
                {
                    #region faturamento

                    // Billing rows carry payment form, card, bank account and holder columns, and
                    // the installments query below links to them through AtendimentoFaturamentoId.
                    var atendimentoMesaFaturamento = new AtendimentoFaturamentoMesaPdvVW() { };
                    var queryAtendimentoMesaFaturamento = em.Query(atendimentoMesaFaturamento,
                        ExpressionList.New(
                            () => atendimentoMesaFaturamento.Id, () => atendimentoMesaFaturamento.AtendimentoId, () => atendimentoMesaFaturamento.Tipo,
                            () => atendimentoMesaFaturamento.FormaPagamentoId, () => atendimentoMesaFaturamento.Valor,
                            () => atendimentoMesaFaturamento.QuantidadeParcelas,
                            () => atendimentoMesaFaturamento.IsConfirmado,
                            () => atendimentoMesaFaturamento.RedeCartaoId, () => atendimentoMesaFaturamento.BandeiraCartaoId, () => atendimentoMesaFaturamento.NrAutorizacao, () => atendimentoMesaFaturamento.NrDoc,
                            () => atendimentoMesaFaturamento.Fone,
                            () => atendimentoMesaFaturamento.IsCredito, () => atendimentoMesaFaturamento.BancoId, () => atendimentoMesaFaturamento.Agencia, () => atendimentoMesaFaturamento.NumeroConta, () => atendimentoMesaFaturamento.TitularCpfCnpj, () => atendimentoMesaFaturamento.TitularNome, () => atendimentoMesaFaturamento.TitularFone
                        ),
                        DetachedCriteria.New(
                            () => atendimentoMesaFaturamento.AtendimentoId == atendimentoId
                            ,() => atendimentoMesaFaturamento.EmpresaId == empresaId
                        ));

                    queryList.Add(queryAtendimentoMesaFaturamento.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesaFaturamento);

                    #endregion
                    #region parcela

                    // Installment rows of the attendance's billing, with issue date, due date,
                    // value and cheque number.
                    var atendimentoMesaFaturamentoParcela = new AtendimentoFaturamentoParcelaMesaPdvVW() { };
                    var queryAtendimentoMesaFaturamentoParcela = em.Query(atendimentoMesaFaturamentoParcela,
                        ExpressionList.New(
                            () => atendimentoMesaFaturamentoParcela.Id, () => atendimentoMesaFaturamentoParcela.AtendimentoId, () => atendimentoMesaFaturamentoParcela.Tipo, () => atendimentoMesaFaturamentoParcela.AtendimentoFaturamentoId,
                            () => atendimentoMesaFaturamentoParcela.Emissao, () => atendimentoMesaFaturamentoParcela.Vencimento, () => atendimentoMesaFaturamentoParcela.Valor, () => atendimentoMesaFaturamentoParcela.NumeroCheque
                        ),
                        DetachedCriteria.New(
                            () => atendimentoMesaFaturamentoParcela.AtendimentoId == atendimentoId
                            , () => atendimentoMesaFaturamentoParcela.EmpresaId == empresaId
                        ));

                    queryList.Add(queryAtendimentoMesaFaturamentoParcela.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesaFaturamentoParcela);

                    #endregion
                    #region produto

                    // Product lines of the attendance. AtendimentoMesaPedidoId ties each line to
                    // the order query below, and HasAdicional flags lines that have rows in the
                    // add-on query.
                    var atendimentoMesaItem = new AtendimentoItemMesaPdvVW() { };
                    var queryAtendimentoMesaItem = em.Query(atendimentoMesaItem,
                        ExpressionList.New(
                            () => atendimentoMesaItem.AtendimentoId, () => atendimentoMesaItem.Tipo, () => atendimentoMesaItem.Item,
                            () => atendimentoMesaItem.ProdutoId, () => atendimentoMesaItem.Ean, () => atendimentoMesaItem.Descricao, () => atendimentoMesaItem.PrecoVenda, () => atendimentoMesaItem.PrecoUnitarioBruto, () => atendimentoMesaItem.PrecoUnitarioLiquido, () => atendimentoMesaItem.DescontoValor, () => atendimentoMesaItem.DescontoPercentual, () => atendimentoMesaItem.AcrescimoValor, () => atendimentoMesaItem.AcrescimoPercentual, () => atendimentoMesaItem.Quantidade, () => atendimentoMesaItem.PrecoTotalBruto, () => atendimentoMesaItem.PrecoTotalLiquido,
                            () => atendimentoMesaItem.IsKit, () => atendimentoMesaItem.ProdutoPrincipalId, () => atendimentoMesaItem.DataHora,
                            () => atendimentoMesaItem.VendedorId, () => atendimentoMesaItem.PontoVendaId,
                            () => atendimentoMesaItem.AtendimentoMesaPedidoId,
                            () => atendimentoMesaItem.Observacao, () => atendimentoMesaItem.HasAdicional
                        ),
                        DetachedCriteria.New(
                            () => atendimentoMesaItem.AtendimentoId == atendimentoId
                            , () => atendimentoMesaItem.EmpresaId == empresaId                            
                        ));

                    queryList.Add(queryAtendimentoMesaItem.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesaItem);

                    #endregion
                    #region produto adicional produto

                    // Add-on rows are linked to their product line by AtendimentoId and Item, and
                    // carry both add-on and modifier columns.
                    var atendimentoMesaItemAdicional = new AtendimentoItemAdicionalMesaPdvVW() { };
                    var queryAtendimentoMesaItemAdicional = em.Query(atendimentoMesaItemAdicional,
                        ExpressionList.New(
                            () => atendimentoMesaItemAdicional.AtendimentoId, () => atendimentoMesaItemAdicional.Item, () => atendimentoMesaItemAdicional.AtendimentoItemAdicionalId,
                            () => atendimentoMesaItemAdicional.ProdutoAdicionalCategoriaItemId, () => atendimentoMesaItemAdicional.ProdutoAdicionalId, () => atendimentoMesaItemAdicional.ProdutoAdicionalDescricao, () => atendimentoMesaItemAdicional.ProdutoBaseId, () => atendimentoMesaItemAdicional.QtdeEmbalagem,
                            () => atendimentoMesaItemAdicional.ProdutoAdicionalCategoriaItemModificadorId, () => atendimentoMesaItemAdicional.ProdutoAdicionalModificadorId, () => atendimentoMesaItemAdicional.ProdutoAdicionalModificadorDescricao, () => atendimentoMesaItemAdicional.ProdutoModificadorId, () => atendimentoMesaItemAdicional.QtdeEmbalagemModificador,
                            () => atendimentoMesaItemAdicional.ProdutoAdicionalTipo, () => atendimentoMesaItemAdicional.ProdutoAdicionalTipoDescricao, () => atendimentoMesaItemAdicional.Quantidade, () => atendimentoMesaItemAdicional.Valor,
                            () => atendimentoMesaItemAdicional.ValorTotal
                        ),
                        DetachedCriteria.New(
                            () => atendimentoMesaItemAdicional.AtendimentoId == atendimentoId
                            , () => atendimentoMesaItemAdicional.EmpresaId == empresaId
                        ));

                    queryList.Add(queryAtendimentoMesaItemAdicional.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesaItemAdicional);

                    #endregion
                    #region pedido

                    // Orders of the attendance with their creation, sending and printing
                    // timestamps.
                    var atendimentoMesaPedido = new AtendimentoMesaPedidoPdvVW() { };
                    var queryAtendimentoMesaPedido = em.Query(atendimentoMesaPedido,
                        ExpressionList.New(
                            () => atendimentoMesaPedido.Id, () => atendimentoMesaPedido.AtendimentoId,
                            () => atendimentoMesaPedido.VendedorId, () => atendimentoMesaPedido.PontoVendaId,
                            () => atendimentoMesaPedido.DataHora, () => atendimentoMesaPedido.DataHoraEnvio,
                            () => atendimentoMesaPedido.DataHoraImpressao
                        ),
                        DetachedCriteria.New(
                            () => atendimentoMesaPedido.AtendimentoId == atendimentoId
                            , () => atendimentoMesaPedido.EmpresaId == empresaId
                        ));

                    queryList.Add(queryAtendimentoMesaPedido.EntityInstance.TableAttribute.Description + postFix, queryAtendimentoMesaPedido);

                    #endregion
                }
                #endregion
            }
            // For n attendances this holds n entries in header-only mode and up to 8n in full
            // mode.
            return queryList;
        }


        /// <summary>
        /// Thin wrapper over PelnoDexIntegratorBusiness.ChecarLiberacao. Both callers pass the
        /// Restaurante module and false for isChecarCadastro.
        /// </summary>
        private static LiberacaoSistemaDtoResponse ChecarLiberacaoVeltatec(IEntityManager em, int empresaId, string modulo, bool isChecarCadastro = false)
        {
            return PelnoDexIntegratorBusiness.ChecarLiberacao(em, empresaId, modulo, isChecarCadastro);
        }
        #endregion
    }
}

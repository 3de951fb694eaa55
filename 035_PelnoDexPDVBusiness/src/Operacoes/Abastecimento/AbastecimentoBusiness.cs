/*
 * Supports the abastecimento flow at the point of sale. It reads open readings and bicos, creates
 * manual temporary abastecimentos, and turns them into closed Aferiacao records. It also records
 * the initial and final encerrante readings for each register opening and builds the text shown to
 * the operator. Methods without an IEntityManager parameter open and dispose their own manager,
 * and those that write wrap the work in a transaction that is rolled back and rethrown on any
 * exception. Overloads that receive an IEntityManager never begin or commit, so the caller owns
 * the transaction. The usual order is IncluirAbastecimentoTemp first, then either IncluirAferiacao
 * or AbortarInclusaoAferiacao for that same temp record.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.Operacoes.Financeiro;
using PelnoDex.PDV.Business.Operacoes.Generic;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro.Registradora;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;

namespace PelnoDex.PDV.Business.Operacoes.Abastecimento
{
    public static partial class AbastecimentoBusiness
    {
        #region Public Methods

        /// <summary>
        /// Returns the readings whose Estado is Aberto and whose VolumeTotal is above zero. Rows
        /// are sorted newest DataHora first, and Id descending breaks ties between rows with the
        /// same DataHora. expressionsUsed is passed to GetAllList unchanged.
        /// </summary>
        public static IList<AbastecimentoLeituraVW> GetAbastecimentoLeituraAbertoCollection(IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                AbastecimentoLeituraVW abastecimentoLeitura = new AbastecimentoLeituraVW();
                // Both sides of the Estado test are cast to Int32, so the criteria compare the
                // stored numeric value of the enum.
                return em.GetAllList(abastecimentoLeitura, OrderByDesc.NewArray(() => abastecimentoLeitura.DataHora, () => abastecimentoLeitura.Id), expressionsUsed, DetachedCriteria.New(() => (Int32)abastecimentoLeitura.Estado == (Int32)AbastecimentoEstadoEnum.Aberto
                                                                                                                                                                                                           && abastecimentoLeitura.VolumeTotal > 0));
            }
        }

        /// <summary>
        /// Every text builder below gets its line breaks here. Callers pass 2 where a blank line
        /// must separate two blocks of the message.
        /// </summary>
        private static string NewLine(int total = 1)
        {
            return StringUtils.NewLine(total);
        }

        /// <summary>
        /// Opens a manager only for the duration of the query and disposes it before the caller
        /// uses the returned list.
        /// </summary>
        public static IList<AbastecimentoBicoVO> GetAbastecimentoBicoCollection()
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                return GetAbastecimentoBicoCollection(em);
            }
        }

        /// <summary>
        /// Loads every bico, sorted by Descricao, together with the product description, unit and
        /// sale price. The caller can then show a price without a second query.
        /// </summary>
        public static IList<AbastecimentoBicoVO> GetAbastecimentoBicoCollection(IEntityManager em)
        {
            AbastecimentoBicoVO bico = new AbastecimentoBicoVO();

            ICollection<Expression<Func<Object>>> expressions = ExpressionList.New(
               () => bico.Bico,
               () => bico.Descricao,
               () => bico.BicoAlternativo,
               () => bico.Produto.Descricao,
               () => bico.Produto.Unidade,
               () => bico.Produto.PrecoVenda
           );

            return em.GetAllArray(bico, OrderBy.New(() => bico.Descricao), expressions);
        }

        /// <summary>
        /// Finds a single bico whose Bico code equals the given string, on the caller's manager.
        /// </summary>
        public static AbastecimentoBicoVO GetAbastecimentoBico(IEntityManager em, String bico, IEnumerable<Expression<Func<Object>>> expressionsUsed = null)
        {
            AbastecimentoBicoVO bicoVO = new AbastecimentoBicoVO();
            // A null expressionsUsed falls back to the same column set that
            // GetAbastecimentoBicoCollection loads, so the result has the same shape either way.
            expressionsUsed = expressionsUsed ?? ExpressionList.New(() => bicoVO.Bico, () => bicoVO.Descricao, () => bicoVO.BicoAlternativo, () => bicoVO.Produto.Descricao, () => bicoVO.Produto.PrecoVenda, () => bicoVO.Produto.Unidade);

            return em.GetEntityByCriteria(bicoVO, expressionsUsed, DetachedCriteria.New(() => bicoVO.Bico == bico));
        }

        /// <summary>
        /// Converts a temp record into a closed Aferiacao abastecimento and removes the temp. It
        /// has no transaction of its own: the caller must wrap it so that the delete, both saves
        /// and the final delete succeed or fail together.
        /// </summary>
        public static AbastecimentoVO IncluirAferiacao(IEntityManager em, AbastecimentoTempVO abastecimentoTemp, FinanceiroRegistradoraAberturaVO abertura, String observacao, SupervisorVO supervisor)
        {
            AbastecimentoVO abastecimento = new AbastecimentoVO();
            // Any abastecimento already holding this OrigemId and DataHora is deleted first. A
            // repeated call for the same temp record therefore replaces the earlier row instead of
            // adding a second one.
            em.Delete(abastecimento, DetachedCriteria.New(() => abastecimento.OrigemId == abastecimentoTemp.OrigemId,
                                                          () => abastecimento.DataHora == abastecimentoTemp.DataHora));

            // The operation is generated on the same manager, with the supervisor's DefaultText
            // and the observation. Its Id is reused as NumCOO further down.
            var operacao = OperacaoBusiness.GerarGravarOperacao(em, supervisor.DefaultText, observacao);

            AbastecimentoVO abastecimentoManual = new AbastecimentoVO();
            abastecimentoManual.Abertura = abertura;
            abastecimentoManual.Vendedor = abastecimentoTemp.Vendedor;
            abastecimentoManual.Operacao = operacao;
            abastecimentoManual.OrigemId = abastecimentoTemp.OrigemId;
            abastecimentoManual.Bico = abastecimentoTemp.Bico;
            abastecimentoManual.DataHora = abastecimentoTemp.DataHora;
            abastecimentoManual.PrecoTotal = abastecimentoTemp.PrecoTotal;
            abastecimentoManual.VolumeTotal = abastecimentoTemp.VolumeTotal;
            abastecimentoManual.Encerrante = abastecimentoTemp.Encerrante;
            abastecimentoManual.PrecoUnitario = abastecimentoTemp.PrecoUnitario;
            abastecimentoManual.IsLancamentoManual = abastecimentoTemp.IsLancamentoManual;
            abastecimentoManual.IsLancamentoLocal = abastecimentoTemp.IsLancamentoLocal;
            // Tipo Aferiacao together with Estado Fechado is exactly the pair that
            // GetEntidadesDeAfericaoParaExportacao filters on, so this record becomes eligible for
            // export.
            abastecimentoManual.Tipo = AbastecimentoTipoEnum.Aferiacao;
            abastecimentoManual.Estado = AbastecimentoEstadoEnum.Fechado;
            abastecimentoManual.NumCOO = operacao.Id.ToInteger();
            em.Save(abastecimentoManual);

            // The temp is deleted only after the permanent record has been saved. If that save
            // throws, the temp still exists once the caller rolls back.
            em.Delete(abastecimentoTemp);

            // For a local launch, the reading whose Id equals OrigemId is marked Fechado. Only the
            // Estado column is named in the Save, so the other columns of that reading are not
            // written.
            if (abastecimentoTemp.IsLancamentoLocal)
            {
                var abastecimentoLeitura = EntityUtils.NewLoaded<AbastecimentoLeituraVO>(abastecimentoTemp.OrigemId);
                abastecimentoLeitura.Estado = AbastecimentoEstadoEnum.Fechado;
                em.Save(abastecimentoLeitura, () => abastecimentoLeitura.Estado);
            }

            return abastecimentoManual;
        }

        /// <summary>
        /// Undoes a pending aferiacao. It uses the same OrigemId and DataHora criteria as
        /// IncluirAferiacao to delete any abastecimento already written, then deletes the temp, all
        /// in one transaction. The reading referred to by OrigemId is left as it is.
        /// </summary>
        public static void AbortarInclusaoAferiacao(AbastecimentoTempVO abastecimentoTemp)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AbastecimentoVO abastecimento = new AbastecimentoVO();
                    em.Delete(abastecimento, DetachedCriteria.New(() => abastecimento.OrigemId == abastecimentoTemp.OrigemId,
                                                                  () => abastecimento.DataHora == abastecimentoTemp.DataHora));

                    em.Delete(abastecimentoTemp);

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
        /// Lists closed Aferiacao abastecimentos for export. Each row carries its bico, the
        /// abertura Id, the RegistradoraAberturaGestorId and the register Id.
        /// </summary>
        public static IList<AbastecimentoVO> GetEntidadesDeAfericaoParaExportacao(Double? aberturaId)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                AbastecimentoVO abastecimento = new AbastecimentoVO();
                DetachedCriteria criteria = DetachedCriteria.New(() => (Int32)abastecimento.Tipo == (Int32)AbastecimentoTipoEnum.Aferiacao,
                                                                 () => (Int32)abastecimento.Estado == (Int32)AbastecimentoEstadoEnum.Fechado);
                // When aberturaId is null, no abertura filter is added and records from every
                // opening are returned.
                if (aberturaId.HasValue)
                {
                    criteria.Add(() => abastecimento.Abertura.Id == aberturaId);
                }

                ICollection<Expression<Func<Object>>> expressions = ExpressionList.New(
                    () => abastecimento,
                    () => abastecimento.Bico,
                    () => abastecimento.Abertura.Id,
                    () => abastecimento.Abertura.RegistradoraAberturaGestorId,
                    () => abastecimento.Abertura.Registradora.Id
                );

                return em.GetAllArray(abastecimento, expressions, criteria);
            }
        }

        /// <summary>
        /// Matches on OrigemId alone, with no Tipo or Estado filter. It loads the same columns as
        /// the export list above.
        /// </summary>
        public static AbastecimentoVO GetEntidadeDeAfericaoParaExportacao(AbastecimentoTempVO abastecimentoTemp)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                AbastecimentoVO abastecimento = new AbastecimentoVO();
                DetachedCriteria criteria = DetachedCriteria.New(() => abastecimento.OrigemId == abastecimentoTemp.OrigemId);

                ICollection<Expression<Func<Object>>> expressions = ExpressionList.New(
                    () => abastecimento,
                    () => abastecimento.Bico,
                    () => abastecimento.Abertura.Id,
                    () => abastecimento.Abertura.RegistradoraAberturaGestorId,
                    () => abastecimento.Abertura.Registradora.Id
                );

                return em.GetEntityByCriteria(abastecimento, expressions, criteria);
            }
        }

        /// <summary>
        /// Records a manual abastecimento as a temp row with Estado EmAberto and IsLancamentoManual
        /// set. Its encerrante is computed by adding volumeTotal to the last known encerrante of
        /// the same bico within the operator's open register opening.
        /// </summary>
        public static AbastecimentoTempVO IncluirAbastecimentoTemp(AbastecimentoBicoVO bico, OperadorVO operador, VendedorVO vendedor, Decimal precoUnitario, Decimal volumeTotal, Decimal precoTotal)
        {
            AbastecimentoTempVO abastecimentoTemp;
            Decimal encerrante;
            String strIdentifier;
            AbastecimentoVO abastecimentoManual;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    // Id and OrigemId both come from this twelve-digit timestamp, which has a
                    // resolution of one second. IncluirAferiacao later looks up the saved record
                    // by that OrigemId.
                    strIdentifier = DateTime.Now.ToString("yyMMddHHmmss");
                    // The open opening for this operator sets the scope of both the
                    // previous-abastecimento lookup and the initial-reading lookup.
                    FinanceiroRegistradoraAberturaVO abertura = FinanceiroRegistradoraMovimentoBusiness.GetAberturaNaoEncerrada(em, operador);

                    AbastecimentoVO abastecimentoAfericaoManual = new AbastecimentoVO();
                    // Reads only Encerrante from the single most recent abastecimento of this bico
                    // in this opening, ordered by Id descending with offset 0 and one row.
                    abastecimentoManual = em.Query(abastecimentoAfericaoManual,
                                                   ExpressionList.New(() => abastecimentoAfericaoManual.Encerrante),
                                                   DetachedCriteria.New(() => abastecimentoAfericaoManual.Bico.Id == bico.Id,
                                                                        () => abastecimentoAfericaoManual.Abertura.Id == abertura.Id),
                                                   OrderByDesc.New(() => abastecimentoAfericaoManual.Id),
                                                   0,
                                                   1)
                                             .ToArray<AbastecimentoVO>()
                                             .FirstOrDefault();

                    // Example: a previous encerrante of 1000.500 plus a volume of 20.000 gives
                    // 1020.500.
                    if (abastecimentoManual != null)
                    {
                        encerrante = volumeTotal + abastecimentoManual.Encerrante;
                    }
                    else
                    {
                        // When the bico has no abastecimento in this opening yet, the base is the
                        // initial reading. With no initial reading either, the base is zero and
                        // the encerrante equals volumeTotal.
                        AbastecimentoEncerranteLeituraInicialVO encerranteLeituraInicial = GetAbastecimentoEncerranteLeituraInicialBico(em, bico, abertura);
                        encerrante = volumeTotal + (encerranteLeituraInicial?.Encerrante ?? Decimal.Zero);
                    }

                    Double identifier = strIdentifier.ToDouble();
                    abastecimentoTemp = new AbastecimentoTempVO()
                    {
                        Id = identifier,
                        OrigemId = identifier,
                        Bico = bico,
                        DataHora = DateTime.Now,
                        PrecoTotal = precoTotal,
                        VolumeTotal = volumeTotal,
                        PrecoUnitario = precoUnitario,
                        Estado = AbastecimentoEstadoTempEnum.EmAberto,
                        Vendedor = vendedor,
                        Encerrante = encerrante,
                        IsLancamentoManual = true
                    };
                    // The temp row is committed before it is returned. On any failure the
                    // transaction is rolled back and the exception propagates, so no unsaved
                    // record reaches the caller.
                    em.Save(abastecimentoTemp);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return abastecimentoTemp;
        }

        /// <summary>
        /// Updates IsBloqueado on the AbastecimentoLeituraVO row whose Id is abastecimentoId, in
        /// its own transaction.
        /// </summary>
        public static void BloquearDesbloquearAbastecimentoTemp(Double abastecimentoId, Boolean isBloqueado)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AbastecimentoLeituraVO abastecimento = new AbastecimentoLeituraVO();
                    abastecimento.IsBloqueado = isBloqueado;

                    // The UPDATE writes only the column named in Set. An Id that
                    // matches no row updates nothing and raises no error.
                    UpdateCommand update = UpdateCommand.Update(em, abastecimento).Set(() => abastecimento.IsBloqueado).Where(DetachedCriteria.New(() => abastecimento.Id == abastecimentoId));
                    update.Execute();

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
        /// Runs the manager-based overload inside a single transaction. Either every Id in the list
        /// gets the new Estado, or none does.
        /// </summary>
        public static void AlterarEstadoAbastecimento(IList<Double> abastecimentoIds, AbastecimentoEstadoEnum estado)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AlterarEstadoAbastecimento(em, abastecimentoIds, estado);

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
        /// NewLoaded builds an entity carrying only the given Id, and the Save names only Estado.
        /// This changes one column without loading the row first.
        /// </summary>
        public static void AlterarEstadoAbastecimento(Double abastecimentoId, AbastecimentoEstadoEnum estado)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    AbastecimentoVO abastecimento = EntityUtils.NewLoaded<AbastecimentoVO>(abastecimentoId);
                    abastecimento.Estado = estado;
                    em.Save(abastecimento, () => abastecimento.Estado);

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
        /// Upserts one initial encerrante reading per entry on the caller's manager. Each key is a
        /// bico Id and each value is the reading. The DataHora of each reading is the opening's
        /// DataHoraAbertura.
        /// </summary>
        public static void EfetuarLeituraEncerranteInicial(IEntityManager em, IDictionary<Double, Decimal> leituraEncerranteInicialCollection, FinanceiroRegistradoraAberturaVO registradoraAbertura)
        {
            foreach (var item in leituraEncerranteInicialCollection)
            {
                AbastecimentoBicoVO bico = EntityUtils.NewLoaded<AbastecimentoBicoVO>(item.Key);
                AbastecimentoEncerranteLeituraInicialVO encerranteLeituraInicial = new AbastecimentoEncerranteLeituraInicialVO();
                // Only the Id of an existing reading for this bico and opening is loaded. That Id
                // is enough for the following Save to update the row instead of inserting another
                // one.
                encerranteLeituraInicial = em.GetEntityByCriteria(encerranteLeituraInicial,
                                                            ExpressionList.New(() => encerranteLeituraInicial.Id),
                                                            DetachedCriteria.New(() => encerranteLeituraInicial.Bico.Id == bico.Id,
                                                                                 () => encerranteLeituraInicial.RegistradoraAbertura.Id == registradoraAbertura.Id));
                // A null result means no reading exists yet, so a new entity is created and the
                // Save inserts it.
                encerranteLeituraInicial = encerranteLeituraInicial ?? new AbastecimentoEncerranteLeituraInicialVO();
                encerranteLeituraInicial.Bico = bico;
                encerranteLeituraInicial.Encerrante = item.Value;
                encerranteLeituraInicial.RegistradoraAbertura = registradoraAbertura;
                encerranteLeituraInicial.DataHora = registradoraAbertura.DataHoraAbertura;

                em.Save(encerranteLeituraInicial);
            }
        }

        /// <summary>
        /// Returns the whole initial reading for one bico in one opening. When none is found,
        /// IncluirAbastecimentoTemp treats the base as zero.
        /// </summary>
        public static AbastecimentoEncerranteLeituraInicialVO GetAbastecimentoEncerranteLeituraInicialBico(IEntityManager em, AbastecimentoBicoVO bico, FinanceiroRegistradoraAberturaVO abertura)
        {
            AbastecimentoEncerranteLeituraInicialVO encerranteLeituraInicialVO = new AbastecimentoEncerranteLeituraInicialVO();

            return em
            .GetEntityByCriteria(
                encerranteLeituraInicialVO,
                ExpressionList.New(() => encerranteLeituraInicialVO),
                DetachedCriteria.New(() => encerranteLeituraInicialVO.Bico.Id == bico.Id,
                                     () => encerranteLeituraInicialVO.RegistradoraAbertura.Id == abertura.Id)
            );
        }

        /// <summary>
        /// Returns every initial reading recorded for the given opening, one per bico when
        /// EfetuarLeituraEncerranteInicial was used to write them.
        /// </summary>
        public static IList<AbastecimentoEncerranteLeituraInicialVO> GetAbastecimentoEncerranteLeituraInicialCollecton(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura)
        {
            AbastecimentoEncerranteLeituraInicialVO encerranteLeituraInicialVO = new AbastecimentoEncerranteLeituraInicialVO();

            return em
            .GetAllArray(encerranteLeituraInicialVO, ExpressionList.New(
                () => encerranteLeituraInicialVO
            ),
            DetachedCriteria.New(() => encerranteLeituraInicialVO.RegistradoraAbertura.Id == abertura.Id));
        }

        /// <summary>
        /// Mirrors EfetuarLeituraEncerranteInicial for final readings. It looks up the existing row
        /// for each bico and opening, reuses or creates it, and overwrites it. DataHora is again
        /// taken from DataHoraAbertura.
        /// </summary>
        public static void EfetuarLeituraEncerranteFinal(IEntityManager em, IDictionary<Double, Decimal> leituraEncerranteFinalCollection, FinanceiroRegistradoraAberturaVO registradoraAbertura)
        {
            foreach (var item in leituraEncerranteFinalCollection)
            {
                AbastecimentoBicoVO bico = EntityUtils.NewLoaded<AbastecimentoBicoVO>(item.Key);
                AbastecimentoEncerranteLeituraFinalVO encerranteLeituraFinal = new AbastecimentoEncerranteLeituraFinalVO();
                encerranteLeituraFinal = em.GetEntityByCriteria(encerranteLeituraFinal,
                                                            ExpressionList.New(() => encerranteLeituraFinal.Id),
                                                            DetachedCriteria.New(() => encerranteLeituraFinal.Bico.Id == bico.Id,
                                                                                 () => encerranteLeituraFinal.RegistradoraAbertura.Id == registradoraAbertura.Id));
                encerranteLeituraFinal = encerranteLeituraFinal ?? new AbastecimentoEncerranteLeituraFinalVO();
                encerranteLeituraFinal.Bico = bico;
                encerranteLeituraFinal.Encerrante = item.Value;
                encerranteLeituraFinal.RegistradoraAbertura = registradoraAbertura;
                encerranteLeituraFinal.DataHora = registradoraAbertura.DataHoraAbertura;

                em.Save(encerranteLeituraFinal);
            }
        }

        /// <summary>
        /// Returns null when abertura is null. It also returns null when the bico has no
        /// abastecimento in that opening, which lets the caller tell "no data" apart from a zero
        /// reading.
        /// </summary>
        public static Decimal? GetUltimoEncerrantePorRegistradoraAberta(IEntityManager em, AbastecimentoBicoVO bico, FinanceiroRegistradoraAberturaVO abertura)
        {
            if (abertura == null)
            {
                return null;
            }

            AbastecimentoVO abastecimento = new AbastecimentoVO();
            // Here the query orders by Encerrante descending, so the result is the highest
            // reading. IncluirAbastecimentoTemp instead takes the row with the highest Id.
            abastecimento = em.Query(abastecimento,
                                         ExpressionList.New(() => abastecimento.Encerrante),
                                         DetachedCriteria.New(() => abastecimento.Bico.Id == bico.Id,
                                                              () => abastecimento.Abertura.Id == abertura.Id),
                                         OrderByDesc.New(() => abastecimento.Encerrante),
                                         0,
                                         1)
                               .ToArray<AbastecimentoVO>()
                               .FirstOrDefault();

            return abastecimento?.Encerrante;
        }
        /// <summary>
        /// Unlike the open-opening variant, this returns zero both when abertura is null and when
        /// no final reading exists, so callers cannot tell those cases apart.
        /// </summary>
        public static Decimal GetUltimoEncerrantePorRegistradoraFechada(IEntityManager em, AbastecimentoBicoVO bico, FinanceiroRegistradoraAberturaVO abertura)
        {
            if (abertura == null)
            {
                return Decimal.Zero;
            }

            AbastecimentoEncerranteLeituraFinalVO encerranteLeituraFinal = new AbastecimentoEncerranteLeituraFinalVO();
            // The query has no ordering and takes the first row. EfetuarLeituraEncerranteFinal
            // keeps one final reading per bico and opening.
            encerranteLeituraFinal = em.Query(encerranteLeituraFinal,
                                         ExpressionList.New(() => encerranteLeituraFinal.Encerrante),
                                         DetachedCriteria.New(() => encerranteLeituraFinal.Bico.Id == bico.Id,
                                                              () => encerranteLeituraFinal.RegistradoraAbertura.Id == abertura.Id),
                                         0,
                                         1)
                               .ToArray<AbastecimentoEncerranteLeituraFinalVO>()
                               .FirstOrDefault();

            return encerranteLeituraFinal?.Encerrante ?? Decimal.Zero;
        }

        /// <summary>
        /// Returns the movement view rows for one opening, sorted by bico Id. When expressions is
        /// null, the full row plus the bico Id, Bico and BicoAlternativo is loaded.
        /// </summary>
        public static IList<AbastecimentoBicoMovimentacaoVW> GetAbastecimentoMovimentacaoCollection(IEntityManager em, Double registradoraAberturaId, IEnumerable<Expression<Func<Object>>> expressions = null)
        {
            AbastecimentoBicoMovimentacaoVW abastecimentoMovimentacaoVO = new AbastecimentoBicoMovimentacaoVW();
            expressions = expressions ?? ExpressionList.New(() => abastecimentoMovimentacaoVO,
                                                            () => abastecimentoMovimentacaoVO.Bico.Id,
                                                            () => abastecimentoMovimentacaoVO.Bico.Bico,
                                                            () => abastecimentoMovimentacaoVO.Bico.BicoAlternativo);

            return em.GetAllArray(abastecimentoMovimentacaoVO, OrderBy.New(() => abastecimentoMovimentacaoVO.Bico.Id), expressions, DetachedCriteria.New(() => abastecimentoMovimentacaoVO.RegistradoraAbertura.Id == registradoraAberturaId));
        }

        public static IList<AbastecimentoBicoMovimentacaoVW> GetAbastecimentoMovimentacaoCollection(IEntityManager em, FinanceiroRegistradoraAberturaVO abertura, IEnumerable<Expression<Func<Object>>> expressions = null)
        {
            // abertura.Id.Value throws InvalidOperationException when the opening has no Id yet.
            return GetAbastecimentoMovimentacaoCollection(em, abertura.Id.Value, expressions);
        }

        /// <summary>
        /// Wraps the manager-based overload, which takes a list of Ids, in its own transaction.
        /// </summary>
        private static void DeleteAllAbastecimentoTemp(IList<Double> abastecimentoIds)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity), null))
            {
                try
                {
                    em.BeginTransaction();

                    DeleteAllAbastecimentoTemp(em, abastecimentoIds);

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
        /// Removes every temp row at once, whatever its Estado.
        /// </summary>
        public static void DeleteAllAbastecimentoTemp()
        {
            EntityUtils.DeleteAllSingleOperation(new AbastecimentoTempVO());
        }

        /// <summary>
        /// Builds the two-character bico label. A non-empty BicoAlternativo is passed through
        /// StrMax(2); otherwise the numeric Id is converted to text. PadLeft only adds characters
        /// and never removes any. Examples: Id 3 with no alternative gives "03", Id 12 gives "12",
        /// and an alternative of "7" gives "07".
        /// </summary>
        public static String GetBicoId(String bicoAlternativoId, Double bicoId)
        {
            String bico;

            if (String.IsNullOrEmpty(bicoAlternativoId))
            {
                bico = Convert.ToString(bicoId);
            }
            else
            {
                bico = bicoAlternativoId.StrMax(2);
            }

            return bico.PadLeft(2, '0');
        }

        public static String GetBicoId(AbastecimentoBicoVO bico)
        {
            return GetBicoId(bico.BicoAlternativo, bico.Id);
        }

        public static String GetBicoId(VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            return GetBicoId(vendaItemAbastecimento.BicoAlternativo, vendaItemAbastecimento.BicoId);
        }

        /// <summary>
        /// Example: a quantidadeTotal of 1 adds nothing, while 3 appends a line reading "Quantidade
        /// Total: 3".
        /// </summary>
        public static String FormatExtra(String extra, Decimal volumeTotal, Decimal precoTotal, Int32 quantidadeTotal)
        {
            String str = FormatExtra(extra, volumeTotal, precoTotal);
            if (quantidadeTotal > 1)
            {
                str += String.Format("{0}Quantidade Total: {1}", NewLine(), quantidadeTotal);
            }
            return str;
        }

        /// <summary>
        /// Appends the volume and the currency value to extra, each on its own line. The value is
        /// formatted with 2 decimal places.
        /// </summary>
        public static String FormatExtra(String extra, Decimal volumeTotal, Decimal precoTotal)
        {
            return extra +
                   NewLine() + "Volume Total: " + FormaterUtils.FormatDecimal(volumeTotal) +
                   NewLine() + "Valor Total: " + FormaterUtils.FormatCurrency(precoTotal, 2);
        }

        /// <summary>
        /// Same layout as FormatExtra but with a bico line first. Each line is prefixed with "* "
        /// so it matches the bulleted messages below.
        /// </summary>
        public static String FormatExtraBico(String bicoId, Decimal volumeTotal, Decimal precoTotal)
        {
            return "* Bico: " + FormaterUtils.FormatString(bicoId) +
                   NewLine() + "* Volume Total: " + FormaterUtils.FormatDecimal(volumeTotal) +
                   NewLine() + "* Valor Total: " + FormaterUtils.FormatCurrency(precoTotal, 2);
        }

        /// <summary>
        /// Builds the message for an abastecimento already tied to a venda. A header and a venda
        /// line are each followed by a blank line, then come the bico, volume and value block, the
        /// Ids, the date and the operator. The last line has no trailing line break.
        /// </summary>
        public static String GetMensagemDeAbastecimentoEmVendaValida(VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            String bico = GetBicoId(vendaItemAbastecimento);
            Decimal volumeTotal = vendaItemAbastecimento.VolumeTotal;
            Decimal precoTotal = vendaItemAbastecimento.PrecoTotal;
            String extra = FormatExtraBico(bico, volumeTotal, precoTotal);

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("Abastecimento contido em Venda.{0}", NewLine(2));
            sb.AppendFormat("* Venda: {0}{1}", vendaItemAbastecimento.VendaId, NewLine(2));
            sb.AppendFormat("{0}{1}", extra, NewLine());
            sb.AppendFormat("* Abast ID: {0}{1}", vendaItemAbastecimento.AbastecimentoId, NewLine());
            sb.AppendFormat("* Abast Origem ID: {0}{1}", vendaItemAbastecimento.AbastecimentoOrigemId, NewLine());
            sb.AppendFormat("* Data/Hora: {0}{1}", FormaterUtils.FormatDateTime(vendaItemAbastecimento.DataHora), NewLine());
            sb.AppendFormat("* Operador: {0}", vendaItemAbastecimento.OperadorId);

            return sb.ToString();
        }

        /// <summary>
        /// A shorter message for a venda that is open or was not sent. It ends with the bico,
        /// volume and value block followed by one line break.
        /// </summary>
        public static String GetMensagemDeAbastecimentoEmVendaAbertaOuNaoEnviada(VendaItemAbastecimentoVW vendaItemAbastecimento)
        {
            String bico = GetBicoId(vendaItemAbastecimento);
            Decimal volumeTotal = vendaItemAbastecimento.VolumeTotal;
            Decimal precoTotal = vendaItemAbastecimento.PrecoTotal;
            String extra = FormatExtraBico(bico, volumeTotal, precoTotal);

            return @"Abastecimento contido em venda aberta ou não enviada para o Sistema Gestos."
                   + NewLine(2) + extra + NewLine();
        }
        #endregion
    }
}

/*
 * Manages data-receiving schedules. It creates pending schedules from timestamp ids, marks them
 * completed or expired, deletes those still pending, and reads one by id. The categories to
 * receive (settings, products, clients) are parsed from a semicolon list in the global
 * preferences. The parsed result is cached in a static field that is never reset, so a later
 * change to that preference is not seen while the process runs. Each write opens its own entity
 * manager and transaction, and rolls back and rethrows on failure.
 */
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Sistema;
using PelnoDex.PDV.Domain.Enums;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data;
using Veltatec.Base.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data.Utils;
using System.Linq.Expressions;
using System.Globalization;

namespace PelnoDex.PDV.Business.Cadastros.Sistema
{
    public static class RecebimentoDadosAgendamentoBusiness
    {
        #region Variáveis estáticas
        /// <summary>
        /// Filled on first use by GetRecebimentoDadosCategoriasTabelas and never cleared
        /// afterwards.
        /// </summary>
        private static RecebimentoDadosCategoriasTabelas recebimentoDadosCategoriasTabelas;
        #endregion

        #region Métodos estáticos privados

        private static RecebimentoDadosCategoriasTabelas GetRecebimentoDadosCategoriasTabelas()
        {
            if (recebimentoDadosCategoriasTabelas == null)
            {
                var categoriasTabelas = new RecebimentoDadosCategoriasTabelas();
                var preferences = new SistemaGlobalOperPreferencesVO();
                using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
                {
                    // Loads only the category-list column, from offset 0 with a limit of one row.
                    preferences = em.Query(preferences, ExpressionList.New<Expression<Func<object>>>(() => preferences.SistemaRecebimentoDadosCategoriasTabelas), 0, 1).ToArray<SistemaGlobalOperPreferencesVO>().FirstOrDefault();
                }

                if (preferences == null)
                {
                    // The cache stays null on this path, so the next call queries the database
                    // again.
                    throw new InvalidOperationException("Preferências da empresa não econtrada.");
                }

                // Empty entries are dropped, so "Produtos;Clientes;" gives two entries.
                var tabelas = preferences.SistemaRecebimentoDadosCategoriasTabelas.Split(';').Where(x => !StringUtils.IsEmpty(x));
                foreach (var tabela in tabelas)
                {
                    // Each entry is lowercased after RemoveSpecials before matching, so "Produtos"
                    // matches "produtos". Names that match none of the three are ignored.
                    string tabelaTexto = StringUtils.RemoveSpecials(tabela).ToLower();

                    if (tabelaTexto.Equals("configuracoes"))
                    {
                        categoriasTabelas.IsReceberConfiguracoes = true;
                    }
                    else if (tabelaTexto.Equals("produtos"))
                    {
                        categoriasTabelas.IsReceberProdutos = true;
                    }
                    else if (tabelaTexto.Equals("clientes"))
                    {
                        categoriasTabelas.IsReceberClientes = true;
                    }
                }

                recebimentoDadosCategoriasTabelas = categoriasTabelas;
            }

            return recebimentoDadosCategoriasTabelas;
        }

        #endregion

        #region Métodos estáticos públicos
        public static void GerarAgendamentoRecebimentoDados(IList<string> dataHoraIds, string usuarioAgendamento)
        {
            // An empty list returns without opening the database.
            if (dataHoraIds.Count == 0)
            {
                return;
            }
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // Every schedule in the batch gets the same category flags. If loading them
                    // throws, the transaction is rolled back.
                    var categoriasTabelas = GetRecebimentoDadosCategoriasTabelas();
                    foreach (var dataHoraId in dataHoraIds)
                    {
                        // Each id must be a 12-digit timestamp with minute precision. A malformed
                        // id throws FormatException, which rolls back every schedule saved earlier
                        // in the same batch.
                        var dataHoraAgendamento = DateTime.ParseExact(dataHoraId, "yyyyMMddHHmm", CultureInfo.InvariantCulture);
                        var model = new SistemaRecebimentoDadosAgendamentoVO
                        {
                            DataHoraId = dataHoraId,
                            DataHoraAgendamento = dataHoraAgendamento,
                            UsuarioAgendamento = usuarioAgendamento,
                            IsReceberConfiguracoes = categoriasTabelas.IsReceberConfiguracoes,
                            IsReceberProdutos = categoriasTabelas.IsReceberProdutos,
                            IsReceberClientes = categoriasTabelas.IsReceberClientes,
                            Estado = RecebimentoDadosAgendamentoEstadoEnum.EmEspera,
                        };
                        em.Save(model);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ConcretizarAgendamentoRecebimentoDados(SistemaRecebimentoDadosAgendamentoVO agendamento, string usuarioRecebimento)
        {
            // Marks the schedule as completed with a success message.
            FinalizarAgendamentoRecebimentoDados(agendamento, usuarioRecebimento, "Recebimento de dados efetuado com sucesso", RecebimentoDadosAgendamentoEstadoEnum.Concretizado);
        }

        public static void ExpirarAgendamentoRecebimentoDados(SistemaRecebimentoDadosAgendamentoVO agendamento, string usuarioRecebimento)
        {
            // Marks the schedule as expired with an expiry message.
            FinalizarAgendamentoRecebimentoDados(agendamento, usuarioRecebimento, "Recebimento de dados expirado", RecebimentoDadosAgendamentoEstadoEnum.Expirado);
        }

        private static void FinalizarAgendamentoRecebimentoDados(SistemaRecebimentoDadosAgendamentoVO agendamento, string usuarioRecebimento, string mensagem, RecebimentoDadosAgendamentoEstadoEnum estado)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    // These fields are set on the caller's object before saving, so the in-memory
                    // object keeps the new values even if the save is rolled back.
                    // DataHoraRecebimento uses local time.
                    agendamento.DataHoraRecebimento = DateTime.Now;
                    agendamento.UsuarioRecebimento = usuarioRecebimento;
                    agendamento.Mensagem = mensagem;
                    agendamento.Estado = estado;

                    // Passing the four expressions limits the save to those columns; the rest of
                    // the schedule row is left as stored.
                    em.Save(agendamento,
                        () => agendamento.DataHoraRecebimento,
                        () => agendamento.UsuarioRecebimento,
                        () => agendamento.Mensagem,
                        () => agendamento.Estado);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void ApagarTodosAgendamentosRecebimentoDadosPendentes()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var agendamento = new SistemaRecebimentoDadosAgendamentoVO();
                    // Deletes only schedules still in the EmEspera state; completed and expired
                    // rows are kept.
                    var criteria = DetachedCriteria.New(() => agendamento.Estado == RecebimentoDadosAgendamentoEstadoEnum.EmEspera);
                    em.Delete(agendamento, criteria);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static SistemaRecebimentoDadosAgendamentoVO GetAgendamentoRecebimentoDadosById(double agendamentoId, IEnumerable<Expression<Func<object>>> expressions = null)
        {
            using (var dbm = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var agendamento = new SistemaRecebimentoDadosAgendamentoVO();
                // Without explicit expressions, only the three category flags are loaded. Callers
                // must pass expressions to get any other column.
                expressions = expressions ?? ExpressionList.New<Expression<Func<object>>>(
                        () => agendamento.IsReceberConfiguracoes,
                        () => agendamento.IsReceberProdutos,
                        () => agendamento.IsReceberClientes
                    );
                // The key criterion is built from the id through SerializeFirstKeyValue. The
                // entity manager is disposed once the entity is returned.
                return EntityUtils.GetEntityByCriteria(dbm, agendamento, expressions, DetachedCriteria.NewFromKeys(agendamento, EntityUtils.SerializeFirstKeyValue(agendamentoId)));
            }
        }
        #endregion

        #region Inner
        /// <summary>
        /// Holds the three category flags parsed from the preference; each stays false unless its
        /// name appears in the list.
        /// </summary>
        private sealed class RecebimentoDadosCategoriasTabelas
        {
            public bool IsReceberConfiguracoes { get; set; }
            public bool IsReceberProdutos { get; set; }
            public bool IsReceberClientes { get; set; }
        }
        #endregion
    }
}

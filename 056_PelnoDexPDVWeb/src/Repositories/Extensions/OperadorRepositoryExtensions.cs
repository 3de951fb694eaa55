/*
 * Builds query definitions for reading operators and their load settings from the management
 * system, plus the rules that check operator rows. OperadorCsvQueryTyple returns a query together
 * with two closures. One closure checks the whole loaded list, and the other checks and normalizes
 * a single operator. Both closures capture the repository, so their messages and some rules differ
 * when it is a SafeRepository. The closures do not run the query themselves; the caller passes the
 * loaded rows in.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Operador;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Safe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    internal static class OperadorRepositoryExtensions
    {
        // ##### Querys #####

        /// <summary>
        /// Query de CSV
        /// </summary>
        /// <typeparam name="T">Entidade</typeparam>
        /// <param name="model">Entidade</param>
        /// <param name="tableName">Nome da tabela</param>
        /// <param name="empresaId">Id da empresa</param>
        /// <returns></returns>
        private static Query<T> OperadorCsvQuery<T>(this T model, string tableName, int? empresaId) where T : Operador
        {
            // Selects only the columns the CSV needs and orders by Id, so rows come back in a
            // stable order.
            var query = model.Of(tableName).Select(
                m => (object)m.Id,
                m => (object)m.Nome,
                m => (object)m.Senha,
                m => (object)m.VendedorId,
                m => (object)m.RegistradoraId,
                m => (object)m.TesourariaId
            ).OrderBy(m => (object)m.Id);

            // The company condition is added only when empresaId has a value; a null id leaves
            // operators of every company in the query.
            if (empresaId.HasValue) query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        /// <summary>
        /// Query de CSV
        /// </summary>
        /// <typeparam name="TRep">Tipo de repositório</typeparam>
        /// <param name="repository">Repositório</param>
        /// <param name="tableName">Nome da tabela</param>
        /// <param name="empresaId">Id da empresa</param>
        /// <returns></returns>
        public static (Query<Operador>, Action<IEnumerable<Operador>>, Action<Operador>) OperadorCsvQueryTyple<TRep>(
            this TRep repository, string tableName, int? empresaId = null) where TRep : IRepository, IOperadorRepository
        {
            var query = new Operador().OperadorCsvQuery(tableName, empresaId);

            // Checks across all rows: the list must not be empty, and no register may be assigned
            // to more than one operator.
            void ValidateAll(IEnumerable<Operador> entities)
            {
                // Picks the noun used in the messages: "operador" for SafeRepository, "usuário"
                // for any other repository.
                var tipoRepositorio = repository is SafeRepository ? "operador" : "usuário";
                // Throws before any grouping when the sequence is empty.
                repository.EntitiesCountValidator(entities, $"operador(es) de PDV cadastrado(s)");

                // Agrupa por registradora
                var entitiesPorRegistradora = entities.Where(operador => operador.RegistradoraId.HasValue).
                    GroupBy(operador => operador.RegistradoraId).
                    ToDictionary(key => key.Key.Value, value => value.ToList());

                // Erro para operadores referenciando mesma registradora
                var entitiesPorRegistradoraRepetida = entitiesPorRegistradora.FirstOrDefault(item => item.Value.Count > 1);
                // FirstOrDefault on the dictionary yields a default pair with a null Value when no
                // group has more than one operator, so a null Value means there is no duplicate.
                // Operators without a RegistradoraId were filtered out and never count.
                if (entitiesPorRegistradoraRepetida.Value != null)
                {
                    var sb = new StringBuilder();
                    // Only the first duplicated register found is reported. For example, if
                    // operators 1 and 2 both use register 5, the message names register 5 and then
                    // lists both operators.
                    sb.AppendFormat("A resgistradora '{0}' está referenciada em mais de um {1} no Sistema Gestor ({2}).{3}",
                        entitiesPorRegistradoraRepetida.Key, tipoRepositorio, repository.ToString(), NewLine<TRep>(2));

                    foreach (var item in entitiesPorRegistradoraRepetida.Value)
                    {
                        // Each operator sharing the register becomes one bullet line with its Id
                        // and Nome.
                        sb.AppendFormat("* {0} ({1}){2}", item.Id, item.Nome, NewLine<TRep>(1));
                    }

                    // A single exception carries the full list built above.
                    throw new InvalidOperationException(sb.ToString());
                }
            }

            // Per-row check: the row must have a seller, a register and a treasury link, and its
            // name and password are normalized in place.
            void ValidateItem(Operador operador)
            {
                var tipoRepositorio = repository is SafeRepository ? "operador" : "usuário";

                // A null id and a zero id are both treated as unlinked; the same rule applies to
                // the register and treasury checks below.
                if (!operador.VendedorId.HasValue || operador.VendedorId == 0)
                    throw new InvalidOperationException($"O {tipoRepositorio} '{operador.Id}' ({operador}) não está vinculado a nenhum vendedor no Sistema Gestor ({repository}).");

                if (!operador.RegistradoraId.HasValue || operador.RegistradoraId == 0)
                    throw new InvalidOperationException($"O {tipoRepositorio} '{operador.Id}' ({operador}) não está vinculado a nenhuma registradora no Sistema Gestor ({repository}).");

                // A missing treasury link fails for every repository, but the message differs:
                // non-safe repositories report the register's closing account instead.
                if (!operador.TesourariaId.HasValue || operador.TesourariaId == 0)
                {
                    if (repository is SafeRepository)
                        throw new InvalidOperationException($"O {tipoRepositorio} '{operador.Id}' ({operador}) não está vinculado a nenhuma tesouraria no Sistema Gestor ({repository}).");
                    else
                        throw new InvalidOperationException($"O caixa conta '{operador.RegistradoraId}' do operador '{operador.Id}' ({operador}) não está vinculado a nenhum caixa conta fechamento no Sistema Gestor ({repository}).");
                }

                // Uses the parameterless-lambda overload: it reads Nome through the closure and
                // writes the cleaned value back through the property. This runs only after every
                // link check has passed.
                operador.RemoveInvalidChars(() => operador.Nome);

                // For SafeRepository, Senha is replaced by its encrypted form on the same object.
                if (repository is SafeRepository)
                    operador.Senha = EncryptUtils.Encrypt(operador.Senha);
            }

            return (query, ValidateAll, ValidateItem);
        }

        /// <summary>
        /// Query de carga
        /// </summary>
        /// <typeparam name="TRep">Tipo de repositório</typeparam>
        /// <param name="repository">Repositório</param>
        /// <param name="tableName">Nome da tabela</param>
        /// <param name="empresaId">Id da empresa</param>
        /// <returns></returns>
        public static Query<Operador> OperadorCargaQuery<TRep>(this TRep repository, string tableName, int? empresaId = null) where TRep : IRepository, IOperadorRepository
        {
            var model = new Operador();
            // Used for the load listing, so it selects only Id and Nome; the company filter works
            // as in the CSV query.
            var query = model.Of(tableName).Select(
                m => (object)m.Id,
                m => (object)m.Nome
            ).OrderBy(m => (object)m.Id);

            if (empresaId.HasValue) query.WhereAnd(m => m.EmpresaId, empresaId);

            return query;
        }

        // ##### Querys Carga #####

        /// <summary>
        /// Query de carga
        /// </summary>
        /// <typeparam name="TRep">Tipo de repositório</typeparam>
        /// <param name="repository">Repositório</param>
        /// <param name="tableName">Nome da tabela</param>
        /// <param name="operadorId">Id do operador</param>
        /// <returns></returns>
        public static Query<OperadorCarga> CargaQuery<TRep>(this TRep repository, string tableName, double operadorId) where TRep : IRepository, IOperadorRepository
        {
            var model = new OperadorCarga();
            // Filters on the given operator id and limits the result to one row, so the query
            // yields at most one settings record per operator.
            var query = model.Of(tableName).Select(
                m => (object)m.OperadorId,
                m => (object)m.IsReceberConfiguracoes,
                m => (object)m.IsReceberProdutos,
                m => (object)m.IsReceberClientes,
                m => (object)m.IsRecebimentoParcial
            ).WhereAnd(m => m.OperadorId, operadorId).OrderBy(m => m.OperadorId).Limit(1);

            return query;
        }

        // ##### Outros #####

        /// <summary>
        /// Retorna uma quebra de linha padrão
        /// </summary>
        /// <typeparam name="TRep">Repositório</typeparam>
        /// <returns></returns>
        internal static string NewLine<TRep>(int total = 1) where TRep : IRepository, IOperadorRepository => StringUtils.NewLine(total);
    }
}

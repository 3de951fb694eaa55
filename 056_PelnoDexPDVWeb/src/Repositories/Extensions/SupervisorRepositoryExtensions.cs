/*
 * Builds the query that reads supervisors and their release permissions from a given table, and
 * pairs it with two callbacks that a repository applies to the rows it reads. The query selects a
 * fixed column list ordered by id and is narrowed to one company when an id is given. One callback
 * checks the count of rows read. The other cleans each row and encrypts the password only when the
 * repository is a SafeRepository.
 */
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Models.Cadastros.Supervisor;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Safe;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Extensions
{
    /// <summary>
    /// Auxilia as operações de consulta da tabela "supervisor".
    /// </summary>
    internal static class SupervisorRepositoryExtensions
    {
        /// <summary>
        /// Generic over any Supervisor type, so the Select and OrderBy lambdas keep the concrete
        /// type; the table name comes from the caller instead of being fixed.
        /// </summary>
        private static Query<T> SupervisorCsvQuery<T>(this T model, string tableName, int? empresaId)
            where T : Supervisor
        {
            var query = model.Of(tableName)
                .Select(m => m.Id,
                        m => m.Descricao,
                        m => m.Senha,
                        m => m.LiberarClienteComDplEmAtraso,
                        m => m.LiberarClienteComLimiteInsuficiente,
                        m => m.LiberarClienteBloqueado,
                        m => m.LiberarProdutoComEstoqueInsuficiente,
                        m => m.LiberarCancelamentoVenda,
                        m => m.LiberarCancelamentoItem,
                        m => m.LiberarImpressaoSaldoRegistradora,
                        m => m.LiberarRetornoVendaBalcao,
                        m => m.LiberarAberturaRegistradora,
                        m => m.LiberarFechamentoRegistradora,
                        m => m.LiberarSangriaRegistradora,
                        m => m.LiberarSuprimentoRegistradora,
                        m => m.LiberarAberturaGaveta,
                        m => m.LiberarReimpressaoVenda,
                        m => m.LiberarBaixaDpl,
                        m => m.LiberarAlterarEncerrantes,
                        m => m.LiberarAfericao,
                        m => m.LiberarVendaChequeClienteSemCadastro,
                        m => m.QtdeDiasLiberarClienteComDplEmAtraso,
                        m => m.DescontoMaximoGeral,
                        m => m.DescontoBaixa,
                        m => m.DescontoBaixaValorCapital)
                .OrderBy(m => m.Id);

            // Without a company id, every company's supervisors are read.
            if (empresaId.HasValue)
            {
                query.WhereAnd(m => m.EmpresaId, empresaId);
            }

            return query;
        }

        /// <summary>
        /// As for sellers and operators, the SAFE back office keeps passwords in plain text, so they
        /// are encrypted as the PDV compares them.
        /// </summary>
        public static (Query<Supervisor>, Action<IEnumerable<Supervisor>>, Action<Supervisor>) SupervisorCsvQueryTyple<TRep>(
            this TRep repository, string tableName, int? empresaId = default)
            where TRep : IRepository, ISupervisorRepository
        {
            var query = new Supervisor().SupervisorCsvQuery(tableName, empresaId);

            // The tuple order is query, whole-set validator, per-row transform; the label text is
            // what the count validator receives to describe the rows.
            return (query, entities => repository.EntitiesCountValidator(entities, "supervisor(es) de PDV cadastrado(s)"),
                 entity =>
                 {
                     // Descricao is cleaned for every repository; only the password step depends
                     // on the source.
                     entity.RemoveInvalidChars(m => m.Descricao);
                     if (repository is SafeRepository)
                     {
                         entity.Senha = EncryptUtils.Encrypt(entity.Senha);
                     }
                 });
        }
    }
}

using System;
using Veltatec.Data.Framework.Manager;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Entities.Dev;
using PelnoDex.Domain.Enums.Dev;
using PelnoDex.Domain.Contracts;
using Veltatec.Data.Framework.Criteria;

namespace PelnoDex.Business.Operacoes.Dev
{
    /// <summary>
    /// Task workflow rules: only the developer assigned to a task may start, finish or commit
    /// against it. Each public operation has an overload that opens its own entity manager and
    /// transaction, and one that runs inside a caller-supplied manager.
    /// </summary>
    public static class TarefaBusiness
    {
        /// <summary>
        /// Verifica se existe alguma atividade em andamento para esta tarefa
        /// </summary>
        public static bool IsAtividadeIniciada(TarefaVO tarefa)
        {
            using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                // The entity manager is disposed when this returns, so the check runs in its own
                // short-lived session, not in any transaction the caller holds.
                return IsAtividadeIniciada(entityManager, tarefa);
            }
        }

        /// <summary>
        /// Verifica se existe alguma atividade em andamento para esta tarefa
        /// </summary>
        public static bool IsAtividadeIniciada(IEntityManager em, TarefaVO tarefa)
        {
            try
            {
                // An activity counts as open while DataEncerrado is null, so a record closed by
                // EncerrarAtividade is never returned here.
                TarefaAtividadeVO tarefaAtividadeJaIniciada = GetAtividadeIniciada(em, tarefa);
                return tarefaAtividadeJaIniciada != null;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Obtém a atividade em andamento para esta tarefa
        /// </summary>
        public static TarefaAtividadeVO GetAtividadeIniciada(TarefaVO tarefa)
        {
            using (IEntityManager entityManager = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return GetAtividadeIniciada(entityManager, tarefa);
            }
        }

        /// <summary>
        /// Obtém a atividade em andamento para esta tarefa
        /// </summary>
        public static TarefaAtividadeVO GetAtividadeIniciada(IEntityManager em, TarefaVO tarefa)
        {
            // The lambdas below refer to this instance to name the selected column and the
            // filters, so it must exist before the query is built even though the variable is then
            // replaced by the result.
            TarefaAtividadeVO tarefaAtividadeJaIniciada = new TarefaAtividadeVO();

            tarefaAtividadeJaIniciada = EntityUtils.GetEntityByCriteria<TarefaAtividadeVO>(em, tarefaAtividadeJaIniciada,
                ExpressionList.New
                (
                    () => tarefaAtividadeJaIniciada.Id
                ),
                DetachedCriteria.New
                (
                    () => tarefaAtividadeJaIniciada.Tarefa.Id == tarefa.Id,
                    () => tarefaAtividadeJaIniciada.DataEncerrado == null
                )
            );

            // Null when the task has no open activity; the callers treat null as "not started".
            return tarefaAtividadeJaIniciada;
        }

        /// <summary>
        /// Registra a atividade (cria um novo registro, no caso de "em andamento"), faz a troca do estado da tarefa para "em andamento"
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static TarefaAtividadeVO IniciarAtividade(TarefaVO tarefa, UsuarioVO usuario, TarefaEstadoEnum estado = TarefaEstadoEnum.EmAtividade, string observacao = null)
        {
            TarefaAtividadeVO tarefaAtividade;

            using (IEntityManager transaction = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    /// Inicia Transacao
                    transaction.BeginTransaction();

                    // The activity insert and the task state change share this transaction, so a
                    // failure in either rolls back both.
                    tarefaAtividade = IniciarAtividade(transaction, tarefa, usuario, estado, observacao);

                    /// Encerra Transacao
                    transaction.CommitTransaction();
                }
                catch
                {
                    /// Desfaz Transacao
                    transaction.RollbackTransaction();
                    throw;
                }
            }

            return tarefaAtividade;
        }

        /// <summary>
        /// Registra a atividade (cria um novo registro, no caso de "em andamento"), faz a troca do estado da tarefa para "em andamento"
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static TarefaAtividadeVO IniciarAtividade(IEntityManager em, TarefaVO tarefa, UsuarioVO usuario, TarefaEstadoEnum estado = TarefaEstadoEnum.EmAtividade, string observacao = null)
        {
            try
            {
                /// Valida se o usuario é o mesmo que foi designado as tarefas. Ninguém pode iniciar tarefas de outra pessoa

                if (tarefa.Desenvolvedor.Usuario.Id != usuario.Id)
                {
                    // A task whose Desenvolvedor or Usuario is not loaded raises a
                    // NullReferenceException here instead of this message.
                    throw new Exception("Esta tarefa não pertence a este desenvolvedor.");
                }

                TarefaAtividadeVO tarefaAtividadeJaIniciada = new TarefaAtividadeVO();

                // This filters by the developer's user, not by the task, so a developer can have
                // at most one open activity across all their tasks at a time.
                tarefaAtividadeJaIniciada = EntityUtils.GetEntityByCriteria<TarefaAtividadeVO>(em, tarefaAtividadeJaIniciada,
                    ExpressionList.New
                    (
                        () => tarefaAtividadeJaIniciada.Id
                    ),
                    DetachedCriteria.New
                    (
                        () => tarefaAtividadeJaIniciada.Tarefa.Desenvolvedor.Usuario.Id == usuario.Id,
                        () => tarefaAtividadeJaIniciada.DataEncerrado == null
                    )
                );

                if (tarefaAtividadeJaIniciada != null)
                {
                    throw new Exception("Já existe uma atividade iniciada para este desenvolvedor.");
                }

                TarefaAtividadeVO atividade = new TarefaAtividadeVO();

                atividade.Tarefa = tarefa;
                atividade.Usuario = usuario;
                atividade.EstadoAtividade = estado;
                // Data, Hora and DataHora each read the clock separately, so they can differ by a
                // few ticks and may even fall on different days around midnight.
                atividade.Data = DateTime.Now;
                atividade.Hora = DateTime.Now.TimeOfDay;
                atividade.DataHora = DateTime.Now;
                atividade.Observacao = observacao;
                atividade.IsEncerrado = false;

                // The new activity is saved before the task state is changed; both remain pending
                // until the caller commits.
                em.Save(atividade);

                /// Update tarefa
                tarefa.Estado = estado;
                // Only the Estado column is written, so other changes held in the tarefa object
                // are not saved.
                em.Save(tarefa, () => tarefa.Estado);

                return atividade;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Registra a atividade (altera um registro, no caso de um registro "em andamento" anteriormente criado),
        /// faz a troca do estado da tarefa para outro estado diferente de "em andamento"
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static TarefaAtividadeVO EncerrarAtividade(TarefaVO tarefa, UsuarioVO usuario, TarefaEstadoEnum estado, string observacao = null)
        {
            /// Alterar o estado da tarefa e encerrar a tarefa anterior
            TarefaAtividadeVO tarefaAtividade;

            using (IEntityManager transaction = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    /// Inicia Transacao
                    transaction.BeginTransaction();

                    tarefaAtividade = EncerrarAtividade(transaction, tarefa, usuario, estado, observacao);

                    /// Encerra Transacao
                    transaction.CommitTransaction();
                }
                catch
                {
                    /// Desfaz Transacao
                    transaction.RollbackTransaction();
                    throw;
                }
            }

            return tarefaAtividade;
        }

        /// <summary>
        /// Registra a atividade (altera um registro, no caso de um registro "em andamento" anteriormente criado),
        /// faz a troca do estado da tarefa para outro estado diferente de "em andamento"
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static TarefaAtividadeVO EncerrarAtividade(IEntityManager em, TarefaVO tarefa, UsuarioVO usuario, TarefaEstadoEnum estado, string observacao = null)
        {
            try
            {
                /// Valida se o usuario é o mesmo que foi designado as tarefas. Ninguém pode iniciar tarefas de outra pessoa
                if (tarefa.Desenvolvedor.Usuario.Id != usuario.Id)
                {
                    throw new Exception("Esta tarefa não pertence a este desenvolvedor.");
                }

                TarefaAtividadeVO tarefaAtividadeJaIniciada = new TarefaAtividadeVO();

                // Unlike IniciarAtividade, this looks up the open activity of this task, so
                // finishing requires a record that was started on the same task.
                tarefaAtividadeJaIniciada = EntityUtils.GetEntityByCriteria<TarefaAtividadeVO>(em, tarefaAtividadeJaIniciada,
                    ExpressionList.New
                    (
                        () => tarefaAtividadeJaIniciada.Id
                    ),
                    DetachedCriteria.New
                    (
                        () => tarefaAtividadeJaIniciada.Tarefa.Id == tarefa.Id,
                        () => tarefaAtividadeJaIniciada.DataEncerrado == null
                    )
                );

                if (tarefaAtividadeJaIniciada == null)
                {
                    throw new Exception("Não existe atividade iniciada para esta tarefa.");
                }

                // The opening state and times stay untouched; only the closing fields are filled
                // in, so one record holds both the start and the end of the period.
                tarefaAtividadeJaIniciada.EstadoEncerrado = estado;
                tarefaAtividadeJaIniciada.DataEncerrado = DateTime.Now;
                tarefaAtividadeJaIniciada.HoraEncerrado = DateTime.Now.TimeOfDay;
                tarefaAtividadeJaIniciada.DataHoraEncerrado = DateTime.Now;
                tarefaAtividadeJaIniciada.IsEncerrado = true;

                // Only the closing fields are written, leaving the rest of the stored record as it
                // was.
                em.Save(tarefaAtividadeJaIniciada, () => tarefaAtividadeJaIniciada.EstadoEncerrado, () => tarefaAtividadeJaIniciada.DataEncerrado, () => tarefaAtividadeJaIniciada.HoraEncerrado, () => tarefaAtividadeJaIniciada.DataHoraEncerrado, () => tarefaAtividadeJaIniciada.IsEncerrado);

                /// Update tarefa
                tarefa.Estado = estado;
                // The task ends up in the closing state, which replaces the state set when the
                // activity was started.
                em.Save(tarefa, () => tarefa.Estado);

                return tarefaAtividadeJaIniciada;
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Grava commit originado na tarefa
        /// <paramref name="tarefaAtividade"/> Se a tarefa está iniciada, será relacionada nesse parâmetro, do contrário deve estar nulo
        /// </summary>
        public static TarefaCommitVO GravarCommit(TarefaVO tarefa, UsuarioVO usuario, TarefaAtividadeVO tarefaAtividade = null, string observacao = null)
        {
            TarefaCommitVO commit;

            using (IEntityManager transaction = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    /// Inicia Transacao
                    transaction.BeginTransaction();

                    commit = GravarCommit(transaction, tarefa, usuario, tarefaAtividade, observacao);

                    /// Encerra Transacao
                    transaction.CommitTransaction();
                }
                catch
                {
                    /// Desfaz Transacao
                    transaction.RollbackTransaction();
                    throw;
                }
            }

            return commit;
        }

        /// <summary>
        /// Grava commit originado na tarefa
        /// <paramref name="tarefaAtividade"/> Se a tarefa está iniciada, será relacionada nesse parâmetro, do contrário deve estar nulo
        /// </summary>
        public static TarefaCommitVO GravarCommit(IEntityManager em, TarefaVO tarefa, UsuarioVO usuario, TarefaAtividadeVO tarefaAtividade = null, string observacao = null)
        {
            try
            {
                /// Valida se o usuario é o mesmo que foi designado as tarefas. Ninguém pode gravar commits em tarefas de outra pessoa

                if (tarefa.Desenvolvedor.Usuario.Id != usuario.Id)
                {
                    throw new Exception("Esta tarefa não pertence a este desenvolvedor.");
                }

                TarefaCommitVO commit = new TarefaCommitVO();
                commit.Tarefa = tarefa;
                // May be null when the commit is recorded outside a started activity; the shown
                // code does not check that this activity belongs to the task.
                commit.TarefaCommit = tarefaAtividade;
                commit.Usuario = usuario;
                commit.DataHora = DateTime.Now;
                commit.Observacao = observacao;

                em.Save(commit);

                return commit;
            }
            catch
            {
                throw;
            }
        }
    }
}

/*
 * Reads and updates the per-user unread counters for notifications and chat, and totals the
 * supervisor counters. The read methods look up the single counter row for a user and return 0
 * when none exists. Marking notifications read runs in its own transaction: the log entries and
 * the counter are saved together, and both roll back on any exception. The chat increment writes
 * through the caller's manager and leaves the commit to the caller, while the chat decrement saves
 * on its own. No method here lowers a counter below zero.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Notificacao;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;

namespace PelnoDex.Web.Util.Notificacao
{
    /// <summary>
    /// The unread counters of the main page's bubbles: notifications and chat messages per user
    /// (TbOpr_NotificacaoUsuario, TbOpr_NotificacaoChatUsuario) and the supervisor's pending requests
    /// (TbOpr_NotificacaoSupervisor); reading a notification lowers its user's counter.
    /// </summary>
    public static class NotificacaoUtils
    {
        public static int NumberOfNotificationHandler(double usuarioId)
        {
            var notificacaoUsuario = new NotificacaoUsuarioVO();
            notificacaoUsuario = notificacaoUsuario.GetEntityByCriteria(
                DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoUsuario.Usuario.Id == usuarioId }));

            // The null-conditional access followed by ?? turns a missing counter row into 0
            // instead of a null dereference.
            return notificacaoUsuario?.Contador ?? 0;
        }

        public static int NumberOfMessagesHandler(double usuarioId)
        {
            var notificacaoChat = new NotificacaoChatUsuarioVO();
            notificacaoChat = notificacaoChat.GetEntityByCriteria(
                DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoChat.Usuario.Id == usuarioId }));

            // Same lookup as the notification count, made against the chat counter row; a user
            // with no row gets 0.
            return notificacaoChat?.Contador ?? 0;
        }

        /// <summary>
        /// The requests waiting for a supervisor, all companies together.
        /// </summary>
        public static int NumberOfSupervisorNotification()
        {
            var notificacaoSupervisor = new NotificacaoSupervisorVO();

            // Loads only the Contador column of every supervisor row and adds the values up. No
            // rows sums to 0.
            return notificacaoSupervisor.GetAll(ExpressionList.New(() => notificacaoSupervisor.Contador)).Sum(x => x.Contador);
        }

        /// <summary>
        /// Marks one notification of the user as read and lowers the user's counter.
        /// </summary>
        public static void NotificacaoUsuarioDecrement(UsuarioVO usuario, NotificacaoUsuarioLogVO notificacaoUsuarioLog)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The log update and the counter update commit together or not at all.
                    em.BeginTransaction();

                    // The log is marked read and stamped with the local time whether or not it was
                    // already read.
                    notificacaoUsuarioLog.Visualizada = true;
                    notificacaoUsuarioLog.DataRecebimento = DateTime.Now;
                    em.Save(notificacaoUsuarioLog);

                    var notificacaoUsuario = new NotificacaoUsuarioVO();
                    notificacaoUsuario = notificacaoUsuario.GetEntityByCriteria(em,
                        DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoUsuario.Usuario.Id == usuario.Id }));

                    // A counter already at 0 is left as it is. The log is still saved, but the
                    // count never goes negative.
                    if (notificacaoUsuario != null && notificacaoUsuario.Contador > 0)
                    {
                        notificacaoUsuario.Contador--;
                        em.Save(notificacaoUsuario);
                    }

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    // After the rollback, the bare throw rethrows the original exception with its
                    // stack trace intact.
                    throw;
                }
            }
        }

        /// <summary>
        /// Marks every unread notification of the user as read and zeroes the user's counter.
        /// </summary>
        public static void NotificacaoUsuarioDecrementAll(UsuarioVO usuario)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    var notificacaoUsuarioLog = new NotificacaoUsuarioLogVO();
                    // Loads only the user's logs that are still unread. Logs read earlier keep
                    // their first DataRecebimento.
                    var naoLidas = em.GetAllList(notificacaoUsuarioLog,
                        DetachedCriteria.New(() => notificacaoUsuarioLog.UsuarioDestinatario.Id == usuario.Id,
                                             () => notificacaoUsuarioLog.Visualizada == false));

                    // Each unread log gets the same change as in the single-log method, all inside
                    // this one transaction.
                    foreach (var log in naoLidas)
                    {
                        log.Visualizada = true;
                        log.DataRecebimento = DateTime.Now;
                        em.Save(log);
                    }

                    var notificacaoUsuario = new NotificacaoUsuarioVO();
                    notificacaoUsuario = notificacaoUsuario.GetEntityByCriteria(em,
                        DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoUsuario.Usuario.Id == usuario.Id }));

                    if (notificacaoUsuario != null)
                    {
                        // The counter is set to 0 directly rather than reduced by the number of
                        // logs. A counter that no longer matched its logs is reset all the same,
                        // and so is one with no unread logs at all.
                        notificacaoUsuario.Contador = 0;
                        em.Save(notificacaoUsuario);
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

        /// <summary>
        /// One more unread chat message for the user, in the caller's transaction.
        /// </summary>
        public static void NotificacaoChatUsuarioIncrement(IEntityManager em, UsuarioVO usuario)
        {
            // No transaction is started here. The save joins whatever the caller's manager has
            // open and is committed only when the caller commits.
            var notificacaoChat = new NotificacaoChatUsuarioVO();
            notificacaoChat = notificacaoChat.GetEntityByCriteria(em,
                DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoChat.Usuario.Id == usuario.Id }));

            if (notificacaoChat == null)
            {
                // The first message for a user creates a row starting at 0, which the increment
                // below raises to 1.
                notificacaoChat = new NotificacaoChatUsuarioVO { Usuario = usuario, Contador = 0 };
            }

            notificacaoChat.Contador++;
            em.Save(notificacaoChat);
        }

        /// <summary>
        /// One chat message of the user read.
        /// </summary>
        public static void NotificacaoChatUsuarioDecrement(UsuarioVO usuario)
        {
            var notificacaoChat = new NotificacaoChatUsuarioVO();
            notificacaoChat = notificacaoChat.GetEntityByCriteria(
                DetachedCriteria.New(new Expression<Func<bool>>[] { () => notificacaoChat.Usuario.Id == usuario.Id }));

            // The count stops at zero. When the user has no row, nothing is created.
            if (notificacaoChat != null && notificacaoChat.Contador > 0)
            {
                notificacaoChat.Contador--;
                // Saved as a single operation of its own, outside any caller transaction; the row
                // was also read without a manager.
                notificacaoChat.SaveSingleOperation();
            }
        }
    }
}

/*
 * Records user-to-user notifications and keeps a per-recipient counter.
 * InserirNotificacaoUsuarioLog saves the log entry, then increments or creates the recipient's
 * NotificacaoUsuarioVO through the same entity manager, so with the transactional overload both
 * writes commit or roll back together. IsVisualizada reads the stored Visualizada flag of a log
 * entry.
 */
using System;
using System.Linq.Expressions;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Operacao.Notificacao;
using PelnoDex.Domain.Entities.Sistema;

namespace PelnoDex.Business.Operacoes.Notificacao
{
    public static class NotificacaoUsuarioLogBusiness
    {
        /// <summary>
        /// Casts the argument to NotificacaoUsuarioLogVO; an object of another type throws
        /// InvalidCastException.
        /// </summary>
        public static bool IsVisualizada(object notificacaoUsuarioLog)
        {
            return IsVisualizada((NotificacaoUsuarioLogVO) notificacaoUsuarioLog);
        }

        public static bool IsVisualizada(NotificacaoUsuarioLogVO notificacaoUsuarioLog)
        {
            var notificacaoUsuario = new NotificacaoUsuarioLogVO();

            // Reloads the entry by Id without an entity manager, so the result reflects the stored
            // flag rather than the in-memory value of the passed instance.
            notificacaoUsuarioLog = notificacaoUsuario.GetEntityByCriteria(
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                    () => notificacaoUsuario.Id == notificacaoUsuarioLog.Id
                }));

            return notificacaoUsuarioLog.Visualizada;
        }

        public static void InserirNotificacaoUsuarioLog(UsuarioVO remetente, UsuarioVO destinatario, string mensagem, int idMenuOrigem)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();
                    InserirNotificacaoUsuarioLog(em, remetente, destinatario, mensagem, idMenuOrigem);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void InserirNotificacaoUsuarioLog(IEntityManager entityManager, UsuarioVO remetente, UsuarioVO destinatario, string mensagem, int idMenuOrigem)
        {
            // Menu is referenced by Id alone through a new MenuVO, and Mensagem goes through
            // StrMax with a limit of 400.
            var notificacaoUsuarioLog = new NotificacaoUsuarioLogVO
            {
                UsuarioRemetente = remetente,
                UsuarioDestinatario = destinatario,
                Menu = new MenuVO {Id = idMenuOrigem},
                Mensagem = Veltatec.Base.Utils.StringUtils.StrMax(mensagem, 400),
                DataEnvio = DateTime.Now,
                HoraEnvio = DateTime.Now.TimeOfDay
            };

            entityManager.Save(notificacaoUsuarioLog);

            // Called after the log is saved, on the same entity manager, so the counter change
            // shares the log's transaction.
            IncrementarNotificacaoUsuario(entityManager, destinatario);
        }

        private static void IncrementarNotificacaoUsuario(IEntityManager entityManager, UsuarioVO usuario)
        {
            var notificacaoUsuario = new NotificacaoUsuarioVO();

            notificacaoUsuario = notificacaoUsuario.GetEntityByCriteria(entityManager,
                DetachedCriteria.New(new Expression<Func<bool>>[]
                {
                    () => notificacaoUsuario.Usuario.Id == usuario.Id
                }));

            // No counter row exists before a user's first notification, so it is created starting
            // at 1; afterwards each call adds 1, e.g. 3 becomes 4.
            if (notificacaoUsuario == null)
            {
                notificacaoUsuario = new NotificacaoUsuarioVO
                {
                    Usuario = usuario,
                    Contador = 1
                };

                entityManager.Save(notificacaoUsuario);
            }
            else
            {
                notificacaoUsuario.Contador++;
                entityManager.Save(notificacaoUsuario);
            }
        }
    }
}

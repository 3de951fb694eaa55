/*
 * Notifies the users of a development project and checks whether a user belongs to a project.
 * NotificarUsuarios finds the users who can reach a given menu, keeps those linked to the project
 * with notifications turned on, and writes one notification log per match. Each message starts
 * with the project name. Each operation comes in two forms: one takes the caller's entity manager
 * so it can join a wider transaction, and one opens its own manager.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Notificacao;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Projeto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Dev
{
    public static class DesenvolvimentoBusiness
    {
        public static void NotificarUsuarios(UsuarioVO usuario, ProjetoVO projeto, int menuId, string mensagem)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    // The transaction starts before any insert, so a failure on any recipient
                    // rolls back every log written for the earlier recipients.
                    em.BeginTransaction();
                    NotificarUsuarios(em, usuario, projeto, menuId, mensagem);
                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
        }

        public static void NotificarUsuarios(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, ProjetoVO projeto, int menuId, string mensagem)
        {
            var usuarioAcessoMenuVO = new PelnoDex.Domain.Entities.Sistema.Usuario.UsuarioAcessoMenuVO();
            // Only the user id is loaded. A user with two access rows for this menu appears twice
            // and gets two notifications.
            var usuariosAcesso = em.GetAllList(usuarioAcessoMenuVO,
                ExpressionList.New(() => usuarioAcessoMenuVO.Usuario.Id),
                DetachedCriteria.New(() => usuarioAcessoMenuVO.Menu.Id == menuId)
                );

            var projetoUsuarioVO = new ProjetoUsuarioVO();
            var usuariosPermitidos = em.GetAllList(projetoUsuarioVO,
                ExpressionList.New(() => projetoUsuarioVO.Usuario.Id),
                DetachedCriteria.New(() => projetoUsuarioVO.Projeto.Id == projeto.Id,
                                           () => projetoUsuarioVO.IsReceberNotificacoes == true)
                ).ToDictionary(x => x.Usuario.PrimaryKey);

            // The acting user is not skipped, so they are notified too if they meet both
            // conditions.
            foreach (var usuarioAcesso in usuariosAcesso)
            {
                if (usuariosPermitidos.ContainsKey(usuarioAcesso.Usuario.PrimaryKey))
                {
                    // The message becomes "Projeto [name]: " followed by mensagem, so callers pass
                    // only the event text.
                    NotificacaoUsuarioLogBusiness.InserirNotificacaoUsuarioLog(em, usuario, usuarioAcesso.Usuario, $"Projeto [{projeto.Nome}]: {mensagem}", menuId);
                }
            }
        }

        public static bool IsProjetoUsuario(UsuarioVO usuario, ProjetoVO projeto)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                return IsProjetoUsuario(em, usuario, projeto);
            }
        }

        public static bool IsProjetoUsuario(Veltatec.Data.Framework.Manager.IEntityManager em, UsuarioVO usuario, ProjetoVO projeto)
        {
            var projetoUsuarioVO = new ProjetoUsuarioVO();
            projetoUsuarioVO = EntityUtils.GetEntityByCriteria(em, projetoUsuarioVO,
                ExpressionList.New(() => projetoUsuarioVO.Usuario.Id),
                DetachedCriteria.New(() => projetoUsuarioVO.Projeto.Id == projeto.Id,
                                           () => projetoUsuarioVO.Usuario.Id == usuario.Id)
                );
            // A missing row gives null and so false. Unlike NotificarUsuarios, this check ignores
            // the IsReceberNotificacoes flag.
            return projetoUsuarioVO != null;
        }
    }
}

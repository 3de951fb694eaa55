/*
 * Static helpers for a supervisor-approval flow used when a point-of-sale discount goes above what
 * is allowed. The flow creates a pending release request, attaches one item per discount that
 * broke the limit, and later reads the request back to see whether it was answered and released.
 * The remaining methods load only the fields each step needs: a packaging, a release-item type
 * chosen by enum, a supervisor found by password, that supervisor's permission for a release type,
 * and the seller linked to a user. Order matters: the request must exist before items reference
 * it, and the supervisor must be loaded before checking that supervisor's permission.
 */
using Veltatec.Base.Utils;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Extensions;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Enums.Operacao.Liberacao;
using PelnoDex.Domain.Entities.Cadastro.Produto;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Supervisao;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.Supervisao;
using PelnoDex.Domain.Entities.Sistema.Parametros;
using PelnoDex.Domain.Entities.Sistema.Supervisor;
using PelnoDex.Domain.Enums.Pessoa;
using System;
using System.Linq;

namespace PelnoDex.Business.Operacoes.Atendimento.PontoVenda
{
    /// <summary>
    /// Holds no state; every method works through the IEntityManager passed in by the caller.
    /// </summary>
    public static class PontoVendaBusiness
    {
        /// <summary>
        /// Saves the new request before returning it, so callers get back the same instance that
        /// was saved and can link items to it with SetSupervisorOperacaoLiberacaoItemVO.
        /// </summary>
        public static SupervisorOperacaoLiberacaoVO GetNewSupervisorOperacaoLiberacaoVO(IEntityManager em, UsuarioVO usuario)
        {
            SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacaoVO = new SupervisorOperacaoLiberacaoVO();
            supervisorOperacaoLiberacaoVO.UsuarioRequisitou = usuario;
            // Respondida and Liberada both start false, which marks the request as pending;
            // GetSupervisorOperacaoLiberacaoVO reads these same two flags later to report the
            // answer.
            supervisorOperacaoLiberacaoVO.Respondida = false;
            supervisorOperacaoLiberacaoVO.Liberada = false;
            // DateTime.Now records the server's local time, not UTC.
            supervisorOperacaoLiberacaoVO.Data = DateTime.Now;
            supervisorOperacaoLiberacaoVO.Observacao = "Atendimento Mobile - Ponto de Venda";
            em.Save(supervisorOperacaoLiberacaoVO);

            return supervisorOperacaoLiberacaoVO;
        }

        /// <summary>
        /// Builds and saves one item that belongs to the given request; the item's Value and its
        /// description both carry the granted discount as formatted by FormaterUtils.
        /// </summary>
        public static void SetSupervisorOperacaoLiberacaoItemVO(IEntityManager em, SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacao,
            SupervisorTipoLiberacaoItemVO supervisorTipoLiberacaoItem, ProdutoEmbalagemVO produtoEmbalagem, decimal descontoMaximo, decimal descontoDado)
        {
            SupervisorOperacaoLiberacaoItemVO supervisorOperacaoLiberacaoItemVO = new SupervisorOperacaoLiberacaoItemVO();
            supervisorOperacaoLiberacaoItemVO.SupervisorTipoLiberacaoItem = supervisorTipoLiberacaoItem;
            supervisorOperacaoLiberacaoItemVO.Value = FormaterUtils.FormatDecimal(descontoDado);
            supervisorOperacaoLiberacaoItemVO.SupervisorOperacaoLiberacao = supervisorOperacaoLiberacao;
            // The {1:0} format prints the packaging Id as a number with no decimals, so an Id of
            // 105 appears as "[105 - Caixa]". A null produtoEmbalagem throws here, before anything
            // is saved.
            supervisorOperacaoLiberacaoItemVO.Descricao = string.Format("Desconto de {0}% no produto [{1:0} - {2}] está acima do permitido.",
                FormaterUtils.FormatDecimal(descontoDado), produtoEmbalagem.Id, produtoEmbalagem.Descricao);
            em.Save(supervisorOperacaoLiberacaoItemVO);
        }

        public static ProdutoEmbalagemVO GetProdutoEmbalagemVO(IEntityManager em, double embalagemId)
        {
            ProdutoEmbalagemVO produtoEmbalagemVO = new ProdutoEmbalagemVO();
            // Only Id and Descricao are loaded, which are the two fields the item description
            // uses.
            produtoEmbalagemVO = EntityUtils.GetEntityByCriteria(em
                                                  , produtoEmbalagemVO
                                                  , ExpressionList.New(
                                                          () => produtoEmbalagemVO.Id,
                                                          () => produtoEmbalagemVO.Descricao
                                                      )
                                                  , DetachedCriteria.New(() => produtoEmbalagemVO.Id == embalagemId));
            return produtoEmbalagemVO;
        }

        public static SupervisorTipoLiberacaoItemVO GetSupervisorTipoLiberacaoItemVO(IEntityManager em, SupervisorTipoOperacaoLiberacao tipoLiberacaoItem)
        {
            // Converts the enum to its integer value so it can be compared with the entity's Id in
            // the criteria.
            var tipoLiberacaoItemId = (int)tipoLiberacaoItem;

            SupervisorTipoLiberacaoItemVO supervisorTipoLiberacaoItem = new SupervisorTipoLiberacaoItemVO();
            supervisorTipoLiberacaoItem = EntityUtils.GetEntityByCriteria(em
                                                    , supervisorTipoLiberacaoItem
                                                    , ExpressionList.New(
                                                        () => supervisorTipoLiberacaoItem.Id,
                                                        () => supervisorTipoLiberacaoItem.Descricao
                                                        )
                                                    , DetachedCriteria.New(() => supervisorTipoLiberacaoItem.Id == tipoLiberacaoItemId));
            return supervisorTipoLiberacaoItem;
        }

        public static SupervisorOperacionalVO GetSupervisorOperacionalVO(IEntityManager em, string senhaLiberacaoSupervisor)
        {
            SupervisorOperacionalVO supervisorOperacionalVO = new SupervisorOperacionalVO();
            // Looks up an operational supervisor by release password and loads only Usuario.Id.
            // FirstOrDefault returns null when no password matches, and returns the first match
            // when several supervisors share a password.
            return em.GetAllList(
                         supervisorOperacionalVO,
                         ExpressionList.New(() => supervisorOperacionalVO.Usuario.Id),
                         DetachedCriteria.New(() => supervisorOperacionalVO.Senha == senhaLiberacaoSupervisor)
                     ).FirstOrDefault();
        }

        /// <summary>
        /// Reads only the Permissao field for the pair of supervisor user and release type. The
        /// supervisor passed in must not be null and must have Usuario loaded, which
        /// GetSupervisorOperacionalVO provides.
        /// </summary>
        public static SupervisorAcessoLiberacaoVO GetSupervisorAcessoLiberacaoVO(IEntityManager em, SupervisorOperacionalVO supervisorOperacionalVO, SupervisorTipoOperacaoLiberacao tipoLiberacaoItem)
        {
            SupervisorAcessoLiberacaoVO supervisorAcessoLiberacaoVO = new SupervisorAcessoLiberacaoVO();
            supervisorAcessoLiberacaoVO = EntityUtils.GetEntityByCriteria(em
                                                  , supervisorAcessoLiberacaoVO
                                                  , ExpressionList.New(
                                                        () => supervisorAcessoLiberacaoVO.Permissao
                                                     )
                                                  , DetachedCriteria.New(
                                                        () => supervisorAcessoLiberacaoVO.Supervisor.Usuario.Id == supervisorOperacionalVO.Usuario.Id,
                                                        () => supervisorAcessoLiberacaoVO.TipoLiberacao.Id == tipoLiberacaoItem.ToDouble())
                                                  );
            return supervisorAcessoLiberacaoVO;
        }

        /// <summary>
        /// Loads only the answer state of a request (whether it was answered, whether it was
        /// released, and who answered), so a caller can check the request again without reading the
        /// whole record.
        /// </summary>
        public static SupervisorOperacaoLiberacaoVO GetSupervisorOperacaoLiberacaoVO(IEntityManager em, double supervisorOperacaoLiberacaoId)
        {
            SupervisorOperacaoLiberacaoVO supervisorOperacaoLiberacaoVO = new SupervisorOperacaoLiberacaoVO();
            return EntityUtils.GetEntityByCriteria(em
                                                    , supervisorOperacaoLiberacaoVO
                                                    , ExpressionList.New(
                                                          () => supervisorOperacaoLiberacaoVO.Respondida,
                                                          () => supervisorOperacaoLiberacaoVO.Liberada,
                                                          () => supervisorOperacaoLiberacaoVO.UsuarioResposta.Id
                                                      )
                                                    , DetachedCriteria.New(() => supervisorOperacaoLiberacaoVO.Id == supervisorOperacaoLiberacaoId));
        }

        /// <summary>
        /// Finds the seller through the user-parameter view. usuarioId is nullable and is compared
        /// as given.
        /// </summary>
        public static double GetVendedorId(IEntityManager em, double? usuarioId)
        {
            var usuarioParametroVW = new UsuarioParametroVW();
            usuarioParametroVW = EntityUtils.GetEntityByCriteria(em
                                                  , usuarioParametroVW
                                                  , ExpressionList.New(
                                                      () => usuarioParametroVW.AtendimentoVendedor
                                                   )
                                                  , DetachedCriteria.New(() => usuarioParametroVW.Usuario.Id == usuarioId));
            // A user with no parameter row cannot sell, so the method stops with an exception
            // instead of returning a default id.
            if (usuarioParametroVW == null)
            {
                throw new Exception("O usuário deve ser vinculado a um vendedor");
            }

            return usuarioParametroVW.AtendimentoVendedor.ToDouble();
        }
    }
}

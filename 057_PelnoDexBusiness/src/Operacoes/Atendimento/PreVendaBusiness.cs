/*
 * Creates, returns and merges pre-sales of service orders. Each public method without an entity
 * manager opens one and runs the overload that takes a manager inside a transaction. It then
 * commits, or on any exception rolls back and rethrows. The overloads let callers such as
 * DAVBusiness.MesclarEmPreVenda run them inside their own transaction. HasPreVendaValida links the
 * pieces: a pre-sale in any state but Mesclado or Retornada stops GerarPreVenda from issuing
 * another for the same order. Returning or merging a pre-sale is therefore what frees its order
 * for a new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.Business.Operacoes.Generic;
using PelnoDex.Core;
using PelnoDex.Domain.Contracts;
using PelnoDex.Domain.Entities.Cadastro.Cliente;
using PelnoDex.Domain.Entities.Cadastro.Seguranca;
using PelnoDex.Domain.Entities.Cadastro.Tabelas;
using PelnoDex.Domain.Entities.Operacao.Atendimento;
using PelnoDex.Domain.Entities.Operacao.OrdemServico;
using PelnoDex.Domain.Enums.Atendimento;

namespace PelnoDex.Business.Operacoes.Atendimento
{
    public static class PreVendaBusiness
    {
        public static void RetornarPreVenda(PreVendaVO preVenda, UsuarioVO usuario, EmpresaVO empresa)
        {
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    RetornarPreVenda(em, preVenda, usuario, empresa);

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
        /// Marks the pre-sale Retornada and reopens its order as Aberto, stamping both with the
        /// user and the current time. HasPreVendaValida does not count Retornada, so the reopened
        /// order can later get a fresh pre-sale.
        /// </summary>
        public static void RetornarPreVenda(IEntityManager em, PreVendaVO preVenda, UsuarioVO usuario, EmpresaVO empresa)
        {
            preVenda.MakeLoaded();
            preVenda.Atendimento.MakeLoaded();

            preVenda.Estado = PreVendaEstadoEnum.Retornada;
            preVenda.DataHoraRetornado = DateTime.Now;
            preVenda.UsuarioRetornado = usuario;

            AtendimentoVO atendimento = preVenda.Atendimento;
            atendimento.Estado = AtendimentoEstadoEnum.Aberto;
            atendimento.DataHoraRetornado = DateTime.Now;
            atendimento.UsuarioRetornado = usuario;

            // Only the three listed properties are written for each object, the order first and
            // then the pre-sale.
            em.Save(atendimento, () => atendimento.Estado, () => atendimento.DataHoraRetornado, () => atendimento.UsuarioRetornado);
            em.Save(preVenda, () => preVenda.Estado, () => preVenda.DataHoraRetornado, () => preVenda.UsuarioRetornado);
        }

        public static AtendimentoVO MesclarPreVenda(List<PreVendaVO> preVendaList, UsuarioVO usuario, EmpresaVO empresa)
        {
            AtendimentoVO atendimentoDestino;

            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    atendimentoDestino = MesclarPreVenda(em, preVendaList, usuario, empresa);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }

            return atendimentoDestino;
        }

        /// <summary>
        /// The new order's client, seller and type all come from the first pre-sale's order, and
        /// First throws on an empty list. No check is made that the other pre-sales share that
        /// client or seller.
        /// </summary>
        public static AtendimentoVO MesclarPreVenda(IEntityManager em, List<PreVendaVO> preVendaList, UsuarioVO usuario, EmpresaVO empresa)
        {
            AtendimentoTipoEnum tipo = preVendaList.First().Atendimento.Tipo;

            AtendimentoVO atendimentoDestino = AtendimentoBusiness.GravarNovoAtendimento
                (
                    em,
                    empresa,
                    usuario,
                    preVendaList.First().Atendimento.Cliente,
                    preVendaList.First().Atendimento.Vendedor,
                    tipo
                );

            foreach (PreVendaVO preVenda in preVendaList)
            {
                // Mesclar Itens do Atendimento
                foreach (var origItem in AtendimentoBusiness.GetAtendimentoItems(em, preVenda.Atendimento))
                {
                    // The item is unloaded, its Id is cleared and its Atendimento is repointed to
                    // the destination order before saving; this is how each item is carried into
                    // the new order.
                    origItem.MakeUnloaded();
                    origItem.Id = null;
                    origItem.Atendimento = atendimentoDestino;

                    em.Save(origItem);
                }

                // Mesclar Itens de Serviço
                foreach (var origServicoItemLargura in AtendimentoBusiness.GetServicoItems(em, preVenda.Atendimento))
                {
                    // Service items go through the same steps as the ordinary items above.
                    origServicoItemLargura.MakeUnloaded();
                    origServicoItemLargura.Id = null;
                    origServicoItemLargura.Atendimento = atendimentoDestino;
                    em.Save(origServicoItemLargura);
                }

                preVenda.MakeLoaded();
                preVenda.Atendimento.MakeLoaded();

                // Mesclado takes the pre-sale out of HasPreVendaValida's count, and the source
                // order is closed as CanceladoSemConclusao; only Estado is written for each.
                preVenda.Estado = PreVendaEstadoEnum.Mesclado;
                preVenda.Atendimento.Estado = AtendimentoEstadoEnum.CanceladoSemConclusao;

                em.Save(preVenda, () => preVenda.Estado);
                em.Save(preVenda.Atendimento, () => preVenda.Atendimento.Estado);
            }

            // No state is set on the destination order here, and no pre-sale is created for it.
            return atendimentoDestino;
        }

        public static PreVendaVO GerarPreVenda(UsuarioVO usuario, AtendimentoVO atendimento)
        {
            PreVendaVO preVenda;
            using (IEntityManager em = EntityManagerHelper.CreateEntityManager(typeof(PelnoDexEntity)))
            {
                try
                {
                    em.BeginTransaction();

                    preVenda = GerarPreVenda(em, usuario, atendimento);

                    em.CommitTransaction();
                }
                catch
                {
                    em.RollbackTransaction();
                    throw;
                }
            }
            return preVenda;
        }

        /// <summary>
        /// Throws when the order already has a pre-sale counted as valid. Otherwise it creates a
        /// Pendente pre-sale tied to the order and its company, along with a new operation, and
        /// closes the order as EncerradoPreVenda.
        /// </summary>
        public static PreVendaVO GerarPreVenda(IEntityManager em, UsuarioVO usuario, AtendimentoVO atendimento)
        {
            if (HasPreVendaValida(em, atendimento))
            {
                throw new Exception("O Atendimento já contém uma Pré-Venda válida.");
            }

            PreVendaVO preVenda = new PreVendaVO();
            preVenda.Atendimento = atendimento;
            preVenda.Empresa = atendimento.Empresa;
            preVenda.Estado = PreVendaEstadoEnum.Pendente;

            preVenda.Operacao = OperacaoBusiness.GerarOperacao(atendimento.Empresa, usuario, true);
            // Example: order 10, company 2 and user 5 give a description ending in [10] na Empresa
            // [2] Pelo Usuário [5].
            preVenda.Operacao.Descricao = string.Format("Pré-Venda gerada para o Atendimento [{0}] na Empresa [{1}] Pelo Usuário [{2}]",
                atendimento.Id,
                atendimento.Empresa.Id,
                usuario.Id);

            // DataHora, Data and Hora each read the clock separately; Hora keeps only the time of
            // day.
            preVenda.DataHora = DateTime.Now;
            preVenda.Data = DateTime.Now;
            preVenda.Hora = DateTime.Now.TimeOfDay;

            // The operation is saved before the pre-sale that refers to it.
            em.Save(preVenda.Operacao);
            em.Save(preVenda);

            atendimento.Estado = AtendimentoEstadoEnum.EncerradoPreVenda;

            // Only Estado is written for the order.
            em.Save(atendimento, () => atendimento.Estado);

            return preVenda;
        }

        /// <summary>
        /// Loads the id, order id and state of every pre-sale of this order within the order's
        /// company. Any state other than Mesclado or Retornada, such as Pendente, counts as valid.
        /// An order with no pre-sales, or with only merged or returned ones, gives false.
        /// </summary>
        public static bool HasPreVendaValida(IEntityManager em, AtendimentoVO atendimento)
        {
            PreVendaVO view = new PreVendaVO();
            IList<PreVendaVO> preVendaList = em.GetAllList<PreVendaVO>(view, ExpressionList.New(() => view.Id
                                                                                            , () => view.Atendimento.Id
                                                                                            , () => view.Estado)
                                                                    , DetachedCriteria.New(() => view.Atendimento.Id == atendimento.Id
                                                                                            , () => view.Atendimento.Empresa.Id == atendimento.Empresa.Id));

            if (preVendaList.Any(p => p.Estado != PreVendaEstadoEnum.Mesclado && p.Estado != PreVendaEstadoEnum.Retornada))
                return true;

            return false;
        }
    }
}

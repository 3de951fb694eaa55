/*
 * Looks up supervisors, operators and sellers, and checks whether any seller or operator exists.
 * Password lookups never compare plain text: they pass the typed password through
 * EncryptUtils.Encrypt and compare the result with the stored field, so stored passwords must
 * already be in that form. Most public methods in VendedorBusiness come in pairs. One overload
 * opens a PdvEntity entity manager in a using block and disposes it, while the other takes the
 * caller's manager so several lookups can share one. The supervisor lookups call EntityUtils
 * without passing any manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Pessoa;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Utils;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Business.Cadastros.Pessoa
{    
    public static class SupervisorBusiness
    {
        /// <summary>
        /// Responsável pelo retorno do <see cref="SupervisorVO" /> pela chave primária
        /// </summary>
        public static SupervisorVO GetSupervisorById(double id)
        {
            SupervisorVO supervisor = new SupervisorVO();
            // The new instance only serves as the template the lambda refers to. The variable is
            // then reassigned to whatever GetEntityByCriteria returns for the Id filter.
            supervisor = EntityUtils.GetEntityByCriteria(supervisor, DetachedCriteria.New(() => supervisor.Id == id));
            return supervisor;
        }

        /// <summary>
        /// Responsável pelo retorno do <see cref="SupervisorVO" /> pela descrição
        /// </summary>
        public static SupervisorVO GetSupervisorByDescricao(string descricao)
        {
            SupervisorVO supervisor = new SupervisorVO();
            supervisor = EntityUtils.GetEntityByCriteria(supervisor, DetachedCriteria.New(() => supervisor.Descricao == descricao));
            return supervisor;
        }

        /// <summary>
        /// Responsável pelo retorno do <see cref="SupervisorVO" /> pela senha
        /// </summary>
        /// <param name="senha">Senha do <see cref="SupervisorVO" /> a ser retornado</param>
        public static SupervisorVO GetSupervisor(string senha)
        {
            SupervisorVO supervisor = new SupervisorVO();
            // Every supervisor whose stored password equals the encrypted input is fetched, not
            // just the first one.
            var result = EntityUtils.GetAll(supervisor, () => supervisor.Senha == EncryptUtils.Encrypt(senha));
            // A supervisor is returned only on a single match. With zero matches, or with two or
            // more supervisors sharing the same password, the result is null, so a shared password
            // never authenticates anyone.
            return result.Count == 1 ? result.FirstOrDefault() : null;
        }
    }

    /// <summary>
    /// Besides sellers, this class also holds the operator lookups and the checks for whether any
    /// seller or operator exists.
    /// </summary>
    public static class VendedorBusiness
    {
        public static OperadorVO GetOperadorById(double operadorId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.GetOperadorById(em, operadorId, expressionsUsed);
        }

        public static OperadorVO GetOperadorById(Veltatec.Data.Framework.Manager.IEntityManager em, double operadorId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            OperadorVO operador = new OperadorVO();

            // A null list falls back to name, register description and seller description, which
            // are reached through the related references. A list passed in replaces this default
            // entirely rather than adding to it.
            expressionsUsed = expressionsUsed ??
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => operador.Nome,
                    () => operador.Registradora.Descricao,
                    () => operador.Vendedor.Descricao
                );

            return Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, operador,
                expressionsUsed,
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => operador.Id == operadorId
                )
            );
        }

        /// <summary>
        /// Retorna o operador autenticado de acordo com a senha informada
        /// </summary>
        public static OperadorVO GetOperadorAutenticado(string senha)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.GetOperadorAutenticado(em, senha);
        }

        /// <summary>
        /// Retorna o operador autenticado de acordo com a senha informada
        /// </summary>
        public static OperadorVO GetOperadorAutenticado(Veltatec.Data.Framework.Manager.IEntityManager em, string senha)
        {
            OperadorVO operador = new OperadorVO();
            // Unlike GetSupervisor, this method does not count matches; it returns whatever
            // GetEntityByCriteria yields for the encrypted password. It also loads the treasury
            // description, which GetOperadorById does not load by default.
            operador = EntityUtils.GetEntityByCriteria(em, operador,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => operador.Nome,
                    () => operador.Senha,
                    () => operador.Registradora.Descricao,
                    () => operador.Vendedor.Descricao,
                    () => operador.Tesouraria.Descricao
                ),
                Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => operador.Senha == EncryptUtils.Encrypt(senha)
                )
            );
            return operador;
        }

        public static VendedorVO GetVendedorAutenticado(double? id, string senha)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.GetVendedorAutenticado(em, id, senha);
        }

        public static VendedorVO GetVendedorAutenticado(Veltatec.Data.Framework.Manager.IEntityManager em, double? id, string senha)
        {
            VendedorVO vendedor = new VendedorVO();

            var criteria = Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                    () => vendedor.Senha == EncryptUtils.Encrypt(senha)
                );

            // The id is optional. With a value, the seller must match both the id and the
            // password; for example, id 5 with seller 7's password matches no one. With null, only
            // the password is checked.
            if (id.HasValue)
                criteria.Add(() => vendedor.Id == id);

            vendedor = EntityUtils.GetEntityByCriteria(em, vendedor,
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => vendedor.Descricao,
                    () => vendedor.Senha
                ),
                criteria 
                
            );
            return vendedor;
        }

        public static bool ContemMultiplosVendedores()
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
            {
                VendedorVO vendedor = new VendedorVO();

                // Only the Id column is selected, with the bounds 0 and 2 passed to the query.
                var query = em.Query(vendedor, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendedor.Id), 0, 2);

                // The query is rendered to SQL and run as a raw DataTable. One seller gives one
                // row and false; two or more sellers give true.
                return em.GetDataTable(query.ToSqlString()).Rows.Count > 1;
            }
        }
        
        public static bool ContemVendedor()
        {
            using (Veltatec.Data.Framework.Manager.IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.ContemVendedor(em);
        }

        public static bool ContemVendedor(Veltatec.Data.Framework.Manager.IEntityManager em)
        {
            VendedorVO vendedor = new VendedorVO();

            // Only the Id column is selected, and DataUtils.Any decides the answer on the caller's
            // manager.
            var query = em.Query(vendedor, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => vendedor.Id), 0, 1);

            return Veltatec.Data.Utils.DataUtils.Any(em, query);
        }

        public static bool ContemOperador()
        {
            using (Veltatec.Data.Framework.Manager.IEntityManager em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.ContemOperador(em);
        }

        public static bool ContemOperador(Veltatec.Data.Framework.Manager.IEntityManager em)
        {
            OperadorVO operador = new OperadorVO();

            // This mirrors ContemVendedor for operators: it selects only the Id and lets
            // DataUtils.Any report whether a row exists.
            var query = em.Query(operador, Veltatec.Data.Framework.Criteria.ExpressionList.New(() => operador.Id), 0, 1);

            return Veltatec.Data.Utils.DataUtils.Any(em, query);
        }

        /// <summary>
        /// Valida se existe algum <see cref="VendedorVO"/> com o cartão informado
        /// </summary>
        /// <param name="em">Gerenciador de entidades</param>
        /// <param name="cartaoId">Número do cartão</param>
        /// <returns>Retorna o <see cref="VendedorVO"/> caso exista com o código do cartão informado, caso não exista retorna nulo</returns>
        public static VendedorVO GetVendedorByCartaoId(Veltatec.Data.Framework.Manager.IEntityManager em, string cartaoId)
        {
            VendedorVO vendedor = new VendedorVO();
            // The lookup filters on an exact CartaoID match and loads only the description.
            // FirstOrDefault yields null when no seller has the card; if several sellers share it,
            // the first element of the returned array is used.
            return
                em.GetAllArray(
                    vendedor,
                    Veltatec.Data.Framework.Criteria.ExpressionList.New(
                        () => vendedor.Descricao
                    ),
                    Veltatec.Data.Framework.Criteria.DetachedCriteria.New(
                        () => vendedor.CartaoID == cartaoId
                    )
                ).FirstOrDefault();
        }

        public static VendedorVO GetVendedorById(double vendedorId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return VendedorBusiness.GetVendedorById(em, vendedorId, expressionsUsed);
        }

        public static VendedorVO GetVendedorById(Veltatec.Data.Framework.Manager.IEntityManager em, double vendedorId, IEnumerable<System.Linq.Expressions.Expression<Func<object>>> expressionsUsed = null)
        {
            VendedorVO vendedor = new VendedorVO();

            // A null list loads only the description; a list passed in replaces that default.
            expressionsUsed = expressionsUsed ??
                Veltatec.Data.Framework.Criteria.ExpressionList.New(
                    () => vendedor.Descricao
                );

            // The filter is built from the entity's key definition, with the id serialized as the
            // first key value. This differs from GetOperadorById, which uses a lambda comparing
            // Id.
            return Veltatec.Data.Utils.EntityUtils.GetEntityByCriteria(em, vendedor,
                expressionsUsed,
                DetachedCriteria.NewFromKeys(vendedor, EntityUtils.SerializeFirstKeyValue(vendedorId)));
        }
    }
}

/*
 * Loads the card brands flagged for debit or credit, ordered by Id. The parameterless overload
 * opens an entity manager for the PdvEntity context and disposes it once the list is read. The
 * other overload runs the same query on a manager the caller supplies and leaves it open.
 */
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;

namespace PelnoDex.PDV.Business.Cadastros.Financeiro
{
    public static class BandeiraCartaoBusiness
    {
        /// <summary>
        /// Retorna a relação de  <see cref="FinanceiroBandeiraCartaoVO" /> do negócio
        /// </summary>
        public static IList<FinanceiroBandeiraCartaoVO> GetAllFinanceiroBandeiraCartaos()
        {
            using (var em = Veltatec.Data.EntityManagerHelper.CreateEntityManager(typeof(Domain.Contracts.PdvEntity)))
                return GetAllFinanceiroBandeiraCartaos(em);
        }

        /// <summary>
        /// Retorna a relação de  <see cref="FinanceiroBandeiraCartaoVO" /> do negócio
        /// </summary>
        public static IList<FinanceiroBandeiraCartaoVO> GetAllFinanceiroBandeiraCartaos(Veltatec.Data.Framework.Manager.IEntityManager em)
        {
            FinanceiroBandeiraCartaoVO bandeicartaoVO = new FinanceiroBandeiraCartaoVO();

            // The two flag tests are joined with OR, so a brand matches if either flag is true,
            // including one with both set. A brand with neither flag set is left out of the list.
            Disjunction disjunction = Restrictions.Disjunction();
            disjunction.Add(() => bandeicartaoVO.IsDebito == true);
            disjunction.Add(() => bandeicartaoVO.IsCredito == true);

            DetachedCriteria detachedCriteria = new DetachedCriteria() { Conjunction = Restrictions.Conjunction() };
            detachedCriteria.Conjunction.Add(disjunction);

            // The empty instance is only a template: the lambdas name its properties to build the
            // filter and the Id ordering, and the query returns new records.
            return em.GetAllArray(bandeicartaoVO, OrderBy.New(() => bandeicartaoVO.Id), detachedCriteria);
        }
    }
}

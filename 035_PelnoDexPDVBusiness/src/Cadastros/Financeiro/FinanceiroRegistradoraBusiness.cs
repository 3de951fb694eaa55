/*
 * Reads registers and treasuries through a caller's entity manager, loading only their
 * descriptions by id. GetRegistradoraByOperadorId goes through the operator: it asks
 * Pessoa.VendedorBusiness for the operator with only its Registradora reference and returns that,
 * or null when no operator comes back. GetAllRegistradoras opens its own manager and, when no
 * expressions are given, requests the whole entity.
 */
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using System;
using System.Linq.Expressions;
using System.Collections.Generic;
using Veltatec.Data.Framework.Criteria;
using PelnoDex.PDV.Domain.Contracts;
using Veltatec.Data;

namespace PelnoDex.PDV.Business.Cadastros.Financeiro
{
    public static class FinanceiroRegistradoraBusiness
    {
        public static FinanceiroRegistradoraVO GetRegistradoraById(IEntityManager em, double id)
        {
            var registradora = new FinanceiroRegistradoraVO();

            return EntityUtils.GetEntityByCriteria<FinanceiroRegistradoraVO>(
                em, 
                registradora, 
                ExpressionList.New<object>(() => registradora.Descricao),
                DetachedCriteria.New(() => registradora.Id == id));
        }

        public static FinanceiroTesourariaVO GetTesourariaById(IEntityManager em, double id)
        {
            var tesouraria = new FinanceiroTesourariaVO();

            return EntityUtils.GetEntityByCriteria<FinanceiroTesourariaVO>(
                em,
                tesouraria,
                ExpressionList.New<object>(() => tesouraria.Descricao),
                DetachedCriteria.New(() => tesouraria.Id == id));
        }

        public static FinanceiroRegistradoraVO GetRegistradoraByOperadorId(IEntityManager em, double operadorId)
        {
            var operador = new OperadorVO();

            // Reusing the operador variable lets the expression name its Registradora property
            // before the lookup replaces it.
            operador = Pessoa.VendedorBusiness.GetOperadorById(em, operadorId, 
                ExpressionList.New<object>(() => operador.Registradora));

            if (operador != null)
                return operador.Registradora;
            else
                return null;
        }

        public static IList<FinanceiroRegistradoraVO> GetAllRegistradoras(IEnumerable<Expression<Func<object>>> expressionsUsed = null)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var registradora = new FinanceiroRegistradoraVO();

                // Null expressions fall back to selecting the registradora object itself rather
                // than a list of columns.
                if (expressionsUsed == null)
                    expressionsUsed = ExpressionList.New<object>(() => registradora);

                return em.GetAllArray<FinanceiroRegistradoraVO>(registradora, expressionsUsed);
            }
        }
    }
}

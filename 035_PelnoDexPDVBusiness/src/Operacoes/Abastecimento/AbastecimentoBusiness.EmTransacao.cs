using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Domain.Entities.Operacao.Abastecimento;
using PelnoDex.PDV.Domain.Enums;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Business.Operacoes.Abastecimento
{
    public static partial class AbastecimentoBusiness
    {
        /// <summary>
        /// Only Estado is saved on each dispensing, loaded by Id alone, inside the caller's
        /// transaction.
        /// </summary>
        public static void AlterarEstadoAbastecimento(IEntityManager em, IList<Double> abastecimentoIds, AbastecimentoEstadoEnum estado)
        {
            foreach (Double abastecimentoId in abastecimentoIds)
            {
                AbastecimentoVO abastecimento = EntityUtils.NewLoaded<AbastecimentoVO>(abastecimentoId);
                abastecimento.Estado = estado;
                em.Save(abastecimento, () => abastecimento.Estado);
            }
        }

        /// <summary>
        /// Removes the pump readings not yet sold with the given ids.
        /// </summary>
        public static void DeleteAllAbastecimentoTemp(IEntityManager em, IList<Double> abastecimentoIds)
        {
            AbastecimentoTempVO abastecimentoTemp = new AbastecimentoTempVO();
            foreach (Double abastecimentoId in abastecimentoIds)
            {
                Double id = abastecimentoId;
                em.Delete(abastecimentoTemp, DetachedCriteria.New(() => abastecimentoTemp.Id == id));
            }
        }
    }
}

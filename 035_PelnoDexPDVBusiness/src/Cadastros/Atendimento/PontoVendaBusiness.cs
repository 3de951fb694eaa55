/*
 * Loads a point of sale by id. The overload without an entity manager opens one in a using block
 * just for this read and delegates to the overload that takes a manager.
 */
#region Imports

using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Utils;
using PelnoDex.PDV.Business.BusinessResult;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Enums;
using PelnoDex.PDV.Domain.Contracts;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Domain.Entities.Cadastro.Financeiro;
using Veltatec.Domain.Contracts.Contracts;
using System.Linq.Expressions;
using PelnoDex.PDV.Business.BusinessArgs;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Framework;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Entities.Operacao.Financeiro;

#endregion

namespace PelnoDex.PDV.Business.Cadastros.Atendimento
{
    public static class PontoVendaBusiness
    {
        public static PontoVendaVO GetPontoVendaById(IEntityManager em, double pontoVendaId)
        {
            // When the key lookup returns null, the result is what EntityUtils.NewLoaded builds
            // for the same id, not null from the lookup.
            return EntityUtils.GetEntityByFirstKey<PontoVendaVO>(em, pontoVendaId) ?? EntityUtils.NewLoaded<PontoVendaVO>(pontoVendaId);
        }

        public static PontoVendaVO GetPontoVendaById(double pontoVendaId)
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                return GetPontoVendaById(em, pontoVendaId);
            }
        }
    }
}

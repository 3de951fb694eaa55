/*
 * Reads sales channels through the entity manager. GetCanalVendaById falls back to
 * EntityUtils.NewLoaded with the requested id when the key lookup returns null.
 * ContemMultiplosCanaisVenda opens its own manager, fetches at most two channel ids as a data
 * table, and answers true only when both rows come back.
 */
using Veltatec.Base.Utils;
using Veltatec.Data;
using Veltatec.Data.Framework.Criteria;
using Veltatec.Data.Framework.Manager;
using Veltatec.Data.Framework.SqlCommand;
using Veltatec.Data.Utils;
using Veltatec.Domain.Contracts.Contracts;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using PelnoDex.PDV.Domain.Entities.Cadastro.Produto;
using PelnoDex.PDV.Domain.Entities.Operacao.ECF;
using PelnoDex.PDV.Domain.Entities.Operacao.Generic;
using PelnoDex.PDV.Domain.Entities.Operacao.Venda;
using PelnoDex.PDV.Domain.Enums;
using System.Linq.Expressions;

namespace PelnoDex.PDV.Business.Cadastros.Atendimento
{
    public static class CanalVendaBusiness
    {
        public static CanalVendaVO GetCanalVendaById(IEntityManager em, double canalVendaId)
        {
            return EntityUtils.GetEntityByFirstKey<CanalVendaVO>(em, canalVendaId) ?? EntityUtils.NewLoaded<CanalVendaVO>(canalVendaId);
        }

        public static bool ContemMultiplosCanaisVenda()
        {
            #region DataTable

            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var canalVenda = new CanalVendaVO();

                // Limiting the query to rows 0 through 2 is enough to tell one channel from
                // several without reading the whole table.
                var queryCommand = em.Query(canalVenda, ExpressionList.New<object>(() => canalVenda.Id), 0, 2);

                var dataTable = em.GetDataTable(queryCommand.ToSqlString());

                return dataTable.Rows.Count > 1;
            }

            #endregion
        }
    }
}

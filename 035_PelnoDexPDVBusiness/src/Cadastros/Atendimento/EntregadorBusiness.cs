/*
 * Queries delivery drivers, each method in its own entity manager. TotalEntregadores selects at
 * most two ids, so it returns 0, 1 or 2 rather than the real total, which tells none, one and
 * several apart. GetPrimeiroEntregador orders by id, takes one row with only the name loaded, and
 * returns null when there are no drivers.
 */
using Veltatec.Data;
using Veltatec.Data.Framework.SqlCommand;
using PelnoDex.PDV.Domain.Contracts;
using PelnoDex.PDV.Domain.Entities.Cadastro.Atendimento;
using System.Linq;

namespace PelnoDex.PDV.Business.Cadastros.Atendimento
{
    public static class EntregadorBusiness
    {
        public static int TotalEntregadores()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var entregador = new EntregadorVO();

                var array = QueryCommand.Of(em, entregador).Select(() => entregador.Id).Max(2).ToArray();

                return array.Length;
            }
        }

        public static EntregadorVO GetPrimeiroEntregador()
        {
            using (var em = EntityManagerHelper.CreateEntityManager(typeof(PdvEntity)))
            {
                var entregador = new EntregadorVO();

                var queryCommand = QueryCommand.Of(em, entregador)
                    .Select(() => entregador.Nome)
                    .OrderBy(OrderBy.New(() => entregador.Id))
                    .Max(1);

                var array = queryCommand.ToArray<EntregadorVO>();

                return array.FirstOrDefault();
            }
        }
    }
}

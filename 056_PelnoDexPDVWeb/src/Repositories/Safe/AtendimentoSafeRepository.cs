/*
 * Returns attendance records as CSV through the inherited GetCsvResult. Some methods pass only the
 * entity type. Others first build a query over a view name with AtendimentoRepositoryExtensions
 * and hand that query over. ComandasCsv is the only method that takes a filter, a list of comanda
 * ids.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class AtendimentoSafeRepository : SafeRepository, IAtendimentoRepository
    {
        public CsvResult PontosDeVendasCsv()
        {
            return GetCsvResult<PontoVenda>();
        }

        public CsvResult CanaisDeVendasCsv()
        {
            return GetCsvResult<PontoVenda>();
        }

        public CsvResult ComandasCsv(IList<double> comandaIds)
        {
            // The id list goes to the query builder together with the VW_MESA_PDV view name, so
            // any filtering by comanda happens inside that builder and not here.
            var query = AtendimentoRepositoryExtensions.ComandaCsvQueryTyple(this, VW_MESA_PDV, comandaIds);
            return GetCsvResult<Comanda>(query);
        }

        public CsvResult LocalizacoesDeComandasCsv()
        {
            return GetCsvResult<LocalizacaoComanda>();
        }

        public CsvResult EntregadoresCsv()
        {
            var query = AtendimentoRepositoryExtensions.EntregadorCsvQueryTyple(this, VW_ENTREGADOR_PDV);
            return GetCsvResult<Entregador>(query);
        }
    }
}

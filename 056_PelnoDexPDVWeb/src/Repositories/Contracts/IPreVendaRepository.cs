using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Results;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repositories.Contracts
{
    public interface IPreVendaRepository : IRepository, IDisposable
    {
        /// <summary>
        /// All filters are optional. The list it returns is the input to the CSV and id helpers
        /// below.
        /// </summary>
        IList<PreVendaDto> PreVendasDto(double? preVendaId, double? vendedorId, double? clienteId, DateTime? dataInicial, DateTime? dataFinal);

        /// <summary>
        /// Item and billing queries take the pre-sale ids obtained from PreVendasDto.
        /// </summary>
        IList<PreVendaItemDto> PreVendasItensDto(IList<double> preVendaIds);

        IList<PreVendaFaturamentoDto> PreVendasFaturamentosDto(IList<double> preVendaIds);

        /// <summary>
        /// The CSV methods export the pre-sales already loaded, instead of querying again.
        /// </summary>
        CsvResult PreVendasCsv(IList<PreVendaDto> preVendas);

        CsvResult PreVendasItensCsv(IList<PreVendaDto> preVendas);

        CsvResult PreVendasFaturamentosCsv(IList<PreVendaDto> preVendas);

        CsvResult PreVendasFaturamentosParcelasCsv(IList<PreVendaDto> preVendas);

        /// <summary>
        /// Determina, a partir da coleção de pré vendas, quais são os ids de todos clientes relacionados, sem se repetir.
        /// </summary>
        /// <param name="preVendas"></param>
        /// <returns></returns>
        IList<double> ClienteIds(IList<PreVendaDto> preVendas);

        /// <summary>
        /// Returns the product ids referenced by the pre-sales, presumably without repeats, like
        /// ClienteIds.
        /// </summary>
        IList<double> ProdutoIds(IList<PreVendaDto> preVendas);
    }
}

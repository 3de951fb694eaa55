/*
 * Disposable contract for PreVenda data. PreVendasDto filters by optional pre-venda, vendedor and
 * cliente ids and an optional date range. Item and faturamento DTOs, and CSV exports of
 * pre-vendas, items, faturamentos and their parcelas, are all selected by a list of pre-venda ids.
 * ClienteIds and ProdutoIds return IList<double>, the same shape that ClientesCsv and ProdutosCsv
 * accept.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using System;
using System.Collections.Generic;

namespace PelnoDex.PDV.Web.Repository
{
    public interface IPreVendaRepository : IDisposable
    {
        IList<PreVendaDTO> PreVendasDto(double? preVendaId
                                      , double? vendedorId
                                      , double? clienteId
                                      , DateTime? dataInicial
                                      , DateTime? dataFinal
                                      );

        IList<PreVendaItemDTO> PreVendasItensDto(IList<double> preVendaIds);

        IList<PreVendaFaturamentoDTO> PreVendasFaturamentosDto(IList<double> preVendaIds);

        CsvResultDTO PreVendasCsv(IList<double> preVendaIds);

        CsvResultDTO PreVendasItensCsv(IList<double> preVendaIds);

        CsvResultDTO PreVendasFaturamentosCsv(IList<double> preVendaIds);

        CsvResultDTO PreVendasFaturamentosParcelasCsv(IList<double> preVendaIds);

        IList<double> ClienteIds(IList<double> preVendaIds);

        IList<double> ProdutoIds(IList<double> preVendaIds);
    }
}

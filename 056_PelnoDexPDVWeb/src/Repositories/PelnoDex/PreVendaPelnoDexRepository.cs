/*
 * Reads PreVenda records for the current company from database views and returns them either as
 * typed DTO lists or as CsvResult exports. The DTO methods take a whole set of pre-sale ids and
 * run one query with an IN list per view. The CSV methods run one query per pre-sale, matched on
 * both Id and Tipo, collect the rows, and pass them with a column map to GetCsvResult. ClienteIds
 * and ProdutoIds collect the distinct customer and product ids referenced by a set of pre-sales.
 * Every query is restricted to EmpresaId, and result columns are aliased with nameof so they match
 * the model properties.
 */
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    /// <summary>
    /// Supplies the IPreVendaRepository contract over the PelnoDex views. ValidarLiberacao,
    /// GetEntities, GetCsvResult, EmpresaId and the VW_ view names are not declared here and are
    /// used unqualified, so they come from PelnoDexRepository or the imported extensions.
    /// </summary>
    public class PreVendaPelnoDexRepository : PelnoDexRepository, IPreVendaRepository
    {
        /// <summary>
        /// Header search used to pick pre-sales. The SQL text comes from the PreVendaQueryDto
        /// extension, which receives the view name, the five optional filters and EmpresaId.
        /// ToArray runs the query before returning.
        /// </summary>
        public IList<PreVendaDto> PreVendasDto(double? preVendaId, double? vendedorId, double? clienteId, DateTime? dataInicial, DateTime? dataFinal)
        {
            // Runs before any SQL is built, so a failing check stops the search without touching
            // the database. Among the methods here, only this one and PreVendasCsv call it.
            ValidarLiberacao(false);

            return GetEntities<PreVendaDto>(
                this.PreVendaQueryDto(VW_OPR_PRE_VENDA_PDV, preVendaId, vendedorId, clienteId, dataInicial, dataFinal, EmpresaId)
            ).ToArray();
        }

        /// <summary>
        /// Loads the items of many pre-sales in one round trip, unlike PreVendasItensCsv, which
        /// queries once per pre-sale.
        /// </summary>
        public IList<PreVendaItemDto> PreVendasItensDto(IList<double> preVendaIds)
        {
            // The instance is only used for nameof aliases and as the mapping target handed to
            // GetEntities; its own values are never read here.
            var model = new PreVendaItemDto();

            // The guard is needed because an empty list would produce "IN ()", which is not valid
            // SQL.
            if (preVendaIds.Count == 0) { return new PreVendaItemDto[] { }; }

            // Ids are joined into the IN list, so [10, 12] becomes "IN (10,12)". Sorting by
            // cAtendimento then cAtendimentoItem keeps each pre-sale's items together and in item
            // order.
            string query = $@"
                SELECT
                    I.cAtendimentoItem AS {nameof(model.Id)},
	                I.cAtendimento AS {nameof(model.AtendimentoId)},
	                I.cProduto AS {nameof(model.ProdutoId)},
	                I.Ean AS {nameof(model.Ean)},
	                I.Descricao AS {nameof(model.Descricao)},
	                I.PrecoVenda AS {nameof(model.PrecoVenda)},
	                I.PrecoUnitarioBruto AS {nameof(model.PrecoUnitarioBruto)},
	                I.PrecoUnitarioLiquido AS {nameof(model.PrecoUnitarioLiquido)},
	                I.DescontoValor AS {nameof(model.DescontoValor)},
	                I.AcrescimoValor AS {nameof(model.AcrescimoValor)},
                    I.FreteValor AS {nameof(model.FreteValor)},
	                I.Quantidade AS {nameof(model.Quantidade)},
	                I.PrecoTotalBruto AS {nameof(model.PrecoTotalBruto)},
	                I.PrecoTotalLiquido AS {nameof(model.PrecoTotalLiquido)},
	                I.cVendedor AS {nameof(model.VendedorId)},
                    I.Tipo AS {nameof(model.Tipo)}
                FROM {VW_OPR_PRE_VENDA_ITEM_PDV} I
                WHERE
                    I.cEmpresa = {EmpresaId} AND
                    I.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem";

            return GetEntities<PreVendaItemDto>(model, query).ToArray();
        }

        /// <summary>
        /// Loads the payment lines of many pre-sales in a single query, with the same empty-list
        /// guard and IN-list construction as PreVendasItensDto.
        /// </summary>
        public IList<PreVendaFaturamentoDto> PreVendasFaturamentosDto(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamentoDto();

            if (preVendaIds.Count == 0) { return new PreVendaFaturamentoDto[] { }; }

            // IsTroca is always returned as the constant 0, so no row from this view is marked as
            // an exchange. Two similar columns go to different properties: F.Credito fills
            // IsCredito, while F.IsCredito fills IsCartaoCredito.
            string query = $@"
                SELECT
                    F.cAtendimentoFaturamento AS {nameof(model.Id)},
                    F.cAtendimento AS {nameof(model.AtendimentoId)},
                    F.cFormaPagamento AS {nameof(model.FormaPagamentoId)},
                    F.FormaPagamentoDescricao AS {nameof(model.FormaPagamentoDescricao)},
                    F.Valor AS {nameof(model.Valor)},
                    F.QtdeParcelas AS {nameof(model.QuantidadeParcelas)},
                    F.IsConfirmado AS {nameof(model.IsConfirmado)},
                    F.Dinheiro AS {nameof(model.IsDinheiro)},
                    F.Prazo AS {nameof(model.IsPrazo)},
                    F.Cartao AS {nameof(model.IsCartao)},
                    F.Cheque AS {nameof(model.IsCheque)},
                    F.Vale AS {nameof(model.IsVale)},
                    F.TEF AS {nameof(model.IsTEF)},
                    F.Boleto AS {nameof(model.IsBoleto)},
                    F.Credito AS {nameof(model.IsCredito)},
                    F.Pix AS {nameof(model.IsPix)},
                    0 AS {nameof(model.IsTroca)},
                    F.cRedeCartao AS {nameof(model.RedeCartaoId)},
                    F.cBandeiraCartao AS {nameof(model.BandeiraCartaoId)},
                    F.NrAutorizacao AS {nameof(model.NrAutorizacao)},
                    F.NrDoc AS {nameof(model.NrDoc)},
                    F.Fone AS {nameof(model.Fone)},
                    F.IsCredito AS {nameof(model.IsCartaoCredito)},
                    F.cBanco AS {nameof(model.BancoId)},
                    F.Agencia AS {nameof(model.Agencia)},
                    F.NumeroConta AS {nameof(model.NumeroConta)},
                    F.TitularCpfCnpj AS {nameof(model.TitularCpfCnpj)},
                    F.TitularNome AS {nameof(model.TitularNome)},
                    F.TitularFone AS {nameof(model.TitularFone)},
                    F.ValeControle AS {nameof(model.ValeControle)},
                    F.Tipo AS {nameof(model.Tipo)}
                FROM {VW_OPR_PRE_VENDA_FATURAMENTO_PDV} F
                WHERE
                    F.cEmpresa = {EmpresaId} AND
                    F.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento";

            // ToArray materializes the rows, so callers get a fixed list rather than a deferred
            // query.
            return GetEntities<PreVendaFaturamentoDto>(model, query).ToArray();
        }

        /// <summary>
        /// Builds the header export. It issues one query per input pre-sale, so N pre-sales mean N
        /// round trips, then produces a single CSV from all rows.
        /// </summary>
        public CsvResult PreVendasCsv(IList<PreVendaDto> preVendas)
        {
            ValidarLiberacao(false);

            // One model and one keyValuePairs map are shared by every iteration, so the column map
            // handed to GetCsvResult describes the same columns that were selected.
            var model = new PreVenda();
            var keyValuePairs = new Dictionary<string, string>();
            var preVendaList = new List<PreVenda>();

            // Each query matches on both cAtendimento and Tipo. A pre-sale whose Id exists only
            // under a different Tipo yields no rows instead of the wrong record.
            foreach (var preVenda in preVendas)
            {
                // Each keyValuePairs.Add call supplies the column text written after "P." for that
                // property and feeds the map passed to GetCsvResult. Adding a column means adding
                // it here, and it will appear in the export.
                string query = $@"
                    SELECT
                        P.{keyValuePairs.Add(() => model.Id)} AS {nameof(model.Id)},
                        P.{keyValuePairs.Add(() => model.VendedorId)} AS {nameof(model.VendedorId)},
                        P.{keyValuePairs.Add(() => model.ClienteId)} AS {nameof(model.ClienteId)},
                        P.{keyValuePairs.Add(() => model.CanalVendaId)} AS {nameof(model.CanalVendaId)},
                        P.{keyValuePairs.Add(() => model.DataHora)} AS {nameof(model.DataHora)},
                        P.{keyValuePairs.Add(() => model.ValorTotal)} AS {nameof(model.ValorTotal)},
                        P.{keyValuePairs.Add(() => model.Comprador)} AS {nameof(model.Comprador)},
                        P.{keyValuePairs.Add(() => model.Observacoes)} AS {nameof(model.Observacoes)},
                        P.{keyValuePairs.Add(() => model.DavId)} AS {nameof(model.DavId)},
                        P.{keyValuePairs.Add(() => model.FreteValor)} AS {nameof(model.FreteValor)},
                        P.{keyValuePairs.Add(() => model.Tipo)} AS {nameof(model.Tipo)}
                    FROM {VW_OPR_PRE_VENDA_PDV} P
                    WHERE
                        P.cEmpresa = {EmpresaId} AND
                        P.cAtendimento = {preVenda.Id} AND
                        P.Tipo = {preVenda.Tipo}
                    ORDER
                        BY P.cAtendimento";

                // Rows are appended in input order. Within one pre-sale they follow the ORDER BY,
                // so the CSV keeps the caller's order of pre-sales.
                preVendaList.AddRange(GetEntities<PreVenda>(model, query).ToList());
            }

            // Converts the gathered rows into CSV using the model and the column map filled while
            // the queries were built.
            var result = GetCsvResult(model, preVendaList, keyValuePairs);

            return result;
        }

        /// <summary>
        /// Item export. It follows the same per-pre-sale loop as PreVendasCsv but skips the
        /// ValidarLiberacao check.
        /// </summary>
        public CsvResult PreVendasItensCsv(IList<PreVendaDto> preVendas)
        {
            var model = new PreVendaItem();
            var keyValuePairs = new Dictionary<string, string>();
            var preVendaItemList = new List<PreVendaItem>();

            foreach (var preVenda in preVendas)
            {
                // Unlike PreVendasItensDto, this query filters on Tipo as well as on the pre-sale
                // id, and the selected columns come from keyValuePairs.Add.
                string query = $@"
                    SELECT
                        I.{keyValuePairs.Add(() => model.Id)} AS {nameof(model.Id)},
                        I.{keyValuePairs.Add(() => model.AtendimentoId)} AS {nameof(model.AtendimentoId)},
                        I.{keyValuePairs.Add(() => model.ProdutoId)} AS {nameof(model.ProdutoId)},
                        I.{keyValuePairs.Add(() => model.Ean)} AS {nameof(model.Ean)},
                        I.{keyValuePairs.Add(() => model.Descricao)} AS {nameof(model.Descricao)},
                        I.{keyValuePairs.Add(() => model.PrecoVenda)} AS {nameof(model.PrecoVenda)},
                        I.{keyValuePairs.Add(() => model.PrecoUnitarioBruto)} AS {nameof(model.PrecoUnitarioBruto)},
                        I.{keyValuePairs.Add(() => model.PrecoUnitarioLiquido)} AS {nameof(model.PrecoUnitarioLiquido)},
                        I.{keyValuePairs.Add(() => model.DescontoValor)} AS {nameof(model.DescontoValor)},
                        I.{keyValuePairs.Add(() => model.AcrescimoValor)} AS {nameof(model.AcrescimoValor)},
                        I.{keyValuePairs.Add(() => model.FreteValor)} AS {nameof(model.FreteValor)},
                        I.{keyValuePairs.Add(() => model.Quantidade)} AS {nameof(model.Quantidade)},
                        I.{keyValuePairs.Add(() => model.PrecoTotalBruto)} AS {nameof(model.PrecoTotalBruto)},
                        I.{keyValuePairs.Add(() => model.PrecoTotalLiquido)} AS {nameof(model.PrecoTotalLiquido)},
                        I.{keyValuePairs.Add(() => model.VendedorId)} AS {nameof(model.VendedorId)},
                        I.{keyValuePairs.Add(() => model.Tipo)} AS {nameof(model.Tipo)}
                    FROM {VW_OPR_PRE_VENDA_ITEM_PDV} I
                    WHERE
                        I.cEmpresa = {EmpresaId} AND
                        I.cAtendimento = {preVenda.Id} AND
                        I.Tipo = {preVenda.Tipo}
                    ORDER BY
                        I.cAtendimento,
                        I.cAtendimentoItem";

                // Items of each pre-sale arrive ordered by cAtendimentoItem and are appended after
                // those of earlier pre-sales.
                preVendaItemList.AddRange(GetEntities<PreVendaItem>(model, query).ToList());
            }

            var result = GetCsvResult(model, preVendaItemList, keyValuePairs);

            return result;
        }

        /// <summary>
        /// Payment export, one query per pre-sale matched on Id and Tipo. It selects fewer columns
        /// than PreVendasFaturamentosDto: no payment-kind flags and no description.
        /// </summary>
        public CsvResult PreVendasFaturamentosCsv(IList<PreVendaDto> preVendas)
        {
            var model = new PreVendaFaturamento();
            var keyValuePairs = new Dictionary<string, string>();
            var preVendaFaturemntoList = new List<PreVendaFaturamento>();

            foreach (var preVenda in preVendas)
            {
                // Only these columns reach the CSV, because the column map is filled only by the
                // Add calls made while this text is built.
                string query = $@"
                    SELECT
                        F.{keyValuePairs.Add(() => model.Id)} AS {nameof(model.Id)},
                        F.{keyValuePairs.Add(() => model.AtendimentoId)} AS {nameof(model.AtendimentoId)},
                        F.{keyValuePairs.Add(() => model.FormaPagamentoId)} AS {nameof(model.FormaPagamentoId)},
                        F.{keyValuePairs.Add(() => model.Valor)} AS {nameof(model.Valor)},
                        F.{keyValuePairs.Add(() => model.QuantidadeParcelas)} AS {nameof(model.QuantidadeParcelas)},
                        F.{keyValuePairs.Add(() => model.IsConfirmado)} AS {nameof(model.IsConfirmado)},
                        F.{keyValuePairs.Add(() => model.RedeCartaoId)} AS {nameof(model.RedeCartaoId)},
                        F.{keyValuePairs.Add(() => model.BandeiraCartaoId)} AS {nameof(model.BandeiraCartaoId)},
                        F.{keyValuePairs.Add(() => model.NrAutorizacao)} AS {nameof(model.NrAutorizacao)},
                        F.{keyValuePairs.Add(() => model.NrDoc)} AS {nameof(model.NrDoc)},
                        F.{keyValuePairs.Add(() => model.Fone)} AS {nameof(model.Fone)},
                        F.{keyValuePairs.Add(() => model.IsCartaoCredito)} AS {nameof(model.IsCartaoCredito)},
                        F.{keyValuePairs.Add(() => model.BancoId)} AS {nameof(model.BancoId)},
                        F.{keyValuePairs.Add(() => model.Agencia)} AS {nameof(model.Agencia)},
                        F.{keyValuePairs.Add(() => model.NumeroConta)} AS {nameof(model.NumeroConta)},
                        F.{keyValuePairs.Add(() => model.TitularCpfCnpj)} AS {nameof(model.TitularCpfCnpj)},
                        F.{keyValuePairs.Add(() => model.TitularNome)} AS {nameof(model.TitularNome)},
                        F.{keyValuePairs.Add(() => model.TitularFone)} AS {nameof(model.TitularFone)},
                        F.{keyValuePairs.Add(() => model.ValeControle)} AS {nameof(model.ValeControle)},
                        F.{keyValuePairs.Add(() => model.Tipo)} AS {nameof(model.Tipo)}
                    FROM {VW_OPR_PRE_VENDA_FATURAMENTO_PDV} F
                    WHERE
                        F.cEmpresa = {EmpresaId} AND
                        F.cAtendimento = {preVenda.Id} AND
                        F.Tipo = {preVenda.Tipo}
                    ORDER BY
                        F.cAtendimento,
                        F.cAtendimentoFaturamento";

                preVendaFaturemntoList.AddRange(GetEntities<PreVendaFaturamento>(model, query).ToList());
            }

            // An empty input list skips the loop and hands GetCsvResult an empty row list and an
            // empty column map.
            var result = GetCsvResult(model, preVendaFaturemntoList, keyValuePairs);

            return result;
        }

        /// <summary>
        /// Export of payment instalments. Rows are ordered by pre-sale, then payment line, then
        /// instalment, so each payment's instalments stay contiguous.
        /// </summary>
        public CsvResult PreVendasFaturamentosParcelasCsv(IList<PreVendaDto> preVendas)
        {
            var model = new PreVendaFaturamentoParcela();
            var keyValuePairs = new Dictionary<string, string>();
            var preVendaFaturemntoList = new List<PreVendaFaturamentoParcela>();

            foreach (var preVenda in preVendas)
            {
                // AtendimentoFaturamentoId links each instalment to its payment line, which
                // matches the Id exported by PreVendasFaturamentosCsv.
                string query = $@"
                    SELECT
                        P.{keyValuePairs.Add(() => model.Id)} AS {nameof(model.Id)},
                        P.{keyValuePairs.Add(() => model.AtendimentoFaturamentoId)} AS {nameof(model.AtendimentoFaturamentoId)},
                        P.{keyValuePairs.Add(() => model.AtendimentoId)} AS {nameof(model.AtendimentoId)},
                        P.{keyValuePairs.Add(() => model.Emissao)} AS {nameof(model.Emissao)},
                        P.{keyValuePairs.Add(() => model.Vencimento)} AS {nameof(model.Vencimento)},
                        P.{keyValuePairs.Add(() => model.Valor)} AS {nameof(model.Valor)},
                        P.{keyValuePairs.Add(() => model.NumeroCheque)} AS {nameof(model.NumeroCheque)},
                        P.{keyValuePairs.Add(() => model.NumeroDocumento)} AS {nameof(model.NumeroDocumento)},
                        P.{keyValuePairs.Add(() => model.PortadorId)} AS {nameof(model.PortadorId)},
                        P.{keyValuePairs.Add(() => model.Tipo)} AS {nameof(model.Tipo)}
                    FROM {VW_OPR_PRE_VENDA_FATURAMENTO_PARCELA_PDV} P
                    WHERE
                        P.cEmpresa = {EmpresaId} AND
                        P.cAtendimento = {preVenda.Id} AND
                        P.Tipo = {preVenda.Tipo}
                    ORDER BY
                        P.cAtendimento,
                        P.cAtendimentoFaturamento,
                        P.cAtendimentoFaturamentoParcela";

                preVendaFaturemntoList.AddRange(GetEntities<PreVendaFaturamentoParcela>(model, query).ToList());
            }

            var result = GetCsvResult(model, preVendaFaturemntoList, keyValuePairs);

            return result;
        }

        /// <summary>
        /// Returns the distinct customer ids behind the given pre-sales, for example to load those
        /// customers next. Only the Id of each DTO is used here; Tipo is ignored.
        /// </summary>
        public IList<double> ClienteIds(IList<PreVendaDto> preVendas)
        {
            IList<double> preVendaIds = preVendas.Select(x => x.Id).ToList();

            var model = new PreVenda();

            // Returning before the query avoids an empty IN list, which would produce invalid SQL.
            if (preVendaIds.Count == 0) { return new double[] { }; }

            // DISTINCT means ten pre-sales for the same two customers return just two rows.
            string query = $"SELECT DISTINCT P.cCliente AS {nameof(model.ClienteId)} FROM {VW_OPR_PRE_VENDA_PDV} P WHERE P.cEmpresa = {EmpresaId} AND P.cAtendimento IN ({string.Join(",", preVendaIds)})";

            IEnumerable<PreVenda> preVendaItems = GetEntities<PreVenda>(model, query);

            // An empty result gives an empty array rather than an empty list, so callers get a
            // non-null result either way.
            if (!preVendaItems.Any()) { return new double[] { }; }

            // Rows without a customer id are skipped, since .Value on a null ClienteId throws
            // InvalidOperationException. The ids come back once each because the query uses
            // DISTINCT.
            return preVendaItems.Where(preVenda => preVenda.ClienteId.HasValue).Select(preVenda => (double)preVenda.ClienteId.Value).ToList();
        }

        /// <summary>
        /// Returns the distinct product ids used by the items of the given pre-sales, built the
        /// same way as ClienteIds but against the item view.
        /// </summary>
        public IList<double> ProdutoIds(IList<PreVendaDto> preVendas)
        {
            IList<double> preVendaIds = preVendas.Select(x => x.Id).ToList();

            var model = new PreVendaItem();

            if (preVendaIds.Count == 0) { return new double[] { }; }

            // DISTINCT collapses repeats across pre-sales, so a product sold in three pre-sales is
            // returned once.
            string query = $"SELECT DISTINCT I.cProduto AS {nameof(model.ProdutoId)} FROM {VW_OPR_PRE_VENDA_ITEM_PDV} I WHERE I.cEmpresa = {EmpresaId} AND I.cAtendimento IN ({string.Join(",", preVendaIds)})";

            IEnumerable<PreVendaItem> preVendaItems = GetEntities<PreVendaItem>(model, query);

            if (!preVendaItems.Any()) { return new double[] { }; }

            // ProdutoId is read directly, without the HasValue filter used in ClienteIds, and
            // every row returned by the query becomes one id.
            return preVendaItems.Select(preVendaItem => preVendaItem.ProdutoId).ToList();
        }
    }
}

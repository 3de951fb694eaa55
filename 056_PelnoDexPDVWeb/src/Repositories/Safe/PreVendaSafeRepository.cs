/*
 * Reads pre-sales (pre-vendas), their items, payments (faturamentos) and payment installments from
 * database views, returning them as DTO lists, CSV results or lists of ids. The DTO and id methods
 * take a batch of pre-sale ids and run one query, turning the ids into a comma-separated IN list.
 * The CSV methods run one query per pre-sale, filtered by both Id and Tipo, and gather the rows
 * into one list. They then pass that list, a single model instance and a field dictionary to
 * GetCsvResult. The field dictionary is filled by the same fields.Add calls that write the column
 * aliases into the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veltatec.Data;
using PelnoDex.PDV.Model.Models.Operacoes.PreVenda;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Model.Results;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    /// <summary>
    /// Repository for pre-sale data; every query goes through GetEntities on SQL text built in
    /// place, against the VW_PRE_VENDA_* views.
    /// </summary>
    public class PreVendaSafeRepository : SafeRepository, IPreVendaRepository
    {
        #region PreVendas

        /// <summary>
        /// Lists pre-sales through the query built by PreVendaQueryDto on VW_PRE_VENDA_PDV, passing
        /// all five optional filters to it unchanged.
        /// </summary>
        public IList<PreVendaDto> PreVendasDto(double? preVendaId, double? vendedorId, double? clienteId, DateTime? dataInicial, DateTime? dataFinal)
        {
            // Runs before the query is built or sent, so no database read happens ahead of this
            // check.
            this.ValidarLiberacao(false);

            // ToArray materialises the rows, so the caller gets a fixed array that satisfies the
            // IList return type.
            return GetEntities<PreVendaDto>(this.PreVendaQueryDto(VW_PRE_VENDA_PDV, preVendaId, vendedorId, clienteId, dataInicial, dataFinal)).ToArray();
        }

        #endregion

        #region PreVendasItens

        /// <summary>
        /// Loads the items of many pre-sales with a single query, matching items on cAtendimento
        /// against the given ids.
        /// </summary>
        public IList<PreVendaItemDto> PreVendasItensDto(IList<double> preVendaIds)
        {
            PreVendaItemDto dto = new PreVendaItemDto();

            // Returns early without querying, since an empty id list would produce "IN ()", which
            // is not valid SQL.
            if (preVendaIds.Count == 0)
                return new PreVendaItemDto[] { };

            // The ids are joined with commas, so [10, 12] becomes "IN (10,12)"; ordering by
            // pre-sale and then item id keeps each pre-sale's items together in the result.
            var sql = $@"
                SELECT
                    I.cAtendimentoItem AS Id,
	                I.cAtendimento AS AtendimentoId,
	                I.cProduto AS ProdutoId,
	                I.Ean AS Ean,
	                I.Descricao AS Descricao,
	                I.PrecoVenda AS PrecoVenda,
	                I.PrecoUnitarioBruto AS PrecoUnitarioBruto,
	                I.PrecoUnitarioLiquido AS PrecoUnitarioLiquido,
	                I.DescontoValor AS DescontoValor,
	                I.AcrescimoValor AS AcrescimoValor,
                    I.FreteValor AS FreteValor,
	                I.Quantidade AS Quantidade,
	                I.PrecoTotalBruto AS PrecoTotalBruto,
	                I.PrecoTotalLiquido AS PrecoTotalLiquido,
	                I.cVendedor AS VendedorId,
                    I.Tipo AS Tipo
                FROM {VW_PRE_VENDA_ITEM_PDV} I
                WHERE
                    I.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem";

            return GetEntities<PreVendaItemDto>(dto, sql).ToArray();
        }

        #endregion

        #region PreVendasFaturamentos

        /// <summary>
        /// Loads the payment lines of many pre-sales with a single query, in the same way items are
        /// loaded by PreVendasItensDto.
        /// </summary>
        public IList<PreVendaFaturamentoDto> PreVendasFaturamentosDto(IList<double> preVendaIds)
        {
            PreVendaFaturamentoDto dto = new PreVendaFaturamentoDto();

            // Returns early without querying, for the same reason as in PreVendasItensDto.
            if (preVendaIds.Count == 0)
                return new PreVendaFaturamentoDto[] { };

            // Each payment-kind column (Dinheiro, Cartao, Pix and so on) is aliased to an
            // Is-prefixed name; rows are grouped by pre-sale and then ordered by payment id.
            var sql = $@"
                SELECT
                    F.cAtendimentoFaturamento AS Id,
                    F.cAtendimento AS AtendimentoId,
                    F.cFormaPagamento AS FormaPagamentoId,
                    F.FormaPagamentoDescricao AS FormaPagamentoDescricao,
                    F.Valor AS Valor,
                    F.QtdeParcelas AS QuantidadeParcelas,
                    F.IsConfirmado AS IsConfirmado,
                    F.Dinheiro AS IsDinheiro,
                    F.Prazo AS IsPrazo,
                    F.Cartao AS IsCartao,
                    F.Cheque AS IsCheque,
                    F.Vale AS IsVale,
                    F.TEF AS IsTEF,
                    F.Boleto AS IsBoleto,
                    F.Credito AS IsCredito,
                    F.Pix AS IsPix,
                    F.Troca AS IsTroca,
                    F.cRedeCartao AS RedeCartaoId,
                    F.cBandeiraCartao AS BandeiraCartaoId,
                    F.NrAutorizacao AS NrAutorizacao,
                    F.NrDoc AS NrDoc,
                    F.Fone AS Fone,
                    F.IsCredito AS IsCartaoCredito,
                    F.cBanco AS BancoId,
                    F.Agencia AS Agencia,
                    F.NumeroConta AS NumeroConta,
                    F.TitularCpfCnpj AS TitularCpfCnpj,
                    F.TitularNome AS TitularNome,
                    F.TitularFone AS TitularFone,
                    F.ValeControle AS ValeControle,
                    F.Tipo AS Tipo
                FROM {VW_PRE_VENDA_FATURAMENTO_PDV} F
                WHERE
                    F.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento";

            return GetEntities<PreVendaFaturamentoDto>(dto, sql).ToArray();
        }

        #endregion

        #region Csv

        #region Preview

        /// <summary>
        /// Builds the CSV of pre-sale headers: one query per entry in preVendas, all rows appended
        /// in input order. An empty list runs no query and calls GetCsvResult with no rows.
        /// </summary>
        public CsvResult PreVendasCsv(IList<PreVendaDto> preVendas)
        {
            this.ValidarLiberacao(false);

            // A single instance serves three roles: its property expressions name the aliases, and
            // it is passed to both GetEntities and GetCsvResult.
            PreVenda model = new PreVenda();

            // -> Campos do CSV mapeado
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Collects the rows of every pre-sale before the CSV is built once at the end.
            List<PreVenda> results = new List<PreVenda>();
            
            foreach (PreVendaDto dto in preVendas)
            {                
                // The query text is rebuilt on every pass, so fields.Add runs again for each
                // pre-sale. Both Id and Tipo must match: for Id 10 and Tipo 1 the filter reads
                // "P.cAtendimento = 10 AND P.Tipo = 1".
                string query = $@"
                    SELECT
                        P.cAtendimento AS {fields.Add(() => model.Id)},
                        P.cVendedor AS {fields.Add(() => model.VendedorId)},
                        P.cCliente AS {fields.Add(() => model.ClienteId)},
                        P.cCanalVenda AS {fields.Add(() => model.CanalVendaId)},
                        P.DataHora AS {fields.Add(() => model.DataHora)},
                        P.ValorTotal AS {fields.Add(() => model.ValorTotal)},
                        P.Comprador AS {fields.Add(() => model.Comprador)},
                        P.Observacoes AS {fields.Add(() => model.Observacoes)},
                        P.cDAV AS {fields.Add(() => model.DavId)},
                        P.FreteValor AS {fields.Add(() => model.FreteValor)},
                        P.Tipo AS {fields.Add(() => model.Tipo)}
                    FROM {VW_PRE_VENDA_PDV} P
                    WHERE
                        P.cAtendimento = {dto.Id} AND
                        P.Tipo = {dto.Tipo}
                    ORDER
                        BY P.cAtendimento";

                // Rows are appended in the order of preVendas, so the CSV follows the caller's
                // order rather than one global sort.
                results.AddRange(this.GetEntities<PreVenda>(model, query).ToList());
            }

            // fields now holds what the fields.Add calls recorded, and GetCsvResult receives it
            // together with the rows.
            return this.GetCsvResult(model, results, fields);
        }

        /// <summary>
        /// Builds the item CSV with the same per-pre-sale loop as PreVendasCsv, keeping only items
        /// whose Tipo matches the pre-sale's Tipo.
        /// </summary>
        public CsvResult PreVendasItensCsv(IList<PreVendaDto> preVendas)
        {
            PreVendaItem model = new PreVendaItem();

            // -> Campos do CSV mapeado
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Gathers items from every pre-sale; within one pre-sale they keep the item-id order
            // given by the query.
            List<PreVendaItem> results = new List<PreVendaItem>();

            foreach (PreVendaDto dto in preVendas)
            {
                string query = $@"
                    SELECT
                        I.cAtendimentoItem AS {fields.Add(() => model.Id)},
                        I.cAtendimento AS {fields.Add(() => model.AtendimentoId)},
                        I.cProduto AS {fields.Add(() => model.ProdutoId)},
                        I.Ean AS {fields.Add(() => model.Ean)},
                        I.Descricao AS {fields.Add(() => model.Descricao)},
                        I.PrecoVenda AS {fields.Add(() => model.PrecoVenda)},
                        I.PrecoUnitarioBruto AS {fields.Add(() => model.PrecoUnitarioBruto)},
                        I.PrecoUnitarioLiquido AS {fields.Add(() => model.PrecoUnitarioLiquido)},
                        I.DescontoValor AS {fields.Add(() => model.DescontoValor)},
                        I.AcrescimoValor AS {fields.Add(() => model.AcrescimoValor)},
                        I.FreteValor AS {fields.Add(() => model.FreteValor)},
                        I.Quantidade AS {fields.Add(() => model.Quantidade)},
                        I.PrecoTotalBruto AS {fields.Add(() => model.PrecoTotalBruto)},
                        I.PrecoTotalLiquido AS {fields.Add(() => model.PrecoTotalLiquido)},
                        I.cVendedor AS {fields.Add(() => model.VendedorId)},
                        I.Tipo AS {fields.Add(() => model.Tipo)}
                    FROM {VW_PRE_VENDA_ITEM_PDV} I
                    WHERE
                        I.cAtendimento = {dto.Id} AND
                        I.Tipo = {dto.Tipo}
                    ORDER BY
                        I.cAtendimento,
                        I.cAtendimentoItem";

                results.AddRange(this.GetEntities<PreVendaItem>(model, query).ToList());
            }

            return this.GetCsvResult(model, results, fields);
        }

        /// <summary>
        /// Builds the payment CSV per pre-sale. It selects fewer columns than
        /// PreVendasFaturamentosDto: there is no payment description and no payment-kind flags.
        /// </summary>
        public CsvResult PreVendasFaturamentosCsv(IList<PreVendaDto> preVendas)
        {
            PreVendaFaturamento model = new PreVendaFaturamento();

            // -> Campos do CSV mapeado
            Dictionary<string, string> fields = new Dictionary<string, string>();
            List<PreVendaFaturamento> results = new List<PreVendaFaturamento>();

            // One query per pre-sale, matched on both Id and Tipo, as in the other CSV methods.
            foreach (PreVendaDto dto in preVendas)
            {
                string query = $@"
                    SELECT
                        F.cAtendimentoFaturamento AS {fields.Add(() => model.Id)},
                        F.cAtendimento AS {fields.Add(() => model.AtendimentoId)},
                        F.cFormaPagamento AS {fields.Add(() => model.FormaPagamentoId)},
                        F.Valor AS {fields.Add(() => model.Valor)},
                        F.QtdeParcelas AS {fields.Add(() => model.QuantidadeParcelas)},
                        F.IsConfirmado AS {fields.Add(() => model.IsConfirmado)},
                        F.cRedeCartao AS {fields.Add(() => model.RedeCartaoId)},
                        F.cBandeiraCartao AS {fields.Add(() => model.BandeiraCartaoId)},
                        F.NrAutorizacao AS {fields.Add(() => model.NrAutorizacao)},
                        F.NrDoc AS {fields.Add(() => model.NrDoc)},
                        F.Fone AS {fields.Add(() => model.Fone)},
                        F.IsCredito AS {fields.Add(() => model.IsCartaoCredito)},
                        F.cBanco AS {fields.Add(() => model.BancoId)},
                        F.Agencia AS {fields.Add(() => model.Agencia)},
                        F.NumeroConta AS {fields.Add(() => model.NumeroConta)},
                        F.TitularCpfCnpj AS {fields.Add(() => model.TitularCpfCnpj)},
                        F.TitularNome AS {fields.Add(() => model.TitularNome)},
                        F.TitularFone AS {fields.Add(() => model.TitularFone)},
                        F.ValeControle {fields.Add(() => model.ValeControle)},
                        F.Tipo AS {fields.Add(() => model.Tipo)}
                    FROM {VW_PRE_VENDA_FATURAMENTO_PDV} F
                    WHERE
                        F.cAtendimento = {dto.Id} AND
                        F.Tipo = {dto.Tipo}
                    ORDER BY
                        F.cAtendimento,
                        F.cAtendimentoFaturamento";

                results.AddRange(this.GetEntities<PreVendaFaturamento>(model, query).ToList());
            }

            return this.GetCsvResult(model, results, fields);
        }

        /// <summary>
        /// Builds the installment CSV. Each pre-sale's installments are ordered by payment and then
        /// by installment id, so those of one payment stay together.
        /// </summary>
        public CsvResult PreVendasFaturamentosParcelasCsv(IList<PreVendaDto> preVendas)
        {
            PreVendaFaturamentoParcela model = new PreVendaFaturamentoParcela();

            // -> Campos do CSV mapeado
            Dictionary<string, string> fields = new Dictionary<string, string>();
            List<PreVendaFaturamentoParcela> results = new List<PreVendaFaturamentoParcela>();

            // Uses the same per-pre-sale loop, with both Id and Tipo required to match.
            foreach (PreVendaDto dto in preVendas)
            {
                string query = $@"
                    SELECT
                        P.cAtendimentoFaturamentoParcela AS {fields.Add(() => model.Id)},
                        P.cAtendimentoFaturamento AS {fields.Add(() => model.AtendimentoFaturamentoId)},
                        P.cAtendimento AS {fields.Add(() => model.AtendimentoId)},
                        P.Emissao AS {fields.Add(() => model.Emissao)},
                        P.Vencimento AS {fields.Add(() => model.Vencimento)},
                        P.Valor AS {fields.Add(() => model.Valor)},
                        P.NumeroCheque AS {fields.Add(() => model.NumeroCheque)},
                        P.NumeroDocumento AS {fields.Add(() => model.NumeroDocumento)},
                        P.cPortador AS {fields.Add(() => model.PortadorId)},
                        P.Tipo AS {fields.Add(() => model.Tipo)}
                    FROM {VW_PRE_VENDA_FATURAMENTO_PARCELA_PDV} P
                    WHERE
                        P.cAtendimento = {dto.Id} AND
                        P.Tipo = {dto.Tipo}
                    ORDER BY
                        P.cAtendimento,
                        P.cAtendimentoFaturamento,
                        P.cAtendimentoFaturamentoParcela";

                results.AddRange(this.GetEntities<PreVendaFaturamentoParcela>(model, query).ToList());
            }

            return this.GetCsvResult(model, results, fields);
        }

        /// <summary>
        /// Returns the customers referenced by the given pre-sales. Only Id is used to match rows,
        /// unlike the CSV methods, which also require a matching Tipo.
        /// </summary>
        public IList<double> ClienteIds(IList<PreVendaDto> preVendas)
        {
            var ids = preVendas.Select(x => x.Id).ToList();
            PreVenda model = new PreVenda();

            // Returns early without querying, because an empty IN list is not valid SQL.
            if (ids.Count == 0)
                return new double[] { };

            // DISTINCT yields one row per customer, so three pre-sales for the same customer give
            // a single id. Pre-sales without a customer collapse into one null row.
            string query = $@"SELECT DISTINCT P.cCliente AS ClienteId FROM {VW_PRE_VENDA_PDV} P WHERE P.cAtendimento IN ({string.Join(",", ids)})";
            var results = this.GetEntities<PreVenda>(model, query);

            if (!results.Any())
                return new double[] { };

            // Rows without a customer (a null ClienteId) are skipped.
            return results.Where(preVenda => preVenda.ClienteId.HasValue).Select(preVenda => (double)preVenda.ClienteId.Value).ToList();
        }

        /// <summary>
        /// Returns the distinct products found in the items of the given pre-sales, matched by
        /// pre-sale Id only.
        /// </summary>
        public IList<double> ProdutoIds(IList<PreVendaDto> preVendas)
        {
            var ids = preVendas.Select(x => x.Id).ToList();
            PreVendaItem model = new PreVendaItem();

            // Returns early without querying, because an empty IN list is not valid SQL.
            if (ids.Count == 0)
                return new double[] { };

            // DISTINCT means a product sold in several pre-sales, or on several lines, appears
            // once.
            string query = $@"SELECT DISTINCT I.cProduto AS ProdutoId FROM {VW_PRE_VENDA_ITEM_PDV} I WHERE I.cAtendimento IN ({string.Join(",", ids)})";
            var results = this.GetEntities<PreVendaItem>(model, query);

            if (!results.Any())
                return new double[] { };

            // ProdutoId is taken directly, with no null filter, unlike ClienteId in ClienteIds.
            return results.Select(preVendaItem => preVendaItem.ProdutoId).ToList();
        }

        #endregion

        #endregion
    }
}

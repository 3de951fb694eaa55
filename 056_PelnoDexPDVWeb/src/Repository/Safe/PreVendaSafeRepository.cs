/*
 * Reads pre-sales and their items, payments and installments from the PDV views, and returns them
 * as DTO lists, CSV results or id lists. Every method builds a SQL string, hands it to GetEntities
 * or GetCsvResult from SafeRepository, and returns what comes back. Apart from PreVendasDto, each
 * query takes its rows through an IN list made by joining the requested pre-sale ids. Child rows
 * are sorted by cAtendimento first, so all rows of one pre-sale come out together. ClienteIds and
 * ProdutoIds return the distinct client and product ids that the chosen pre-sales reference.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class PreVendaSafeRepository : SafeRepository, IPreVendaRepository
    {
        /// <summary>
        /// Only forwards the connection and company id to SafeRepository; this class keeps no
        /// fields of its own.
        /// </summary>
        public PreVendaSafeRepository(DbConnection connection, int empresaId)
            : base(connection, empresaId)
        {
        }

        public IList<PreVendaDTO> PreVendasDto(
            double? preVendaId,
            double? vendedorId,
            double? clienteId,
            DateTime? dataInicial,
            DateTime? dataFinal)
        {
            // The SQL text comes from the PreVendaQueryDto extension, given the view constant and
            // the five filters exactly as received; this method adds no filtering of its own.
            var sql = this.PreVendaQueryDto(
                VW_PRE_VENDA_PDV,
                preVendaId,
                vendedorId,
                clienteId,
                dataInicial,
                dataFinal);

            // ToArray reads every row before returning, so the caller gets a filled, fixed-size
            // array behind the IList.
            return this.GetEntities<PreVendaDTO>(sql).ToArray();
        }

        public IList<PreVendaItemDTO> PreVendasItensDto(IList<double> preVendaIds)
        {
            var preVendaItem = new PreVendaItemDTO();
            // The ids are joined into the IN list by string.Join, so ids 12 and 15 give "IN
            // (12,15)", since whole-number doubles print without a decimal part; rows come sorted
            // by pre-sale and then by item id.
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
	                I.Quantidade AS Quantidade,
	                I.PrecoTotalBruto AS PrecoTotalBruto,
	                I.PrecoTotalLiquido AS PrecoTotalLiquido,
	                I.cVendedor AS VendedorId
                FROM VwPreVendaItemPDV I
                WHERE
                    I.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem";

            // The new PreVendaItemDTO instance is passed only as the first argument of GetEntities
            // alongside the SQL text.
            return this.GetEntities(preVendaItem, sql).ToArray();
        }

        public IList<PreVendaFaturamentoDTO> PreVendasFaturamentosDto(IList<double> preVendaIds)
        {
            var preVendaFaturamento = new PreVendaFaturamentoDTO();
            // Two similar columns map differently here: F.Credito becomes IsCredito, while
            // F.IsCredito becomes IsCartaoCredito, so swapping them changes which flag the DTO
            // gets.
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
                    F.TitularFone AS TitularFone
                FROM VwPreVendaFaturamentoPDV F
                WHERE
                    F.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento";

            // As with items, ToArray makes the payment rows a fixed-size array sorted by pre-sale
            // and then by payment id.
            return this.GetEntities(preVendaFaturamento, sql).ToArray();
        }

        public CsvResultDTO PreVendasCsv(IList<double> preVendaIds)
        {
            var model = new PreVenda();
            var csvFields = new Dictionary<string, string>();
            // Interpolation holes are evaluated left to right while the string is built, so each
            // csvFields.Add call runs in SELECT order, its returned text becomes the column alias,
            // and the filled dictionary is ready before GetCsvResult is called.
            string query = $@"
                SELECT
                    P.cAtendimento AS {csvFields.Add(() => model.Id)},
                    P.cVendedor AS {csvFields.Add(() => model.VendedorId)},
                    P.cCliente AS {csvFields.Add(() => model.ClienteId)},
                    P.cCanalVenda AS {csvFields.Add(() => model.CanalVendaId)},
                    P.DataHora AS {csvFields.Add(() => model.DataHora)},
                    P.ValorTotal AS {csvFields.Add(() => model.ValorTotal)},
                    P.Comprador AS {csvFields.Add(() => model.Comprador)},
                    P.Observacoes AS {csvFields.Add(() => model.Observacoes)},
                    P.cDAV AS {csvFields.Add(() => model.DavId)},
                    P.FreteValor AS {csvFields.Add(() => model.FreteValor)},
                    P.Tipo AS {csvFields.Add(() => model.Tipo)}
                FROM VwPreVendaPDV P
                WHERE
                    P.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER
                    BY P.cAtendimento";

            // The model instance, the finished query and the dictionary filled while building it
            // all go to GetCsvResult together.
            return this.GetCsvResult(model, query, csvFields);
        }

        public CsvResultDTO PreVendasItensCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaItem();
            var csvFields = new Dictionary<string, string>();
            // Selects the same item columns as PreVendasItensDto, but the aliases come from
            // csvFields.Add on the PreVendaItem model rather than fixed names.
            string query = $@"
                SELECT
                    I.cAtendimentoItem AS {csvFields.Add(() => model.Id)},
                    I.cAtendimento AS {csvFields.Add(() => model.AtendimentoId)},
                    I.cProduto AS {csvFields.Add(() => model.ProdutoId)},
                    I.Ean AS {csvFields.Add(() => model.Ean)},
                    I.Descricao AS {csvFields.Add(() => model.Descricao)},
                    I.PrecoVenda AS {csvFields.Add(() => model.PrecoVenda)},
                    I.PrecoUnitarioBruto AS {csvFields.Add(() => model.PrecoUnitarioBruto)},
                    I.PrecoUnitarioLiquido AS {csvFields.Add(() => model.PrecoUnitarioLiquido)},
                    I.DescontoValor AS {csvFields.Add(() => model.DescontoValor)},
                    I.AcrescimoValor AS {csvFields.Add(() => model.AcrescimoValor)},
                    I.Quantidade AS {csvFields.Add(() => model.Quantidade)},
                    I.PrecoTotalBruto AS {csvFields.Add(() => model.PrecoTotalBruto)},
                    I.PrecoTotalLiquido AS {csvFields.Add(() => model.PrecoTotalLiquido)},
                    I.cVendedor AS {csvFields.Add(() => model.VendedorId)}
                FROM VwPreVendaItemPDV I
                WHERE
                    I.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem";

            return this.GetCsvResult(model, query, csvFields);
        }

        public CsvResultDTO PreVendasFaturamentosCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamento();
            var csvFields = new Dictionary<string, string>();
            // Unlike PreVendasFaturamentosDto, this export has no payment description and no
            // per-kind flags such as Dinheiro or Pix; only F.IsCredito appears, as
            // IsCartaoCredito.
            string query = $@"
                SELECT
                    F.cAtendimentoFaturamento AS {csvFields.Add(() => model.Id)},
                    F.cAtendimento AS {csvFields.Add(() => model.AtendimentoId)},
                    F.cFormaPagamento AS {csvFields.Add(() => model.FormaPagamentoId)},
                    F.Valor AS {csvFields.Add(() => model.Valor)},
                    F.QtdeParcelas AS {csvFields.Add(() => model.QuantidadeParcelas)},
                    F.IsConfirmado AS {csvFields.Add(() => model.IsConfirmado)},
                    F.cRedeCartao AS {csvFields.Add(() => model.RedeCartaoId)},
                    F.cBandeiraCartao AS {csvFields.Add(() => model.BandeiraCartaoId)},
                    F.NrAutorizacao AS {csvFields.Add(() => model.NrAutorizacao)},
                    F.NrDoc AS {csvFields.Add(() => model.NrDoc)},
                    F.Fone AS {csvFields.Add(() => model.Fone)},
                    F.IsCredito AS {csvFields.Add(() => model.IsCartaoCredito)},
                    F.cBanco AS {csvFields.Add(() => model.BancoId)},
                    F.Agencia AS {csvFields.Add(() => model.Agencia)},
                    F.NumeroConta AS {csvFields.Add(() => model.NumeroConta)},
                    F.TitularCpfCnpj AS {csvFields.Add(() => model.TitularCpfCnpj)},
                    F.TitularNome AS {csvFields.Add(() => model.TitularNome)},
                    F.TitularFone AS {csvFields.Add(() => model.TitularFone)}
                FROM VwPreVendaFaturamentoPDV F
                WHERE
                    F.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento";

            return this.GetCsvResult(model, query, csvFields);
        }

        public CsvResultDTO PreVendasFaturamentosParcelasCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamentoParcela();
            var csvFields = new Dictionary<string, string>();
            // Each installment carries both its payment id and its pre-sale id, so it is filtered
            // by cAtendimento directly and sorted by pre-sale, payment, then installment.
            string query = $@"
                SELECT
                    P.cAtendimentoFaturamentoParcela AS {csvFields.Add(() => model.Id)},
                    P.cAtendimentoFaturamento AS {csvFields.Add(() => model.AtendimentoFaturamentoId)},
                    P.cAtendimento AS {csvFields.Add(() => model.AtendimentoId)},
                    P.Emissao AS {csvFields.Add(() => model.Emissao)},
                    P.Vencimento AS {csvFields.Add(() => model.Vencimento)},
                    P.Valor AS {csvFields.Add(() => model.Valor)},
                    P.NumeroCheque AS {csvFields.Add(() => model.NumeroCheque)},
                    P.NumeroDocumento AS {csvFields.Add(() => model.NumeroDocumento)},
                    P.cPortador AS {csvFields.Add(() => model.PortadorId)}
                FROM VwPreVendaFaturamentoParcelaPDV P
                WHERE
                    P.cAtendimento IN ({string.Join(",", preVendaIds)})
                ORDER BY
                    P.cAtendimento,
                    P.cAtendimentoFaturamento,
                    P.cAtendimentoFaturamentoParcela";

            return this.GetCsvResult(model, query, csvFields);
        }

        public IList<double> ClienteIds(IList<double> preVendaIds)
        {
            var model = new PreVenda();
            // DISTINCT runs in the database and keeps NULL as one row: pre-sales with clients 7, 7
            // and none give two rows, 7 and NULL, and the filter below turns them into [7].
            var sql = $"SELECT DISTINCT P.cCliente AS ClienteId FROM VwPreVendaPDV P WHERE P.cAtendimento IN ({string.Join(",", preVendaIds)})";
            var preVendas = GetEntities(model, sql);

            // With no rows the method returns an empty array; otherwise it returns a List built
            // below.
            if (!preVendas.Any())
                return new double[0];

            // ClienteId is nullable on the model: rows without one are skipped and the others
            // unwrapped with Value, while ProdutoId below is used as it stands.
            return preVendas.Where(preVenda => preVenda.ClienteId.HasValue).Select(preVenda => (double)preVenda.ClienteId.Value).ToList();
        }

        public IList<double> ProdutoIds(IList<double> preVendaIds)
        {
            var model = new PreVendaItem();
            // DISTINCT means a product sold on several items or pre-sales is returned once.
            var sql = $"SELECT DISTINCT I.cProduto AS ProdutoId FROM VwPreVendaItemPDV I WHERE I.cAtendimento IN ({string.Join(",", preVendaIds)})";
            var items = GetEntities(model, sql);

            if (!items.Any())
                return new double[0];

            // ProdutoId is already a double and has no null check, so every distinct row becomes
            // one id in the list.
            return items.Select(preVendaItem => preVendaItem.ProdutoId).ToList();
        }
    }
}

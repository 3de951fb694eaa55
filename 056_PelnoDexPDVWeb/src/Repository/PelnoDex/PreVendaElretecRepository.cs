/*
 * Reads PreVenda records scoped to the EmpresaId given at construction, returning them as typed
 * DTO lists, as CSV results, or as the distinct customer and product ids they reference. Every
 * query is text built with string.Format that filters on cEmpresa = EmpresaId. The batch methods
 * join a list of cAtendimento ids into an IN clause. DTO methods alias each column to a property
 * name through nameof and materialize the rows with ToArray. CSV methods build a columns
 * dictionary inside the same format arguments and pass it with the SQL to GetCsvResult.
 */
using Dapper;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Operacoes.Atendimento;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    /// <summary>
    /// Adds no fields of its own; every method reads only its arguments plus the EmpresaId and
    /// source-name constants inherited from PelnoDexRepository.
    /// </summary>
    public class PreVendaElretecRepository : PelnoDexRepository, IPreVendaRepository
    {
        /// <summary>
        /// Passes connection and empresaId straight to the base class; empresaId then appears in
        /// every WHERE clause below as the cEmpresa filter.
        /// </summary>
        public PreVendaElretecRepository(DbConnection connection, int empresaId)
            : base(connection, empresaId)
        {

        }

        /// <summary>
        /// All five filters are optional nullable values handed to the PreVendaQueryDto extension
        /// together with VW_OPR_PRE_VENDA_PDV and EmpresaId. ToArray materializes the rows, so the
        /// IList returned is a fixed-size array and calling Add on it throws NotSupportedException.
        /// </summary>
        public IList<PreVendaDTO> PreVendasDto(double? preVendaId, double? vendedorId, double? clienteId, DateTime? dataInicial, DateTime? dataFinal)
        {
            return this
                .GetEntities<PreVendaDTO>(this.PreVendaQueryDto(VW_OPR_PRE_VENDA_PDV, preVendaId, vendedorId, clienteId, dataInicial, dataFinal, EmpresaId))
                .ToArray();
        }

        public IList<PreVendaItemDTO> PreVendasItensDto(IList<double> preVendaIds)
        {
            // The instance is never filled in here; it only serves as the target of nameof and is
            // passed to GetEntities along with the SQL.
            var model = new PreVendaItemDTO();

            // Placeholders 0 to 13 become aliases equal to PreVendaItemDTO property names, 14 is
            // the item source, 15 the company and 16 the joined ids. For ids 10 and 7 the clause
            // reads IN (10,7), and ORDER BY puts all of 7's items before 10's, each group in
            // cAtendimentoItem order.
            var sql = string.Format(@"
                SELECT
                    I.cAtendimentoItem AS {0},
	                I.cAtendimento AS {1},
	                I.cProduto AS {2},
	                I.Ean AS {3},
	                I.Descricao AS {4},
	                I.PrecoVenda AS {5},
	                I.PrecoUnitarioBruto AS {6},
	                I.PrecoUnitarioLiquido AS {7},
	                I.DescontoValor AS {8},
	                I.AcrescimoValor AS {9},
	                I.Quantidade AS {10},
	                I.PrecoTotalBruto AS {11},
	                I.PrecoTotalLiquido AS {12},
	                I.cVendedor AS {13}
                FROM {14} I
                WHERE
                    I.cEmpresa = {15} AND
                    I.cAtendimento IN ({16})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem",
                nameof(model.Id),
                nameof(model.AtendimentoId),
                nameof(model.ProdutoId),
                nameof(model.Ean),
                nameof(model.Descricao),
                nameof(model.PrecoVenda),
                nameof(model.PrecoUnitarioBruto),
                nameof(model.PrecoUnitarioLiquido),
                nameof(model.DescontoValor),
                nameof(model.AcrescimoValor),
                nameof(model.Quantidade),
                nameof(model.PrecoTotalBruto),
                nameof(model.PrecoTotalLiquido),
                nameof(model.VendedorId),
                VW_OPR_PRE_VENDA_ITEM_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            // ToArray turns what GetEntities yields into a fixed-size array, so callers can index
            // it but cannot add to it.
            return this
                .GetEntities<PreVendaItemDTO>(model, sql)
                .ToArray();
        }

        public IList<PreVendaFaturamentoDTO> PreVendasFaturamentosDto(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamentoDTO();

            // Aliases follow the DTO names, which differ from the source columns: QtdeParcelas
            // feeds QuantidadeParcelas, F.Credito feeds IsCredito, and F.IsCredito feeds
            // IsCartaoCredito. IsTroca is never read from the source; every row carries the
            // literal 0 in that column.
            var sql = string.Format(@"
                SELECT
                    F.cAtendimentoFaturamento AS {0},
                    F.cAtendimento AS {1},
                    F.cFormaPagamento AS {2},
                    F.FormaPagamentoDescricao AS {3},
                    F.Valor AS {4},
                    F.QtdeParcelas AS {5},
                    F.IsConfirmado AS {6},
                    F.Dinheiro AS {7},
                    F.Prazo AS {8},
                    F.Cartao AS {9},
                    F.Cheque AS {10},
                    F.Vale AS {11},
                    F.TEF AS {12},
                    F.Boleto AS {13},
                    F.Credito AS {14},
                    F.Pix AS {15},
                    0 AS {16},
                    F.cRedeCartao AS {17},
                    F.cBandeiraCartao AS {18},
                    F.NrAutorizacao AS {19},
                    F.NrDoc AS {20},
                    F.Fone AS {21},
                    F.IsCredito AS {22},
                    F.cBanco AS {23},
                    F.Agencia AS {24},
                    F.NumeroConta AS {25},
                    F.TitularCpfCnpj AS {26},
                    F.TitularNome AS {27},
                    F.TitularFone AS {28},
                    F.ValeControle AS {29}
                FROM {30} F
                WHERE
                    F.cEmpresa = {31} AND
                    F.cAtendimento IN ({32})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento",
                nameof(model.Id),
                nameof(model.AtendimentoId),
                nameof(model.FormaPagamentoId),
                nameof(model.FormaPagamentoDescricao),
                nameof(model.Valor),
                nameof(model.QuantidadeParcelas),
                nameof(model.IsConfirmado),
                nameof(model.IsDinheiro),
                nameof(model.IsPrazo),
                nameof(model.IsCartao),
                nameof(model.IsCheque),
                nameof(model.IsVale),
                nameof(model.IsTEF),
                nameof(model.IsBoleto),
                nameof(model.IsCredito),
                nameof(model.IsPix),
                nameof(model.IsTroca),
                nameof(model.RedeCartaoId),
                nameof(model.BandeiraCartaoId),
                nameof(model.NrAutorizacao),
                nameof(model.NrDoc),
                nameof(model.Fone),
                nameof(model.IsCartaoCredito),
                nameof(model.BancoId),
                nameof(model.Agencia),
                nameof(model.NumeroConta),
                nameof(model.TitularCpfCnpj),
                nameof(model.TitularNome),
                nameof(model.TitularFone),
                nameof(model.ValeControle),
                VW_OPR_PRE_VENDA_FATURAMENTO_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            return this
                .GetEntities<PreVendaFaturamentoDTO>(model, sql)
                .ToArray();
        }

        /// <summary>
        /// Selects PreVenda columns from the same source as PreVendasDto, but filters by an id list
        /// instead of optional criteria, and orders the rows by cAtendimento.
        /// </summary>
        public CsvResultDTO PreVendasCsv(IList<double> preVendaIds)
        {
            var model = new PreVenda();
            // The dictionary is filled as a side effect of the columns.Add calls in the format
            // arguments. C# evaluates those arguments left to right, so the calls run in
            // SELECT-list order, and each call's return value is what appears after AS.
            var columns = new Dictionary<string, string>();

            // Placeholders 0 to 9 are aliases, 10 is the source, 11 the company and 12 the ids.
            // Adding or removing a column means keeping the columns.Add arguments and the
            // placeholder numbers in step; otherwise every later alias, and the source name,
            // shifts by one slot.
            var sql = string.Format(@"
                SELECT
                    P.cAtendimento AS {0},
                    P.cVendedor AS {1},
                    P.cCliente AS {2},
                    P.cCanalVenda AS {3},
                    P.DataHora AS {4},
                    P.ValorTotal AS {5},
                    P.Comprador AS {6},
                    P.Observacoes AS {7},
                    P.cDAV AS {8},
                    P.Tipo AS {9}
                FROM {10} P
                WHERE
                    P.cEmpresa = {11} AND
                    P.cAtendimento IN ({12})
                ORDER
                    BY P.cAtendimento",
                columns.Add(() => model.Id),
                columns.Add(() => model.VendedorId),
                columns.Add(() => model.ClienteId),
                columns.Add(() => model.CanalVendaId),
                columns.Add(() => model.DataHora),
                columns.Add(() => model.ValorTotal),
                columns.Add(() => model.Comprador),
                columns.Add(() => model.Observacoes),
                columns.Add(() => model.DavId),
                columns.Add(() => model.Tipo),
                VW_OPR_PRE_VENDA_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            // GetCsvResult receives the dictionary already complete, because string.Format
            // evaluated every columns.Add before this line runs.
            var result = this.GetCsvResult(model, sql, columns);

            return result;
        }

        /// <summary>
        /// Uses the same SELECT, source and ordering as PreVendasItensDto, but takes its aliases
        /// from PreVendaItem through columns.Add. A column change in one method is not reflected in
        /// the other.
        /// </summary>
        public CsvResultDTO PreVendasItensCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaItem();
            var columns = new Dictionary<string, string>();

            var sql = string.Format(@"
                SELECT
                    I.cAtendimentoItem AS {0},
                    I.cAtendimento AS {1},
                    I.cProduto AS {2},
                    I.Ean AS {3},
                    I.Descricao AS {4},
                    I.PrecoVenda AS {5},
                    I.PrecoUnitarioBruto AS {6},
                    I.PrecoUnitarioLiquido AS {7},
                    I.DescontoValor AS {8},
                    I.AcrescimoValor AS {9},
                    I.Quantidade AS {10},
                    I.PrecoTotalBruto AS {11},
                    I.PrecoTotalLiquido AS {12},
                    I.cVendedor AS {13}
                FROM {14} I
                WHERE
                    I.cEmpresa = {15} AND
                    I.cAtendimento IN ({16})
                ORDER BY
                    I.cAtendimento,
                    I.cAtendimentoItem",
                columns.Add(() => model.Id),
                columns.Add(() => model.AtendimentoId),
                columns.Add(() => model.ProdutoId),
                columns.Add(() => model.Ean),
                columns.Add(() => model.Descricao),
                columns.Add(() => model.PrecoVenda),
                columns.Add(() => model.PrecoUnitarioBruto),
                columns.Add(() => model.PrecoUnitarioLiquido),
                columns.Add(() => model.DescontoValor),
                columns.Add(() => model.AcrescimoValor),
                columns.Add(() => model.Quantidade),
                columns.Add(() => model.PrecoTotalBruto),
                columns.Add(() => model.PrecoTotalLiquido),
                columns.Add(() => model.VendedorId),
                VW_OPR_PRE_VENDA_ITEM_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            var result = this.GetCsvResult(model, sql, columns);

            return result;
        }

        /// <summary>
        /// Exports nineteen columns, fewer than PreVendasFaturamentosDto: FormaPagamentoDescricao,
        /// the payment-kind flags Dinheiro through Pix, and IsTroca are left out. F.IsCredito again
        /// lands in IsCartaoCredito.
        /// </summary>
        public CsvResultDTO PreVendasFaturamentosCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamento();
            var columns = new Dictionary<string, string>();

            var sql = string.Format(@"
                SELECT
                    F.cAtendimentoFaturamento AS {0},
                    F.cAtendimento AS {1},
                    F.cFormaPagamento AS {2},
                    F.Valor AS {3},
                    F.QtdeParcelas AS {4},
                    F.IsConfirmado AS {5},
                    F.cRedeCartao AS {6},
                    F.cBandeiraCartao AS {7},
                    F.NrAutorizacao AS {8},
                    F.NrDoc AS {9},
                    F.Fone AS {10},
                    F.IsCredito AS {11},
                    F.cBanco AS {12},
                    F.Agencia AS {13},
                    F.NumeroConta AS {14},
                    F.TitularCpfCnpj AS {15},
                    F.TitularNome AS {16},
                    F.TitularFone AS {17},
                    F.ValeControle AS {18}
                FROM {19} F
                WHERE
                    F.cEmpresa = {20} AND
                    F.cAtendimento IN ({21})
                ORDER BY
                    F.cAtendimento,
                    F.cAtendimentoFaturamento",
                columns.Add(() => model.Id),
                columns.Add(() => model.AtendimentoId),
                columns.Add(() => model.FormaPagamentoId),
                columns.Add(() => model.Valor),
                columns.Add(() => model.QuantidadeParcelas),
                columns.Add(() => model.IsConfirmado),
                columns.Add(() => model.RedeCartaoId),
                columns.Add(() => model.BandeiraCartaoId),
                columns.Add(() => model.NrAutorizacao),
                columns.Add(() => model.NrDoc),
                columns.Add(() => model.Fone),
                columns.Add(() => model.IsCartaoCredito),
                columns.Add(() => model.BancoId),
                columns.Add(() => model.Agencia),
                columns.Add(() => model.NumeroConta),
                columns.Add(() => model.TitularCpfCnpj),
                columns.Add(() => model.TitularNome),
                columns.Add(() => model.TitularFone),
                columns.Add(() => model.ValeControle),
                VW_OPR_PRE_VENDA_FATURAMENTO_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            var result = this.GetCsvResult(model, sql, columns);

            return result;
        }

        /// <summary>
        /// Each parcel row carries both parent keys. Rows are ordered by cAtendimento, then
        /// cAtendimentoFaturamento, then cAtendimentoFaturamentoParcela, so each payment's parcels
        /// sit together under their pre-venda.
        /// </summary>
        public CsvResultDTO PreVendasFaturamentosParcelasCsv(IList<double> preVendaIds)
        {
            var model = new PreVendaFaturamentoParcela();
            var columns = new Dictionary<string, string>();

            var sql = string.Format(@"
                SELECT
                    P.cAtendimentoFaturamentoParcela AS {0},
                    P.cAtendimentoFaturamento AS {1},
                    P.cAtendimento AS {2},
                    P.Emissao AS {3},
                    P.Vencimento AS {4},
                    P.Valor AS {5},
                    P.NumeroCheque AS {6},
                    P.cPortador AS {7}
                FROM {8} P
                WHERE
                    P.cEmpresa = {9} AND
                    P.cAtendimento IN ({10})
                ORDER BY
                    P.cAtendimento,
                    P.cAtendimentoFaturamento,
                    P.cAtendimentoFaturamentoParcela",
                columns.Add(() => model.Id),
                columns.Add(() => model.AtendimentoFaturamentoId),
                columns.Add(() => model.AtendimentoId),
                columns.Add(() => model.Emissao),
                columns.Add(() => model.Vencimento),
                columns.Add(() => model.Valor),
                columns.Add(() => model.NumeroCheque),
                columns.Add(() => model.PortadorId),
                VW_OPR_PRE_VENDA_FATURAMENTO_PARCELA_PDV,
                EmpresaId,
                string.Join(",", preVendaIds));

            var result = this.GetCsvResult(model, sql, columns);

            return result;
        }

        /// <summary>
        /// DISTINCT in the SQL collapses repeated customers; if ids 10 and 7 both have cCliente 3,
        /// the query yields a single row with ClienteId 3.
        /// </summary>
        public IList<double> ClienteIds(IList<double> preVendaIds)
        {
            var model = new PreVenda();
            var sql = string.Format("SELECT DISTINCT P.cCliente AS {0} FROM {1} P WHERE P.cEmpresa = {2} AND P.cAtendimento IN ({3})", nameof(model.ClienteId), VW_OPR_PRE_VENDA_PDV, EmpresaId, string.Join(",", preVendaIds));
            var list = this.GetEntities<PreVenda>(model, sql);

            // When nothing matches, an empty array is returned; otherwise a List is built, so the
            // concrete type of the result depends on the case.
            if (!list.Any())
                return new double[0];

            // Rows with a null cCliente are skipped before ClienteId is read with .Value.
            return list.Where(preVenda => preVenda.ClienteId.HasValue).Select(preVenda => preVenda.ClienteId.Value).ToList();
        }

        /// <summary>
        /// Follows the same pattern over item rows: DISTINCT cProduto within the company, and an
        /// empty array when nothing matches.
        /// </summary>
        public IList<double> ProdutoIds(IList<double> preVendaIds)
        {
            var model = new PreVendaItem();
            var sql = string.Format("SELECT DISTINCT I.cProduto AS {0} FROM {1} I WHERE I.cEmpresa = {2} AND I.cAtendimento IN ({3})", nameof(model.ProdutoId), VW_OPR_PRE_VENDA_ITEM_PDV, EmpresaId, string.Join(",", preVendaIds));
            var list = this.GetEntities<PreVendaItem>(model, sql);

            if (!list.Any())
                return new double[0];

            // Unlike ClienteIds, no HasValue filter is applied; each row's ProdutoId is taken as
            // it stands.
            return list.Select(preVendaItem => preVendaItem.ProdutoId).ToList();
        }
    }
}

/*
 * Reads customer data for the point-of-sale through the SafeRepository base, which receives the
 * connection and company id. The six CSV methods differ only in which extension query builder gets
 * the customer view: by one id, all rows, a list of ids, a last-update timestamp, a document
 * number or a phone. GetCsvResult then runs the chosen query and maps the rows to the Cliente
 * model. The buyer, photo, financial and cheque-history lookups either build a single-entity query
 * the same way, or pair inline or resource SQL with a parameter dictionary and copy the
 * GetEntities result into an array.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class ClienteSafeRepository : SafeRepository, IClienteRepository
    {
        public ClienteSafeRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO ClienteCsv(double clienteId)
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQuery(VW_CLIENTE_PDV, clienteId));
        }

        public CsvResultDTO ClientesCsv()
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQuery(VW_CLIENTE_PDV));
        }

        public CsvResultDTO ClientesCsv(IList<double> clienteIds)
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQueryByIds(VW_CLIENTE_PDV, clienteIds));
        }

        /// <summary>
        /// Hands the timestamp to the builder that filters the customer view by its last-update
        /// time.
        /// </summary>
        public CsvResultDTO ClientesAlteradosCsv(System.DateTime dataHoraUltimaAtualizacao)
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQueryByDataHoraUltimaAtualizacao(VW_CLIENTE_PDV, dataHoraUltimaAtualizacao));
        }

        public CsvResultDTO ClientesPorCpfCnpjCsv(string cpfCnpj)
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQueryByCpfCnpj(VW_CLIENTE_PDV, cpfCnpj));
        }

        public CsvResultDTO ClientesPorFoneCsv(string fone)
        {
            return GetCsvResult<Model.Models.Cadastros.Cliente.Cliente>(this.CsvQueryByFone(VW_CLIENTE_PDV, fone));
        }

        public IList<ClienteComprador> CompradoresPorFone(string fone)
        {
            var entity = new ClienteComprador();
            // The phone is bound as a parameter and the SQL wraps it in wildcards, so any buyer
            // whose phone contains it matches. For example, 9988 matches 99887766. DISTINCT turns
            // repeated sales to the same buyer name into a single row.
            var sql = "SELECT DISTINCT Comprador AS Nome FROM Vendas WHERE CompradorFone LIKE '%' + @fone + '%'";

            var parameters = new Dictionary<string, object>
            {
                {"@fone", fone ?? string.Empty}
            };

            return GetEntities(entity, sql, parameters).ToArray();
        }

        public ArquivoImage Foto(double clienteId)
        {
            return GetEntity<ArquivoImage>(this.ClienteFotoQuery(VW_CLIENTE_FOTO_PDV, clienteId));
        }

        public IList<ClienteFinanceiro> Financeiros(IList<double> clienteIds)
        {
            var entity = new ClienteFinanceiro();
            var sql = GetSelectTextFromResource(entity);

            // The whole id list is bound under one name, and GetEntities decides how it is
            // expanded into the query.
            var parameters = new Dictionary<string, object>
            {
                {"@Codigo", clienteIds}
            };

            return GetEntities(entity, sql, parameters).ToArray();
        }

        public IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(string cpfCnpj)
        {
            var entity = new ClienteHistoricoCheque();
            var sql = GetSelectTextFromResource(entity);

            var parameters = new Dictionary<string, object>
            {
                {"@cpfCnpj", cpfCnpj},
                {"@cpfCnpjMascarado", FormaterUtils.FormatCpfCnpj(cpfCnpj)}
            };

            return GetEntities(entity, sql, parameters).ToArray();
        }

        public IList<ClienteEndereco> Enderecos(double clienteId)
        {
            return new ClienteEndereco[] {};
        }

        public IList<ClienteEnderecoTipo> EnderecoTipos()
        {
            return new ClienteEnderecoTipo[] { };
        }
    }
}

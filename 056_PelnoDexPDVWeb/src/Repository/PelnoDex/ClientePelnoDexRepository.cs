/*
 * Serves client data for the point of sale, in two forms. The CSV methods build a query over the
 * client view for one filter: one id, all rows, a list of ids, change time, CPF/CNPJ or phone.
 * Each passes that query to GetCsvResult typed by Cliente. The other methods read related records
 * (buyers, photo, financial data, cheque history, addresses and address types) as entity arrays.
 * Each pairs a new model instance with SQL text, written inline or loaded from the embedded
 * resource named after the model, and with a parameter dictionary, then calls GetEntities. The
 * connection and EmpresaId come from the base class.
 */
namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Linq;

    public class ClientePelnoDexRepository : PelnoDexRepository, IClienteRepository
    {
        public ClientePelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        public CsvResultDTO ClienteCsv(double clienteId)
        {
            var query = this.CsvQuery(VW_CAD_CLIENTE_PDV, clienteId);

            return GetCsvResult<Cliente>(query);
        }

        /// <summary>
        /// The overload with no arguments passes only the view name, so no id filter goes into the
        /// query.
        /// </summary>
        public CsvResultDTO ClientesCsv()
        {
            var query = this.CsvQuery(VW_CAD_CLIENTE_PDV);

            return GetCsvResult<Cliente>(query);
        }

        public CsvResultDTO ClientesCsv(IList<double> clienteIds)
        {
            var query = this.CsvQueryByIds(VW_CAD_CLIENTE_PDV, clienteIds);

            return GetCsvResult<Cliente>(query);
        }

        /// <summary>
        /// The timestamp goes unchanged to the query builder, which decides which rows count as
        /// changed relative to it.
        /// </summary>
        public CsvResultDTO ClientesAlteradosCsv(System.DateTime dataHoraUltimaAtualizacao)
        {
            var query = this.CsvQueryByDataHoraUltimaAtualizacao(VW_CAD_CLIENTE_PDV, dataHoraUltimaAtualizacao);

            return GetCsvResult<Cliente>(query);
        }

        public CsvResultDTO ClientesPorCpfCnpjCsv(string cpfCnpj)
        {
            var query = this.CsvQueryByCpfCnpj(VW_CAD_CLIENTE_PDV, cpfCnpj);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResultDTO ClientesPorFoneCsv(string fone)
        {
            var query = this.CsvQueryByFone(VW_CAD_CLIENTE_PDV, fone);

            return GetCsvResult<Cliente>(query);
        }

        public IList<ClienteComprador> CompradoresPorFone(string fone)
        {
            var model = new ClienteComprador();
            // The value is passed as a parameter, and the wildcards are added around it below:
            // fone "9988" becomes "%9988%" and matches any stored phone that contains those
            // digits. DISTINCT returns a buyer name once even if it appears on many attendances.
            var sql = "SELECT DISTINCT Comprador AS Nome FROM TbOpr_Atendimento WHERE Fone LIKE @fone";

            var @params = new Dictionary<string, dynamic>
            {
                { "@fone", "%" + fone + "%" }
            };

            // The model instance tells GetEntities which entity to build, and ToArray copies the
            // rows into a fixed array for the caller.
            return GetEntities<ClienteComprador>(model, sql, @params).ToArray();
        }

        public ArquivoImage Foto(double clienteId)
        {
            var query = this.ClienteFotoQuery(VW_CAD_CLIENTE_FOTO_PDV, clienteId);
            return GetEntity<ArquivoImage>(query);
        }

        public IList<ClienteFinanceiro> Financeiros(IList<double> clienteIds)
        {
            var model = new ClienteFinanceiro();
            // The SQL comes from the embedded resource named after ClienteFinanceiro. If that
            // resource is missing or empty, an InvalidOperationException is thrown before any
            // query runs.
            string sql = GetSelectTextFromResource(model);

            var @params = new Dictionary<string, dynamic>
            {
                { "@cEmpresa", EmpresaId },
                { "@cCliente", clienteIds }
            };

            return GetEntities<ClienteFinanceiro>(model, sql, @params).ToArray();
        }

        public IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(string cpfCnpj)
        {
            var model = new ClienteHistoricoCheque();
            string sql = GetSelectTextFromResource(model);

            var @params = new Dictionary<string, dynamic>
            {
                { "@cEmpresa", EmpresaId },
                { "@cpfCnpj", cpfCnpj }
            };

            return GetEntities<ClienteHistoricoCheque>(model, sql, @params).ToArray();
        }

        public IList<ClienteEndereco> Enderecos(double clienteId)
        {
            var model = new ClienteEndereco();
            string sql = GetSelectTextFromResource(model);

            var @params = new Dictionary<string, dynamic>
            {
                { "@cCliente", clienteId }
            };

            return GetEntities<ClienteEndereco>(model, sql, @params).ToArray();
        }

        public IList<ClienteEnderecoTipo> EnderecoTipos()
        {
            var model = new ClienteEnderecoTipo();
            // The table name comes from a constant, not from input. DISTINCT collapses repeated
            // descriptions, so each address type appears once.
            var sql = $"SELECT DISTINCT Descricao AS Tipo FROM {TB_CAD_PESSOA_ENDERECO_TIPO}";

            // No parameter dictionary is needed, so the overload without one is used.
            return GetEntities<ClienteEnderecoTipo>(model, sql).ToArray();
        }
    }
}

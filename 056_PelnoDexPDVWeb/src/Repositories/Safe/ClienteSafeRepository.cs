/*
 * Reads customer data. Most methods build a query over the VW_CLIENTE_PDV view through
 * ClienteRepositoryExtensions and return the rows as CSV via GetCsvResult. Others run SQL, either
 * written inline or loaded by GetSelectTextFromResource, and map the rows into typed arrays with
 * GetEntities. Imagem combines a photo query with SafeIntegratorBusiness so the image is sent only
 * when the caller's copy is out of date. Enderecos and EnderecosTipos always return empty arrays.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using PelnoDex.PDV.Web.IntegratorBusiness;
using System;
using System.Collections.Generic;
using System.Linq;
using PelnoDex.PDV.Web.Results;
using Veltatec.Base.Utils;

namespace PelnoDex.PDV.Web.Repositories.Safe
{
    public class ClienteSafeRepository : SafeRepository, IClienteRepository
    {
        public CsvResult ClienteCsv(double clienteId)
        {
            var query = ClienteRepositoryExtensions.CsvQuery(this, VW_CLIENTE_PDV, clienteId);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesCsv()
        {
            var query = ClienteRepositoryExtensions.CsvQuery(this, VW_CLIENTE_PDV);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesCsv(IList<double> clienteIds)
        {
            var query = ClienteRepositoryExtensions.CsvQueryByIds(this, VW_CLIENTE_PDV, clienteIds);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesAlteradosCsv(DateTime dataHoraUltimaAtualizacao)
        {
            var query = ClienteRepositoryExtensions.CsvQueryByDataHoraUltimaAtualizacao(this, VW_CLIENTE_PDV, dataHoraUltimaAtualizacao);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesPorCpfCnpjCsv(string cpfCnpj)
        {
            var query = ClienteRepositoryExtensions.CsvQueryByCpfCnpj(this, VW_CLIENTE_PDV, cpfCnpj);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesPorFoneCsv(string fone)
        {
            var query = ClienteRepositoryExtensions.CsvQueryByFone(this, VW_CLIENTE_PDV, fone);
            return GetCsvResult<Cliente>(query);
        }

        /// <summary>
        /// Gets the distinct buyer names on sales whose buyer phone contains the given text. The
        /// empty model tells GetEntities which type to build for each row.
        /// </summary>
        public IList<ClienteComprador> CompradoresPorFone(string fone)
        {
            ClienteComprador model = new ClienteComprador();
            var text = "SELECT DISTINCT Comprador AS Nome FROM Vendas WHERE CompradorFone LIKE @Fone";
            var parameters = new Dictionary<string, object>
            {
                { "@Fone", "%" + fone + "%" },
            };
            return GetEntities(model, text, parameters).ToArray();
        }

        /// <summary>
        /// The checksum lets the caller skip downloading an unchanged photo. The response always
        /// carries the current checksum when a photo exists, but it carries the image bytes only
        /// when that checksum differs from the one the caller sent.
        /// </summary>
        public ArquivoImageResponse Imagem(double clienteId, string checksum)
        {
            var arquivoImage = GetEntity<ArquivoImage>(ClienteRepositoryExtensions.ClienteFotoQuery(this, VW_CLIENTE_FOTO_PDV, clienteId));
            ArquivoImageResponse arquivoImageResponse = new ArquivoImageResponse();
            // When there is no photo row, the response goes back with neither Checksum nor Imagem
            // set.
            if (arquivoImage != null)
            {
                arquivoImageResponse.Checksum = SafeIntegratorBusiness.GetClienteFotoChecksum(EmpresaId, arquivoImage);
                // If the caller already holds the current checksum, Imagem is left unset, so only
                // the checksum travels back.
                if (arquivoImageResponse.Checksum != checksum)
                {
                    arquivoImageResponse.Imagem = SafeIntegratorBusiness.GetImagem(arquivoImage, "Clientes");
                }
            }
            return arquivoImageResponse;
        }

        public IList<ClienteFinanceiro> Financeiros(IList<double> clienteIds)
        {
            ClienteFinanceiro model = new ClienteFinanceiro();
            // The SQL text comes from a resource chosen by the model type. The id list is bound as
            // a single @Codigo parameter, so the resource query must accept a list there.
            var sql = GetSelectTextFromResource(model);
            var parameters = new Dictionary<string, object>
            {
                { "@Codigo", clienteIds },
            };
            return GetEntities(model, sql, parameters).ToArray();
        }

        public IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(string cpfCnpj)
        {
            ClienteHistoricoCheque model = new ClienteHistoricoCheque();
            var sql = GetSelectTextFromResource(model);

            // The document number is bound twice, once as given and once formatted by
            // FormatCpfCnpj. This lets the resource query match rows stored in either form.
            var parameters = new Dictionary<string, object>
            {
                { "@cpfCnpj", cpfCnpj },
                { "@cpfCnpjMascarado", cpfCnpj.FormatCpfCnpj() }
            };
            return GetEntities(model, sql, parameters).ToArray();
        }

        /// <summary>
        /// Returns an empty array for any clienteId, and EnderecosTipos below does the same, so
        /// callers get an empty list and never null.
        /// </summary>
        public IList<ClienteEndereco> Enderecos(double clienteId)
        {
            return new ClienteEndereco[0];
        }

        public IList<ClienteEnderecoTipo> EnderecosTipos()
        {
            return new ClienteEnderecoTipo[0];
        }
    }
}

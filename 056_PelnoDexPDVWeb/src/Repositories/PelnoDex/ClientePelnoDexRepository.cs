/*
 * Reads customer data for the point of sale. The CSV exports build queries over VW_CAD_CLIENTE_PDV
 * with extension helpers and pass them to GetCsvResult. The host methods return typed arrays built
 * by GetEntities. Their SQL is either written inline or loaded from embedded resources by
 * GetSelectTextFromResource in the base class. The photo method compares checksums so that image
 * data is sent only when the caller's copy differs.
 */
using PelnoDex.PDV.Model.Models.Cadastros.Arquivo;
using PelnoDex.PDV.Model.Models.Cadastros.Cliente;
using PelnoDex.PDV.Model.Models.Operacoes.Arquivo;
using PelnoDex.PDV.Model.Results;
using PelnoDex.PDV.Web.IntegratorBusiness;
using PelnoDex.PDV.Web.Repositories.Contracts;
using PelnoDex.PDV.Web.Repositories.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Http;

namespace PelnoDex.PDV.Web.Repositories.PelnoDex
{
    public class ClientePelnoDexRepository : PelnoDexRepository, IClienteRepository
    {
        #region Csv

        public CsvResult ClienteCsv(Double clienteId)
        {
            var query = this.CsvQuery(VW_CAD_CLIENTE_PDV, clienteId);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesCsv()
        {
            // Uses the same helper as ClienteCsv(Double), with null in place of a single customer
            // id.
            var query = this.CsvQuery(VW_CAD_CLIENTE_PDV, null);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesCsv(IList<Double> clienteIds)
        {
            var query = this.CsvQueryByIds(VW_CAD_CLIENTE_PDV, clienteIds);
            return GetCsvResult<Cliente>(query);
        }

        /// <summary>
        /// The helper filters the customer view by the last-update timestamp passed in.
        /// </summary>
        public CsvResult ClientesAlteradosCsv(DateTime dataHoraUltimaAtualizacao)
        {
            var query = this.CsvQueryByDataHoraUltimaAtualizacao(VW_CAD_CLIENTE_PDV, dataHoraUltimaAtualizacao);
            return GetCsvResult<Cliente>(query);
        }
        #endregion

        #region Host 

        public CsvResult ClientesPorCpfCnpjCsv(String cpfCnpj)
        {
            var query = this.CsvQueryByCpfCnpj(VW_CAD_CLIENTE_PDV, cpfCnpj);
            return GetCsvResult<Cliente>(query);
        }

        public CsvResult ClientesPorFoneCsv(String fone)
        {
            var query = this.CsvQueryByFone(VW_CAD_CLIENTE_PDV, fone);
            return GetCsvResult<Cliente>(query);
        }

        /// <summary>
        /// Buyer names come from service records in TbOpr_Atendimento, not from the customer view.
        /// Any row whose phone contains the given text matches, so "9988" matches "5511999887766".
        /// DISTINCT collapses repeated names.
        /// </summary>
        public IList<ClienteComprador> CompradoresPorFone(String fone)
        {
            // The empty instance fixes the entity type that GetEntities maps rows into.
            var compradorModel = new ClienteComprador();
            var compradorQuery = "SELECT DISTINCT Comprador AS Nome FROM TbOpr_Atendimento WHERE Fone LIKE @fone";
            // The value is wrapped in % on both sides for a substring LIKE match, and it is bound
            // as a parameter rather than written into the SQL text.
            var parameters = new Dictionary<String, Object>
            {
                { "@fone", $"%{fone}%" }
            };
            var compradoresResult = GetEntities(compradorModel, compradorQuery, parameters);
            return compradoresResult.ToArray();
        }

        /// <summary>
        /// Returns an empty response when the customer has no photo row. Otherwise Checksum is
        /// always set, and Imagem is set only when Checksum differs from the caller's value. For
        /// example, a caller that sends the current checksum gets Checksum back with Imagem left
        /// unset.
        /// </summary>
        public ArquivoImageResponse Imagem(Double clienteId, String checksum)
        {
            var queryClienteFoto = this.ClienteFotoQuery(VW_CAD_CLIENTE_FOTO_PDV, clienteId);
            var arquivoImage = GetEntity<ArquivoImage>(queryClienteFoto);

            var resultado = new ArquivoImageResponse();
            if (arquivoImage != null)
            {
                resultado.Checksum = PelnoDexIntegratorBusiness.GetChecksum(arquivoImage);

                if (resultado.Checksum != checksum)
                {
                    // The image is resolved against the URL of the current request, so this line
                    // needs an active HTTP context; HttpContext.Current is null outside a request.
                    resultado.Imagem = PelnoDexIntegratorBusiness.GetImagem(HttpContext.Current.Request.Url, arquivoImage.CadastroId, global::PelnoDex.Business.Enums.ImageConfigEnum.ClientePDV);

                }
            }

            return resultado;
        }

        public IList<ClienteFinanceiro> Financeiros(IList<Double> clienteIds)
        {
            var clienteFinanceiroModel = new ClienteFinanceiro();
            // The SQL is an embedded resource named after the model type, read by the base class
            // loader.
            var query = GetSelectTextFromResource(clienteFinanceiroModel);
            var parameters = new Dictionary<String, Object>
            {
                { "@cCliente", clienteIds}
            };
            return GetEntities(clienteFinanceiroModel, query, parameters).ToArray();
        }

        public IList<ClienteHistoricoCheque> HistoricosChequesPorCpfCnp(String cpfCnpj)
        {
            var model = new ClienteHistoricoCheque();
            var query = GetSelectTextFromResource(model);
            var parameters = new Dictionary<String, Object>
            {
                { "@cpfCnpj",cpfCnpj}
            };
            return GetEntities(model, query, parameters).ToArray();
        }

        public IList<ClienteEndereco> Enderecos(Double clienteId)
        {
            var model = new ClienteEndereco();
            var query = GetSelectTextFromResource(model);
            var parameters = new Dictionary<String, Object>
            {
                { "@cCliente", clienteId },
            };
            return GetEntities(model, query, parameters).ToArray();
        }

        public IList<ClienteEnderecoTipo> EnderecosTipos()
        {
            var model = new ClienteEnderecoTipo();
            // The table name is a compile-time constant, so interpolating it puts no caller input
            // into the SQL.
            var query = $"SELECT DISTINCT Descricao AS Tipo FROM {TB_CAD_PESSOA_ENDERECO_TIPO}";
            return GetEntities(model, query).ToArray();
        }
        #endregion
    }
}

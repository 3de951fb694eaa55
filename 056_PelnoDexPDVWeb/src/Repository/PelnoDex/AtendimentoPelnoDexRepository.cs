/*
 * Serves the Atendimento registers (PontoVenda, CanalVenda, Comanda, LocalizacaoComanda and
 * Entregador) as CSV results. Each method pairs a model type with a query that an extension method
 * builds over a view or table name constant, and passes it to GetCsvResult in one call. The class
 * keeps no state beyond what the base constructor receives.
 */
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Collections.Generic;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    public class AtendimentoPelnoDexRepository : PelnoDexRepository, IAtendimentoRepository
    {
        public AtendimentoPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        public CsvResultDTO PontosVendaCsv()
        {
            return GetCsvResult<PontoVenda>(
                this.PontoVendaCsvQueryTyple(VW_CAD_PONTO_VENDA_PDV)
                );
        }

        public CsvResultDTO CanaisVendaCsv()
        {
            return GetCsvResult<CanalVenda>(
                this.CanalVendaCsvQueryTyple(TB_CAD_CANAL_VENDA_PDV)
                );
        }

        /// <summary>
        /// The query builder gets the requested ids and the EmpresaId given at construction as well
        /// as the view name. LocalizacoesCsv is the only other method here that passes EmpresaId.
        /// </summary>
        public CsvResultDTO ComandasCsv(IList<double> comandaIds)
        {
            return GetCsvResult<Comanda>(
                this.ComandaCsvQueryTyple(VW_CAD_COMANDA_PDV, comandaIds, EmpresaId)
                );
        }

        public CsvResultDTO LocalizacoesCsv()
        {
            return GetCsvResult<LocalizacaoComanda>(
                this.LocalizacaoComandaCsvQueryTyple(VW_CAD_LOCALIZACAO_COMANDA_PDV, EmpresaId)
                );
        }

        public CsvResultDTO EntregadoresCsv()
        {
            return GetCsvResult<Entregador>(
                this.EntregadorCsvQueryTyple(VW_CAD_ENTREGADOR_PDV)
                );
        }
    }
}

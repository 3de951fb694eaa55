/*
 * Serves the attendance-related CSV exports on the Safe connection. Each method hands a query
 * tuple built by an extension method, or only an entity type, to the base class's GetCsvResult.
 * The tuple's element types decide which overload runs, and calls that give only a type run no
 * query.
 */
using System.Collections.Generic;
using Dapper;
using Veltatec.Base.Utils;
using PelnoDex.PDV.Model.Contracts.Repository;
using PelnoDex.PDV.Model.Database.Safe.Atendimento;
using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Atendimento;
using PelnoDex.PDV.Model.Models.Cadastros.Estoque;
using PelnoDex.PDV.Model.Models.Cadastros.Vendas;
using PelnoDex.PDV.Model.Models.PreVendas;
using PelnoDex.PDV.Web.Data;
using PelnoDex.PDV.Web.Repository.Extensions;

namespace PelnoDex.PDV.Web.Repository.Safe
{
    public class AtendimentoSafeRepository : SafeRepository, IAtendimentoRepository
    {
        public AtendimentoSafeRepository(System.Data.Common.DbConnection connection, int empresaId) : base(connection, empresaId)
        {
        }

        #region Pontos Venda

        public CsvResultDTO PontosVendaCsv()
        {
            // No query runs here, so the result holds the name "PontoVenda" and a null csv.
            CsvResultDTO csvResult = GetCsvResult<PontoVenda>();

            return csvResult;
        }

        #endregion

        #region Canais Venda

        public CsvResultDTO CanaisVendaCsv()
        {
            // This uses the same type argument as PontosVendaCsv, so the result is also named
            // "PontoVenda" and has no content.
            CsvResultDTO csvResult = GetCsvResult<PontoVenda>();

            return csvResult;
        }

        #endregion

        #region Comandas

        public CsvResultDTO ComandasCsv( IList<double> comandaIds )
        {
            // The tuple pairs a query over VW_MESA_PDV, filtered by comandaIds, with any callbacks
            // it carries. Its element types choose the GetCsvResult overload.
            CsvResultDTO csvResult = GetCsvResult( this.ComandaCsvQueryTyple( VW_MESA_PDV, comandaIds ) );

            return csvResult;
        }

        #endregion

		#region Localizações Comanda

		public CsvResultDTO LocalizacoesCsv()
		{
			CsvResultDTO csvResult = GetCsvResult<LocalizacaoComanda>();

			return csvResult;
		}

		#endregion

		#region Entregadores

		public CsvResultDTO EntregadoresCsv()
		{
			// The query reads VW_ENTREGADOR_PDV. The name comes from the entity type of the query.
			CsvResultDTO csvResult = GetCsvResult( this.EntregadorCsvQueryTyple( VW_ENTREGADOR_PDV ) );

			return csvResult;
		}

		#endregion
	}
}

using PelnoDex.PDV.Model.DTOs.Csv;
using PelnoDex.PDV.Model.Models.Cadastros.Pessoa;
using PelnoDex.PDV.Web.Repository.Extensions;
using System.Data.Common;


namespace PelnoDex.PDV.Web.Repository.PelnoDex
{
    /// <summary>
    /// Representa um repositório para a entidade <see cref="Biometria"/>
    /// </summary>
    public class BiometriaPelnoDexRepository : PelnoDexRepository, IBiometriaRepository
    {
        /// <summary>
        /// Inicializa uma nova instância da classe <see cref="BiometriaPelnoDexRepository"/>.
        /// </summary>
        /// <param name="connection">Conexão com o banco de dados.</param>
        /// <param name="empresaId">Identificador único da empresa.</param>
        public BiometriaPelnoDexRepository(DbConnection connection, int empresaId) : base(connection, empresaId)
        {
            // Empty.
        }

        /// <summary>
        /// Obtém uma consulta para a exportação das biometrias em formato CSV.
        /// </summary>
        /// <returns>Dados no formata CSV.</returns>
        public CsvResultDTO BiometriasCsv()
        {
            // With no query argument, the CSV comes from the generic GetCsvResult overload for the
            // Biometria model.
            return GetCsvResult<Biometria>();
        }
    }
}

/*
 * Maps one row of the SiscobraArquivoLog table through the framework's Table and Column
 * attributes, with Id on the cArquivo column marked as the incremental key, plus a description, a
 * creation date and time, and an Etapa value that is fixed in code rather than stored per
 * instance.
 */
namespace Safe.Domain.Entities.IntegradorBancoTopazo
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

	/// <summary>
	/// Entidade que representa o log de arquivos do Siscobra
	/// </summary>
	[Table(Name = "SiscobraArquivoLog", Description = "Tabela de Log de recebimentos do siscobra")]
    public class SiscobraArquivoLogVO : SafeEntity
    {
        /// <summary>
        /// Codigo
        /// </summary>
        [IncrementalKey]
        [Column(Name = "cArquivo", Description = "Código do arquivo")]
        public double? Id { get; set; }
        
        /// <summary>
        /// Descricao
        /// </summary>
        [Column(Name = "Descricao", Description = "Descricao do Arquivo")]
        public string Descricao { get; set; }

        /// <summary>
        /// DataCriacao
        /// </summary>
        [Column(Name = "DataCriacao", Description = "Data de Emissão do Arquivo")]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// HoraCriacao
        /// </summary>
        [Column(Name = "HoraCriacao", Description = "Hora da criação do arquivo")]
        public TimeSpan HoraCricao { get; set; }
        
        /// <summary>
        /// Etapa
        /// </summary>
        [Column(Name = "Etapa", Description = "Etapa da criação do integrador")]
        public Int32 Etapa
        {
            // The property has no setter, so every instance reports Etapa 1, and nothing read from
            // the Etapa column can change that value on the object.
            get { return 1; }
        }
    }
}

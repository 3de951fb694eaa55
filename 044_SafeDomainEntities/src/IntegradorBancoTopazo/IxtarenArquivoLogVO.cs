namespace Safe.Domain.Entities.IntegradorBancoTopazo
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

	/// <summary>
	/// Entidade que representa o log de importacao de arquivos de log do Topázio
	/// </summary>
	[Table(Name = "IxtarenArquivoLog", Description = "Tabela de Log de recebimentos do banco topázio")]
    public class IxtarenArquivoLogVO : SafeEntity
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
    }
}

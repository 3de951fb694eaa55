/*
 * Entity for internal mail messages. Each property is tagged with a column of the CorreioInterno
 * table, and the key uses generation method Method1 with a public setter, so callers can also
 * assign it directly.
 */
using System;
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Correio
{
    /// <summary>
    /// Classe que representa a entidade de Correio Interno
    /// </summary>
    [TableAttribute(Name = "CorreioInterno", Description = "Tabela de Correio Interno")]
    public class CorreioInternoVO : SafeEntity
    {
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.Method1)]
        [ColumnAttribute(Name = "Codigo")]
        public double? Id { get; set; }

        /// <summary>
        /// This is a non-nullable double, so a message built without an origin reference holds 0
        /// here.
        /// </summary>
        [ColumnAttribute(Name = "CodigoMensagemOrigem")]
        public double IdMensagemOrigem { get; set; }

        [ColumnAttribute(Name = "Origem", IsNullable = true, Length = 50)]
        public string Origem { get; set; }

        [ColumnAttribute(Name = "Destino", IsNullable = true, Length = 50)]
        public string Destino { get; set; }

        [ColumnAttribute(Name = "Assunto", IsNullable = true, Length = 50)]
        public string Assunto { get; set; }

        /// <summary>
        /// DataEnvio and DataLeituraMensagemOrigem are non-nullable DateTime and hold
        /// DateTime.MinValue when unassigned, while DataLido accepts null.
        /// </summary>
        [ColumnAttribute(Name = "DataEnvio", IsNullable = true, Length = 50)]
        public DateTime DataEnvio { get; set; }

        [ColumnAttribute(Name = "DataLido", IsNullable = true, Length = 50)]
        public DateTime? DataLido { get; set; }

        [ColumnAttribute(Name = "DataLeituraMensagemOrigem", IsNullable = true, Length = 50)]
        public DateTime DataLeituraMensagemOrigem { get; set; }

        /// <summary>
        /// Times are kept as separate strings of up to 15 characters beside the date columns.
        /// </summary>
        [ColumnAttribute(Name = "HoraEnvio", IsNullable = true, Length = 15)]
        public string HoraEnvio { get; set; }

        [ColumnAttribute(Name = "HoraLido", IsNullable = true, Length = 15)]
        public string HoraLido { get; set; }

        [ColumnAttribute(Name = "Obs", IsNullable = true)]
        public string Observacao { get; set; }

        /// <summary>
        /// Lido and Informado are plain bool and read false until set.
        /// </summary>
        [ColumnAttribute(Name = "Lido", IsNullable = true)]
        public bool Lido { get; set; }

        [ColumnAttribute(Name = "Informado", IsNullable = true)]
        public bool Informado { get; set; }
    }
}

/*
 * Entity flagged with IsView for the VwCorreioInterno view. It carries a subset of the columns
 * declared in CorreioInternoVO plus a DataHoraEnvio column, and it holds data only.
 */
using System;
using Safe.Domain.Contracts;
using Veltatec.Data.Framework.Enum;
using Veltatec.Data.Framework.Attributes;

namespace Safe.Domain.Entities.Operacao.Correio
{
    /// <summary>
    /// Classe que representa uma view de Correio Interno
    /// </summary>
    [TableAttribute(Name = "VwCorreioInterno", Description = "View de Correio Interno", IsView = true)]
    public class CorreioInternoVW : SafeEntity
    {
        /// <summary>
        /// This has a public setter and a Codigo key, as in CorreioInternoVO, but no generation
        /// method.
        /// </summary>
        [IncrementalKey]
        [ColumnAttribute(Name = "Codigo")]
        public double? Id { get; set; }

        [ColumnAttribute(Name = "Origem", IsNullable = true, Length = 50)]
        public string Origem { get; set; }

        [ColumnAttribute(Name = "Destino", IsNullable = true, Length = 50)]
        public string Destino { get; set; }

        [ColumnAttribute(Name = "Assunto", IsNullable = true, Length = 50)]
        public string Assunto { get; set; }

        [ColumnAttribute(Name = "DataEnvio", IsNullable = true, Length = 50)]
        public DateTime DataEnvio { get; set; }

        [ColumnAttribute(Name = "HoraEnvio", IsNullable = true, Length = 15)]
        public string HoraEnvio { get; set; }

        /// <summary>
        /// Besides the separate DataEnvio and string HoraEnvio, the view supplies DataHoraEnvio as
        /// a single DateTime value.
        /// </summary>
        [ColumnAttribute(Name = "DataHoraEnvio", IsNullable = true, Length = 50)]
        public DateTime DataHoraEnvio { get; set; }

        [ColumnAttribute(Name = "Lido", IsNullable = true)]
        public bool Lido { get; set; }

        [ColumnAttribute(Name = "Obs", IsNullable = true)]
        public string Observacao { get; set; }
    }
}

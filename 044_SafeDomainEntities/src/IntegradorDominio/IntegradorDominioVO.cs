namespace Safe.Domain.Entities.IntegradorDominio
{
    using Veltatec.Data.Framework.Attributes;
    using Veltatec.Data.Framework.Enum;
    using Safe.Domain.Contracts;
    using System;

    /// <summary>
    /// Entidade que representa os Arquivos do Integrador
    /// </summary>
    [Table(Name = "IntegradorDominio", Description = "Tabela de Envio de DFes do Integrador")]
    public class IntegradorDominioVO : SafeEntity
    {


        /// <summary>
        /// Identificador do envio (Cod)
        /// </summary>
        [IncrementalKey(GenerationMethod = IdGenerationMethodEnum.SqlServer)]
        [Column(Name = "Cod", Header = "Código")]
        public double? Id { get; protected set; }

        /// <summary>
        /// Chave do DF-e (ChaveDFe)
        /// </summary>
        [Column(Name = "ChaveDFe", Header = "Chave DF-e", Length = 44)]
        public string ChaveDFe { get; set; }

        /// <summary>
        /// Data
        /// </summary>
        [Column(Name = "Data",
                Header = "Data",
                IsOnlyDatePart = true,
                IsNullable = true)]
        public DateTime? Data { get; set; }

        /// <summary>
        /// Id do envio
        /// </summary>
        [Column(Name = "IDEnvio",
                Header = "Id do Envio",
                Length = 50,
                IsNullable = true)]
        public string IDEnvio { get; set; }

        /// <summary>
        /// Se ta processado?
        /// </summary>
        [Column(Name = "IsProcessado", Header = "Está Processado?")]
        public bool IsProcessado { get; set; }


        /// <summary>
        /// Tipo de documento
        /// </summary>
        [Column(Name = "TipoDoc",
                Header = "Tipo de Documento",
                Length = 100,
                IsNullable = true)]
        public string TipoDoc { get; set; }
        
    }
}

/*
 * Maps the PdvParametros table to a point-of-sale entry with a required description, an optional
 * IP of up to 30 characters and its settings stored as JSON text.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Empresa
{
    [Table(Name = "PdvParametros")]
    public class PdvParametrosVO : SafeEntity
    {
        /// <summary>
        /// The key is generated by the database, yet the setter is public, unlike sibling entities
        /// that use a protected setter.
        /// </summary>
        [IncrementalKey(GenerationMethod = Veltatec.Data.Framework.Enum.IdGenerationMethodEnum.Database)]
        [Column(Name = "Cod")]
        public double? Id
        {
            get;
            set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do PDV", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }

        [Column(Name = "Ip", Header = "IP do PC", IsNullable = true, Length = 30)]
        public string Ip { get; set; }

        /// <summary>
        /// Required and declared IsMax. This class keeps the JSON as a raw string and does not
        /// parse or validate it.
        /// </summary>
        [Column(Name = "ParametrosJson", Header = "Parâmetros JSON", Description = "Parâmetros JSON", IsNullable = false, IsMax = true)]
        public string ParametrosJson { get; set; }
    }
}

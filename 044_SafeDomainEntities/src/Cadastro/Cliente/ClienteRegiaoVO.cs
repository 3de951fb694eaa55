/*
 * Maps the Regioes table to a region with a code, a required description and a price surcharge
 * given as a percentage.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "Regioes", Description = "Tabela de segmento de Regiões")]
    public class ClienteRegiaoVO : SafeEntity
    {
        /// <summary>
        /// The setter is protected, so only this class or a subclass can assign Id through the
        /// property.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id
        {
            get;
            protected set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição da Regiao", IsNullable = false, Length = 50)]
        public string Descricao { get; set; }

        /// <summary>
        /// AcrescimoPreco is a non-nullable double, so an unset surcharge reads as 0.
        /// ClienteRegiaoVW exposes the same column as double?.
        /// </summary>
        [Column(Name = "AcrescimoPreco", Header = "Acrescimo Preço", Description = "% Acrescimo", IsNullable = false, Length = 50)]
        public double AcrescimoPreco { get; set; }
    }
}

/*
 * Maps ConvVinc, which links agreements to clients. The Convenio and Cliente codes are both marked
 * as composite key parts, so the pair identifies a row and neither part is generated.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Convenio
{
    [Table(Name = "ConvVinc", Description = "Tabela de Vinculos de Convenio com Clientes")]
    public class ConvVincSafeVO : SafeEntity
    {
        /// <summary>
        /// The property Convenio maps the Codigo column. Both key parts are non-nullable doubles,
        /// so an unset part reads as 0.
        /// </summary>
        [Veltatec.Data.Framework.Attributes.CompositeKeyPartAttribute]
        [Veltatec.Data.Framework.Attributes.ColumnAttribute(Name = "Codigo")]
        public double Convenio
        {
            get; set;
        }

        [Veltatec.Data.Framework.Attributes.CompositeKeyPartAttribute]
        [Veltatec.Data.Framework.Attributes.ColumnAttribute(Name = "Cliente")]
        public double Cliente
        {
            get; set;
        }
    }
}

/*
 * Maps the ClientesSegmento table to a client segment with a code and a required description of up
 * to 60 characters.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "ClientesSegmento", Description = "Tabela de segmento de Clientes")]
    public class ClienteSegmentoVO : SafeEntity
    {
        /// <summary>
        /// The protected setter means only this class or a subclass can assign Id through the
        /// property.
        /// </summary>
        [IncrementalKey]
        [Column(Name = "Codigo")]
        public double? Id
        {
            get;
            protected set;
        }

        [Column(Name = "Descricao", Header = "Descrição", Description = "Descrição do Segmento do Cliente", IsNullable = false, Length = 60)]
        public string Descricao { get; set; }
    }
}

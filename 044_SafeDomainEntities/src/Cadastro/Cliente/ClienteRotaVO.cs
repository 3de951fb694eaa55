/*
 * Maps the Rota table to a route with a code and a required description of up to 60 characters.
 * ClienteSafeVO refers to it through its Rota property.
 */
using Veltatec.Data.Framework.Attributes;
using Safe.Domain.Contracts;

namespace Safe.Domain.Entities.Cadastro.Cliente
{
    [Table(Name = "Rota", Description = "Tabela de segmento de Clientes")]
    public class ClienteRotaVO : SafeEntity
    {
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

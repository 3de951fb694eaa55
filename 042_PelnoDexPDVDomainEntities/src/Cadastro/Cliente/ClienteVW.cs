using Veltatec.Data.Framework.Attributes;

namespace PelnoDex.PDV.Domain.Entities.Cadastro.Cliente
{
    /// <summary>
    /// View over the customers; it adds the credit still available (limit less open titles).
    /// </summary>
    [Table(Name = "VwCad_Cliente", Description = "Clientes")]
    public class ClienteVW : ClienteVO
    {
        [Column(Name = "LimiteDisponivel", Header = "Limite Disponivel")]
        public decimal LimiteDisponivel { get; set; }
    }
}

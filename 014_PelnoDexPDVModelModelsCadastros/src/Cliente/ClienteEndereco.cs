using PelnoDex.PDV.Model.Attributes;
using PelnoDex.PDV.Model.Contracts;

namespace PelnoDex.PDV.Model.Models.Cadastros.Cliente
{
    /// <summary>
    /// One address of a customer.
    /// </summary>
    public class ClienteEndereco : Entity
    {
        [Column("cEndereco")]
        public double Id { get; set; }
        [Column("cCliente")]
        public double ClienteId { get; set; }
        public string Tipo { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Complemento { get; set; }
        public string Cep { get; set; }
        [Column("cMunicipio")]
        public double? MunicipioId { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
    }
}

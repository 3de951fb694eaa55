/*
 * Street address used by both issuer and recipient; every field is a free string with no format
 * checks.
 */
namespace Veltatec.NFe.Business.BusinessArgs
{
    public class InfNFeEmitDestEnderArgs
    {
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Bairro { get; set; }
        public string Complemento { get; set; }
        public string Municipio { get; set; }
        public string MunicipioNome { get; set; }
        public string Uf { get; set; }
        public string Cep { get; set; }
        public string Pais { get; set; }
        public string PaisNome { get; set; }
        public string Fone { get; set; }

        public InfNFeEmitDestEnderArgs()
        {
            // Each new address starts with the country code and name set here, so callers override
            // them only for another country.
            this.Pais = "1058";
            this.PaisNome = "BRASIL";
        }
    }
}

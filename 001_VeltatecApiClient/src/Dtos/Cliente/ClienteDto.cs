namespace Veltatec.Api.Client.Dtos.Cliente
{
    /// <summary>
    /// Customer record of the main API, as answered by cadclientes/CpfCnpj=.
    /// </summary>
    public class ClienteDto
    {
        public string CpfCnpj { get; set; }
        public string ApelidoFantasia { get; set; }
        public string NomeRazao { get; set; }
        public string Cep { get; set; }
        public string Endereco { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Municipio { get; set; }
        public string Uf { get; set; }
        public string Fone { get; set; }
        public string Email { get; set; }
        public string ContratoKey { get; set; }
    }
}

namespace Veltatec.Api.Client.Dtos.Empresa
{
    /// <summary>
    /// Company data posted to ConfigEmpresa of the invoicing API.
    /// </summary>
    public class EmpresaDto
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
        public string VersaoVeltatec { get; set; }
    }
}

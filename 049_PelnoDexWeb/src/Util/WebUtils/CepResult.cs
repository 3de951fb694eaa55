namespace PelnoDex.WebUtils.Result
{
    /// <summary>
    /// The address of a CEP as the pages fill their fields with it.
    /// </summary>
    public class CepResult
    {
        public string Logradouro { get; set; }
        public string Bairro { get; set; }
        public string Localidade { get; set; }
        public string Uf { get; set; }
    }
}

namespace PelnoDex.Business.Services.Pessoa.Results
{
    /// <summary>
    /// Defini uma Pessoa em Email
    /// </summary>
    public class PessoaEmailResult
    {
        /// <summary>
        /// E-mail
        /// </summary>
        public string Email { get; set; }
    }
}

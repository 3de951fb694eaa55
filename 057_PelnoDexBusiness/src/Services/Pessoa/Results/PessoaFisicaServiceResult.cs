namespace PelnoDex.Business.Services.Pessoa.Results
{
    /// <summary>
    /// Classe de resultado de servio de consulta a Pessoa Fsica
    /// </summary>
    public class PessoaFisicaServiceResult : PessoaBaseServiceResult
    {
        /// <summary>
        /// Dados de Pessoa Fsica retornado pelo servio 
        /// </summary>
        public PessoaFisicaResult PessoaFisica { get; set; }
    }
}

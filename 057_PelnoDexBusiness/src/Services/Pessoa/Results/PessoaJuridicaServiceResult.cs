namespace PelnoDex.Business.Services.Pessoa.Results
{
    /// <summary>
    /// Classe de resultado de servio de consulta a Pessoa Jurdica
    /// </summary>
    public class PessoaJuridicaServiceResult : PessoaBaseServiceResult
    {
        /// <summary>
        /// Dados de Pessoa Jurdica retornado pelo servio 
        /// </summary>
        public PessoaJuridicaResult PessoaJuridica { get; set; }
    }
}

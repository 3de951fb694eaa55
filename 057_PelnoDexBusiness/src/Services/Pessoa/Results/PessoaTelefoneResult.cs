namespace PelnoDex.Business.Services.Pessoa.Results
{
    /// <summary>
    /// Defini uma Pessoa em Telefone
    /// </summary>
    public class PessoaTelefoneResult
    {
        /// <summary>
        /// Telefone.
        /// </summary>
        public string Fone { get; set; }

        /// <summary>
        /// Descrio do tipo de telefone.
        /// </summary>
        public string FoneTipoDescricao { get; set; }

        /// <summary>
        /// Indica se o telefone  principal.
        /// </summary>
        public bool Padrao { get; set; }
    }
}

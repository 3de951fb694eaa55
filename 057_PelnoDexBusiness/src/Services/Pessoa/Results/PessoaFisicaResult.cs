namespace PelnoDex.Business.Services.Pessoa.Results
{
    using PelnoDex.Business.Services.Pessoa.Results;

    /// <summary>
    /// Dados retornados por serviço de Pesquisa de Pessoa Fsica de terceiros
    /// </summary>
    public class PessoaFisicaResult
    {
        /// <summary>
        /// Cpf da pessoa fsica.
        /// </summary>
        public string Cpf { get; set; }

        /// <summary>
        ///     Registro Geral RG da pessoa fsica.
        /// </summary>
        public string Rg { get; set; }

        /// <summary>
        ///     Sigla do Orgo Emissor do RG em formato de texto.
        /// </summary>
        public string RgOrgaoEmissorSigla { get; set; }

        /// <summary>
        ///     Sigla da UF do Orgo Emissor do RG em formato de texto.
        /// </summary>
        public string RgOrgaoEmissorUFSigla { get; set; }

        /// <summary>
        ///     Data de emisso do RG em formato (AAAA-MM-DD).
        /// </summary>
        public string RgDataEmissao { get; set; }

        /// <summary>
        ///     Nome da pessoa fsica.
        /// </summary>
        public string Nome { get; set; }

        /// <summary>
        ///     Apelido da pessoa fsica.
        /// </summary>
        public string Apelido { get; set; }

        /// <summary>
        ///     Data de nascimento da pessoa fsica.
        ///     Retorno em formato de texto. Formatos aceitos (AAAA-MM-DD)
        /// </summary>
        public string NascimentoData { get; set; }

        /// <summary>
        ///     Situao da pessoa fsica junto  Receita Federal em formato
        ///     de texto.
        /// </summary>
        public string SituacaoReceita { get; set; }

        /// <summary>
        ///     Data de inscrio da pessoa fsica
        ///     junto a Receita Federal. Retorno em formato de texto. Formatos
        ///     aceitos (AAAA-MM-DD)
        /// </summary>
        public string DataInscricao { get; set; }

        /// <summary>
        ///     Dgito verificador do CPF da pessoa fsica.
        /// </summary>
        public string DigitoVerificador { get; set; }

        /// <summary>
        ///     Indica se j foi emitido comprovante de rendimentos para a
        ///     pessoa fsica.
        /// </summary>
        public string ComprovanteEmitido { get; set; }

        /// <summary>
        ///     Ano de emisso do comprovante de rendimentos.
        /// </summary>
        public string ComprovanteEmitidoData { get; set; }

        /// <summary>
        ///     Sexo da pessoa fsica corresponde  letra "M" ou "F" em formato
        ///     de texto.
        /// </summary>
        public string Sexo { get; set; }

        /// <summary>
        ///     Nome do pai da pessoa fsica.
        /// </summary>
        public string FiliacaoPaiNome { get; set; }

        /// <summary>
        ///     Nome da me da pessoa fsica
        /// </summary>
        public string FiliacaoMaeNome { get; set; }

        /// <summary>
        ///     Descrio do estado civil da pessoa fsica.
        /// </summary>
        public string EstadoCivilDescricao { get; set; }

        /// <summary>
        ///     Nome do cnjuge da pessoa fsica.
        /// </summary>
        public string ConjugeNome { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Falls back from name to nickname to CPF, and only reaches the default type name when
            // all three are null. An empty string is not null, so an empty Nome is returned as it
            // is rather than falling through to Apelido.
            return this.Nome ?? this.Apelido ?? this.Cpf ?? base.ToString();
        }
    }
}

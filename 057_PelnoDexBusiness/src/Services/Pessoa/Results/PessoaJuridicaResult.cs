namespace PelnoDex.Business.Services.Pessoa.Results
{
    using PelnoDex.Business.Services.Pessoa.Results;

    /// <summary>
    ///     Dados de pessoa jurdica.
    /// </summary>
    public class PessoaJuridicaResult : PessoaBaseServiceResult
    {
        /// <summary>
        ///     Razo social da empresa.
        /// </summary>
        public string Razao { get; set; }

        /// <summary>
        ///     Nome fantasia da empresa
        /// </summary>
        public string Fantasia { get; set; }

        /// <summary>
        ///     CNPJ da Empresa
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        ///     Inscrio estadual da empresa.
        /// </summary>
        public string Ie { get; set; }

        /// <summary>
        ///     Inscrio estadual de produtor
        /// </summary>
        public string IeProdutor { get; set; }

        /// <summary>
        ///     Situao junto  receita federal.
        /// </summary>
        public string SituacaoReceita { get; set; }

        /// <summary>
        ///     Indicador de inscrio estadual tabela (1, 2 ou 9)
        /// </summary>
        public string IndicadorIe { get; set; }

        /// <summary>
        ///     Inscrio municipal.
        /// </summary>
        public string InscricaoMunicipal { get; set; }

        /// <summary>
        ///     Inscrio SUFRAMA.
        /// </summary>
        public string Suframa { get; set; }

        /// <summary>
        ///     Data de fundao da empresa.
        /// </summary>
        public string DataFundacao { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Falls back from corporate name to trade name to CNPJ, and only reaches the base
            // ToString when all three are null. An empty string stops the chain, so a blank Razao
            // yields an empty display text.
            return this.Razao ?? this.Fantasia ?? this.Cnpj ?? base.ToString();
        }
    }
}

namespace PelnoDex.Domain.Enums.Pessoa
{
    /// <summary>
    /// Codes (PessoaEnderecoTipoVO.Id) of the address types the business code assigns.
    /// </summary>
    public enum EnderecoTipoEnum
    {
        Residencial = 1,

        Comercial = 2
    }
}

namespace PelnoDex.Domain.Enums.Pessoa
{
    /// <summary>
    /// Codes (PessoaFoneTipoVO.Id) of the phone types the business code assigns; 1 is the type a
    /// phone saved without one gets (PessoaBusiness).
    /// </summary>
    public enum FoneTipoEnum
    {
        Residencial = 1,

        Comercial = 2
    }
}

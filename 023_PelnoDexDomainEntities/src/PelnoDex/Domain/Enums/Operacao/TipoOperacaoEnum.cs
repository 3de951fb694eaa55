namespace PelnoDex.Domain.Enums.Operacao
{
    /// <summary>
    /// Codes of OperacaoCadastroVO.TipoOperacao (an int column). 0 is the operation a register page
    /// writes when it saves a record (the one its files and images hang from); the pages number
    /// the rest after their operation kinds (1 edit, 2 detail, 3 delete, 4 other).
    /// </summary>
    public static class TipoOperacaoEnum
    {
        public const int Entrada = 0;

        public const int Alteracao = 0;
    }
}

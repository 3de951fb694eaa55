
/*
 * Nine movement kinds are numbered 1 to 9 by implicit increment, so 0 has no name.
 */
namespace PelnoDex.Business.Enums
{
    public enum TipoMovimentacaoFinanceiraEnum
    {
        Registradora = 1,
        Tesouraria,
        ContaBancaria,
        Duplicata,
        Boleto,
        Cheque,
        Cartao,
        Credito,
        Vale,
    }
}

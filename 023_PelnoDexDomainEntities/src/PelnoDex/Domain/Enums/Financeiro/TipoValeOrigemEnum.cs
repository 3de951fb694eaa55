/*
 * Voucher origins are numbered implicitly from 0 (TrocoPDV 1, Credito 5), so inserting a member
 * renumbers every member after it.
 */
namespace PelnoDex.Domain.Enums.Financeiro
{
    public enum TipoValeOrigemEnum
    {
        GeradoPDV = 0,
        TrocoPDV,
        Recebimento,
        Venda,
        Manual,
        Credito
    }
}

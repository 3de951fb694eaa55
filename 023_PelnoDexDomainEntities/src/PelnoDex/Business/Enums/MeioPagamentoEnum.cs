/*
 * Enumerates payment methods, numbered from 1, so the default value 0 matches no member.
 */
namespace PelnoDex.Business.Enums {
    public enum MeioPagamentoEnum {
        Dinheiro = 1,
        CartaoDebito = 2,
        TEF = 3,
        Duplicata = 4,
        Boleto = 5,
        Cheque = 6,
        Vale = 7,
        Credito = 8,
    }
}

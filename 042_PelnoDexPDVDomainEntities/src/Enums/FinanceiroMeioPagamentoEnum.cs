namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Payment means a payment form belongs to.
    /// </summary>
    public enum FinanceiroMeioPagamentoEnum
    {
        Dinheiro = 0,
        Cartao = 1,
        CartaoCredito = 2,
        Prazo = 3,
        Pix = 4,
        Online = 5,
        Outros = 6,
    }
}

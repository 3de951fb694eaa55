namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// The cost centres the till's amounts are withdrawn to when it closes, one per payment kind
    /// (the withdrawal cost centres of FinanceiroCentroCustoBusiness).
    /// </summary>
    public enum CentroCustoEnum
    {
        RegistradoraDinheiro = 14,
        RegistradoraCartao = 15,
        RegistradoraCrediario = 16,
        RegistradoraCheque = 17,
        RegistradoraVale = 18,
        RegistradoraBoleto = 29,
        RegistradoraCredito = 30,
        RegistradoraPix = 32,
        RegistradoraDeposito = 37,
        RegistradoraTrocaVales = 39,
    }
}

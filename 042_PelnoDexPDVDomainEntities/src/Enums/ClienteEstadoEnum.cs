namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Credit state of a customer.
    /// </summary>
    public enum ClienteEstadoEnum
    {
        Inadimplente = 1,
        Deverdor = 2,
        LimiteExcedido = 3,
        PossuiTitulosEmAtraso = 4,
        ContemChequeDevolvido = 5,
    }
}

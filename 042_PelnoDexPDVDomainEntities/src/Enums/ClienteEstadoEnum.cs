namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// Credit state of a customer; 0 (the stored default) is a customer with no restriction.
    /// </summary>
    public enum ClienteEstadoEnum
    {
        Normal = 0,
        Inadimplente = 1,
        Deverdor = 2,
        LimiteExcedido = 3,
        PossuiTitulosEmAtraso = 4,
        ContemChequeDevolvido = 5,
    }
}

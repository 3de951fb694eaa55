namespace PelnoDex.PDV.Domain.Enums
{
    /// <summary>
    /// How the cash drawer is reached.
    /// </summary>
    public enum GavetaDinheiroTipoComunicacaoEnum
    {
        Porta = 0,
        SerialParalela = 1,
    }
}

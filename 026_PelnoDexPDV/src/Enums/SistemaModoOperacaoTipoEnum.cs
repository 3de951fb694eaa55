namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Operating mode set by Global.IniciarModo*; null means the normal till.
    /// </summary>
    public enum SistemaModoOperacaoTipoEnum
    {
        GourmetPedido,
        GourmetAtendimentoExpress,
        GourmetMapa,
        ConsultaPreco
    }
}

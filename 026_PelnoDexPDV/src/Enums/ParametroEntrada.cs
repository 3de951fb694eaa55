namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Startup mode picked by Program.Main from the command-line switches.
    /// </summary>
    public enum ParametroEntrada
    {
        Padrao,
        Fiscal,
        NaoFiscal,
        Vendedor,
        GourmetPedido,
        GourmetAtendimentoExpress,
        ConsultaPreco
    }
}

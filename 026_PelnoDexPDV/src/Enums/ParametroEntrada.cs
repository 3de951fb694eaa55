namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Startup mode picked by Program.Main from the command-line switches.
    /// </summary>
    public enum ParametroEntrada
    {
        Padrao,
        // The fiscal start is the default one: FrmLoadConfig runs fiscal only for Padrao.
        Fiscal = Padrao,
        NaoFiscal,
        Vendedor,
        GourmetPedido,
        GourmetAtendimentoExpress,
        ConsultaPreco
    }
}

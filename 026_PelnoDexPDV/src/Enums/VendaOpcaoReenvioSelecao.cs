namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// How the sales to re-send to the back office are picked.
    /// </summary>
    public enum VendaOpcaoReenvioSelecao
    {
        SelecaoManual,
        SelecaoPorPeriodo
    }
}

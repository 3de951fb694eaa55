using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// How the sales to emit as NF-e are picked.
    /// </summary>
    public enum NFeOpcaoEmissaoSelecao
    {
        [Description("Seleção por Venda")]
        SelecaoPorVenda,

        [Description("Seleção Manual")]
        SelecaoManual,

        [Description("Seleção por Período")]
        SelecaoPorPeriodo
    }
}

using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Issue date of an NF-e emitted later for a sale: the sale's date or today.
    /// </summary>
    public enum NFeOpcaoEmissaoData
    {
        [Description("Data da Venda")]
        DataVenda,

        [Description("Data Atual")]
        DataAtual
    }
}

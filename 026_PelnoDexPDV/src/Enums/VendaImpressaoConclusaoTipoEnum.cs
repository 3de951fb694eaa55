using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Document printed when a sale is finished.
    /// </summary>
    public enum VendaImpressaoConclusaoTipoEnum
    {
        [Description("NFC-e")]
        NFCe,
        [Description("NF-e")]
        NFe,
        [Description("Pedido")]
        Pedido
    }
}

using System.ComponentModel;

namespace Veltatec.NFe.Impressao
{
    /// <summary>
    /// Chooses which address the receipt prints for checking the invoice; values are fixed
    /// integers, so keep them stable if persisted.
    /// </summary>
    public enum TipoUrlDanfeNfce
    {
        /// <summary>
        /// URL para consulta da NFCe através do site
        /// </summary>
        [Description("Endereço para consulta da NFCe através do site")]
        UrlConsulta = 0,

        /// <summary>
        /// URL para consulta da NFCe através do QR-Code
        /// </summary>
        [Description("Endereço para consulta da NFCe através do QR-Code")]
        UrlQrCode = 1
    }
}

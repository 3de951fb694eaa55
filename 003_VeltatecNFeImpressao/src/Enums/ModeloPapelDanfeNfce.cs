using System;
using System.ComponentModel;

namespace Veltatec.NFe.Impressao.Enums
{
    /// <summary>
    /// Enum do modelo de papel da NFC-e.
    /// </summary>
    public enum ModeloPapelDanfeNfce
    {
        /// <summary>
        /// Padrão.
        /// </summary>
        [Description("Padrão")]
        Padrao,

        /// <summary>
        /// A4.
        /// </summary>
        [Description("Papel A4")]
        A4
    }
}

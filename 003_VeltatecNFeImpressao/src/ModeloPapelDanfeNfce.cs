/*
 * Lists the DANFE NFC-e paper models, each labelled through a Description attribute.
 */
using System.ComponentModel;

namespace Veltatec.NFe.Impressao
{
    public enum ModeloPapelDanfeNfce
    {
        /// <summary>
        /// Value 0 makes Padrao the enum's default when unset.
        /// </summary>
        [Description("Padrão")]
        Padrao = 0,

        [Description("Papel A4")]
        A4 = 1
    }
}

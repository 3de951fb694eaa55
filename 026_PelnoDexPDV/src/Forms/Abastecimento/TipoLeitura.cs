/*
 * Two reading kinds, Inicial and Final, each with a Description label.
 */
using System.ComponentModel;

namespace PelnoDex.PDV.Forms.Abastecimento
{
    public enum TipoLeitura
    {
        [Description("Leitura Inicial")]
        Inicial,
        [Description("Leitura Final")]
        Final
    }
}

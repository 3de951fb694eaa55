using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Cash withdrawal or float.
    /// </summary>
    public enum SangriaSuprimentoTipoEnum
    {
        [Description("Sangria")]
        Sangria,
        [Description("Suprimento")]
        Suprimento
    }
}

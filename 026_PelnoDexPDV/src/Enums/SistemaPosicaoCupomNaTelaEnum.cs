using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Side of the screen where the receipt is shown (stored as its value in the preferences).
    /// </summary>
    public enum SistemaPosicaoCupomNaTelaEnum
    {
        [Description("Lado Direito")]
        LadoDireito = 0,
        [Description("Lado Esquerdo")]
        LadoEsquerdo = 1
    }
}

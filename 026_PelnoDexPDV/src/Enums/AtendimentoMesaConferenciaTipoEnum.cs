using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Table bill check layout.
    /// </summary>
    public enum AtendimentoMesaConferenciaTipoEnum
    {
        [Description("Padrão")]
        Padrao,
        [Description("Completo")]
        Completo
    }
}

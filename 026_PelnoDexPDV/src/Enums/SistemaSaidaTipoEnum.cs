using System.ComponentModel;

namespace PelnoDex.PDV.Enums
{
    /// <summary>
    /// Ways to leave the program.
    /// </summary>
    public enum SistemaSaidaTipoEnum
    {
        [Description("Sair")]
        Sair,
        [Description("Efetuar Log Off")]
        EfetuarLogOff,
        [Description("Bloquear Ambiente")]
        BloquearAmbiente
    }
}

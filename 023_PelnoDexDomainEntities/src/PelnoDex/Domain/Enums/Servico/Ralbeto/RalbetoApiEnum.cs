/*
 * Four send options numbered 0–3, each Description matching its name; an unset field reads as
 * Modem.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico.Ralbeto
{
    public enum RalbetoApiEnum
    {
        [Description("Modem")]
        Modem = 0,
        [Description("Smsfranquias")]
        Smsfranquias = 1,
        [Description("Marktel")]
        Marktel = 2,
        [Description("TWW")]
        TWW = 3
    }
}

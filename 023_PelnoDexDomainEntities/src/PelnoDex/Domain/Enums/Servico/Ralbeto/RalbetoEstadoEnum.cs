/*
 * Send states 1–4, from AEnviar to Erro; a defaulted value of 0 names none.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico.Ralbeto
{
    public enum RalbetoEstadoEnum
    {
        [Description("A Enviar")]
        AEnviar = 1,
        [Description("Enviando")]
        Enviando = 2,
        [Description("Enviado")]
        Enviado = 3,
        [Description("Erro")]
        Erro = 4
    }
}

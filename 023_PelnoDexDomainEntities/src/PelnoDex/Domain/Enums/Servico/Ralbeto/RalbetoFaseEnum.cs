/*
 * Send phases 1–3, then Finalizado at 99, so Finalizado stays the highest number while 4–98 remain
 * free; 0 is not a member.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.Servico.Ralbeto
{
    public enum RalbetoFaseEnum
    {
        [Description("Inicializando")]
        Inicializando = 1,
        [Description("Definindo Número Celular")]
        DefinindoCelularNum = 2,
        [Description("Enviando Mensagem")]
        EnviandoMensagem = 3,
        [Description("Finalizado")]
        Finalizado = 99
    }
}

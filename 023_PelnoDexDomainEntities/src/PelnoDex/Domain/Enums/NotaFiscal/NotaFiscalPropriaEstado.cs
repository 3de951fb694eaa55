/*
 * Lists the states of an own invoice as 0 to 11, with ErroNaoCatalogado set apart at 999. The
 * other invoice-state enums reuse these same numbers for the states they share, for example
 * Cancelada is 5 everywhere.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalPropriaEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Enviada")]
        Enviada = 2,
        [Description("Autorizada")]
        Autorizada = 3,
        [Description("Rejeitada")]
        Rejeitada = 4,
        [Description("Cancelada")]
        Cancelada = 5,
        [Description("Inutilizada")]
        Inutilizada = 6,
        [Description("Pronta para Envio")]
        ProntaParaEnvio = 7,
        [Description("Contingência")]
        Contingencia = 8,
        [Description("Pronta para Envio do Cancelamento")]
        ProntaParaEnvioCancelamento = 9,
        [Description("Pronta para Envio da Inutilização")]
        ProntaParaEnvioInutilizacao = 10,
        [Description("Denegada")]
        Denegada = 11,
        /// <summary>
        /// At 999, this member leaves 12–998 free, so a new state numbered after Denegada's 11 does
        /// not collide with it.
        /// </summary>
        [Description("Erro não catalogado")]
        ErroNaoCatalogado = 999
    }
}

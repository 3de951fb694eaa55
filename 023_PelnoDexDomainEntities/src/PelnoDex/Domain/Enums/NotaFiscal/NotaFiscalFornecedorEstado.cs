/*
 * Supplier-invoice states share NotaFiscalPropriaEstado numbers, such as Autorizada 3, Cancelada 5
 * and ProntaParaEnvio 7; the gaps at 2, 4 and 6 are not members.
 */
using System.ComponentModel;

namespace PelnoDex.Domain.Enums.NotaFiscal
{
    public enum NotaFiscalFornecedorEstado
    {
        [Description("Incompleta")]
        Incompleta = 0,
        [Description("Gerada")]
        Gerada = 1,
        [Description("Autorizada")]
        Autorizada = 3,
        [Description("Cancelada")]
        Cancelada = 5,
        [Description("Pronta para Envio")]
        ProntaParaEnvio = 7
    }
}

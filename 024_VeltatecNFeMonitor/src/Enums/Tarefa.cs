/*
 * Kinds of NF-e work the monitor handles, each with a Portuguese Description label; AutorizacaoNFe
 * is 0, so it is the default value.
 */
using System.ComponentModel;

namespace Veltatec.NFe.Monitor.Enums
{
    public enum Tarefa
    {
        [Description("Autorização da NF-e")]
        AutorizacaoNFe,

        [Description("Cancelamento da NF-e")]
        CancelamentoNFe,

        [Description("Inutilização da NF-e")]
        InutilizacaoNFe,

        [Description("Reimpressão da NF-e")]
        ReimpressaoDanfeNFe,

        [Description("Gravação de XML da NF-e")]
        GravacaoXmlNFe
    }
}

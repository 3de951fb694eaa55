/*
 * Two enums numbered from 1, so zero matches neither. The button enum's last three names mirror
 * the finishing methods, but each of their values is two higher.
 */
namespace PelnoDex.Web.Gui.Controls.Operacao.Atendimento
{
    public enum MetodosDeFinalizacaoAtendimento
    {
        PedidoVenda = 1,
        NotaFiscal = 2,
        NotaFiscalConsumidor = 3
    }

    public enum TipoButtonEmFinalizarAtendimentoEnum
    {
        Hidden = 1,
        Show = 2,
        PedidoVenda = 3,
        NotaFiscal = 4,
        NotaFiscalConsumidor = 5
    }
}

/*
 * Shared colors for the gourmet service screen's states: free, occupied and blocked comandas, a
 * sent order and the cancel action. Free and sent use the same color, as do occupied and cancel.
 */
using System.Drawing;

namespace PelnoDex.PDV.Constants
{
    public static class AtendimentoGourmetColors
    {
        public static readonly Color COMANDA_LIVRE = ColorTranslator.FromHtml("#4CAF50"); // Verde
        public static readonly Color COMANDA_OCUPADA = ColorTranslator.FromHtml("#FF5252"); // Vermelho
        public static readonly Color COMANDA_BLOQEUADA = ColorTranslator.FromHtml("#FF9800"); // Laranja
        public static readonly Color PEDIDO_ENVIADO = ColorTranslator.FromHtml("#4CAF50"); // Verde
        public static readonly Color CANCELAR_PEDIDO = ColorTranslator.FromHtml("#FF5252"); // Vermelho
    }
}

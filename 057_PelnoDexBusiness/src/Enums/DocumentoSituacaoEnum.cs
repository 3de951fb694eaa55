
namespace PelnoDex.Business.Enums
{
public enum DocumentoSituacaoEnum
    {
        /// <summary>
        /// Values are persisted; 2 is Liquidado and the gap to 6 must be kept, so new members need
        /// explicit numbers.
        /// </summary>
        Aberto = 1,
        Liquidado,
        /// <summary>
        /// Liquidado Parcialmente
        /// </summary>
        LiquidadoParcialmente = 6,
        /// <summary>
        /// Cancelado
        /// </summary>
        Cancelado = 7
    }
}

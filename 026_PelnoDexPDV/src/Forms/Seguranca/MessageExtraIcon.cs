/*
 * Five icon choices for a message, including a Default value.
 */
namespace PelnoDex.PDV.Forms.Seguranca
{
    public enum MessageExtraIcon
    {
        Error,
        Info,
        Success,
        Warning,
        Default
    }
}

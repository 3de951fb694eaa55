/*
 * Supported cultures, Brazilian Portuguese and US English; ptBR is the zero default.
 */
namespace Veltatec.Base.Utils
{
    public enum Culture
    {
        ptBR,
        enUS
    }
}

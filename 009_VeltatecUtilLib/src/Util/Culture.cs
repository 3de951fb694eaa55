/*
 * Names two culture choices, ptBR and enUS, with no behavior attached.
 */
namespace Veltatec.Util.Lib.Util
{
    public enum Culture
    {
        ptBR,
        enUS
    }
}

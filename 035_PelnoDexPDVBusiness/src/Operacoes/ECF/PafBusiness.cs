/*
 * Declares a static class whose only member is an empty static constructor.
 */
namespace PelnoDex.PDV.Business.Operacoes.ECF
{
    public static class PafBusiness
    {
        static PafBusiness()
        {
        }
    }
}

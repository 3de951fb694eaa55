/*
 * Holds the display name constant used for the PDV application.
 */
namespace PelnoDex.PDV.Shared.Constants
{

    public static class Consts
    {
        public const string VELTATEC_PDV_NAME = "VELTATEC PDV";
    }
}

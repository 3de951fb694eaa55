/*
 * Holds NumeroChaveNfe as a plain string, with no padding or reformatting.
 */
namespace PelnoDex.PDV.Epharma.Model
{

    public class ChaveNFe
    {
        public string? NumeroChaveNfe { get; set; }
    }
}

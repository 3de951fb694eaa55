/*
 * Holds the invoice series and number, zero-padded on set to 3 and 9 characters; for example, "1"
 * gives "001" and "4567" gives "000004567", and longer input is not cut.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class DocumentoFiscalNFe
    {
        private string serieNota;

        private string numeroNota;

        public string SerieNota
        {
            get => serieNota;
            set => serieNota = (value ?? "").PadLeft(3, '0');
        }

        public string NumeroNota
        {
            get => numeroNota;
            set => numeroNota = (value ?? "").PadLeft(9, '0');
        }
    }
}

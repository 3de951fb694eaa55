/*
 * Holds block C's two records, typed InvoiceOpeningRecord and InvoiceTotalRecord. The constructor
 * creates both, so neither property starts null, and both setters are public.
 */
using PelnoDex.Fiscal.SpedFiscal.Registros;

namespace PelnoDex.Fiscal.SpedFiscal
{
    public class BlocoC : Bloco
    {
        public BlocoC()
        {
            InvoiceOpening = new InvoiceOpeningRecord();
            InvoiceTotal = new InvoiceTotalRecord();
        }

        public InvoiceOpeningRecord InvoiceOpening { get; set; }
        public InvoiceTotalRecord InvoiceTotal { get; set; }
    }
}

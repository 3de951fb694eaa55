/*
 * Holds fiscal coupon data; the setters left-pad with zeros, so store "12" becomes "0012", coupon
 * "345" becomes "000345", and null becomes all zeros.
 */
namespace PelnoDex.PDV.Epharma.Model;

public class DocumentoFiscal
{
    private string? numeroPDVLoja;

    private string? numeroCupomFiscalPDV;

    public string? NumeroPDVLoja
    {
        get => numeroPDVLoja;
        set => numeroPDVLoja = (value ?? "").PadLeft(4, '0');
    }

    public string? NumeroCupomFiscalPDV
    {
        get => numeroCupomFiscalPDV;
        set => numeroCupomFiscalPDV = (value ?? "").PadLeft(6, '0');
    }
}

/*
 * Builds the sale-cancellation request. The constructor sets transaction "0200" with type "2", and
 * the setters zero-pad identifiers so that serialized values keep fixed widths.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model;

[XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
public class CancelamentoVenda : Autorizador
{
    private string nsuHost;

    private string tipoDocFiscal;

    public string? NSUHost
    {
        get => nsuHost;
        // For example, "4521" becomes "000000004521" and null becomes twelve zeros; a value longer
        // than twelve characters passes through unchanged.
        set => nsuHost = (value ?? "").PadLeft(12, '0');
    }

    public string TipoDocFiscal
    {
        get => tipoDocFiscal;
        set => tipoDocFiscal = (value ?? "").PadRight(3, '0');
    }


    public InformacaoFiscal? InformacaoFiscal { get; set; }

    public CancelamentoVenda() : base()
    {
        Transacao = "0200";
        TipoTransacao = "2";
        // This writes to the field, not the property, so the right-padding is skipped and the
        // value stays "1" until TipoDocFiscal is set.
        tipoDocFiscal = "1";
    }
}

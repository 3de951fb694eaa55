/*
 * Holds three optional fiscal document forms; any form left null is omitted from the XML.
 */
namespace PelnoDex.PDV.Epharma.Model
{
    public class InformacaoFiscal
    {
        public DocumentoFiscal? DocumentoFiscal { get; set; }

        public ChaveNFe? ChaveNFe { get; set; }

        public DocumentoFiscalNFe? DocumentoFiscalNFe { get; set; }
    }
}

/*
 * Builds the sale request with transaction "0200" and type "1". The medicines, NSU host values and
 * fiscal data are optional children, omitted while null.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class Venda : Autorizador
    {
        private string? tipoDocFiscal;

        [XmlArrayItem(ElementName = "Medicamento")]
        public List<MedicamentoVenda>? InformacoesMedicamentos { get; set; }

        public List<NSU>? NSUHosts { get; set; }

        public InformacaoFiscal? InformacaoFiscal { get; set; }

        public string TipoDocFiscal
        {
            get => tipoDocFiscal;
            set => tipoDocFiscal = (value ?? "").PadRight(3, '0');
        }

        public Venda() : base()
        {
            Transacao = "0200";
            TipoTransacao = "1";
            // Assigned through the property, unlike in CancelamentoVenda, so right-padding
            // applies: "2" would become "200", and "200" stays as it is.
            TipoDocFiscal = "200";
        }
    }
}

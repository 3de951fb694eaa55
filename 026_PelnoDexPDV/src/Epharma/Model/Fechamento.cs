/*
 * Builds the closing request, which does not derive from Autorizador, so it carries its own header
 * fields. The constructor fills the fixed codes, and NSUPos and CodigoFarmacia are left for the
 * caller to assign.
 */
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class Fechamento
    {
        /// <summary>
        /// This stays null until NSUPos is assigned, and XmlSerializer leaves a null string member
        /// out of the XML.
        /// </summary>
        private string? nsuPos;

        private string? codigoFarmacia;
        public string? Transacao { get; set; }
        public string? CodigoProcessamento { get; set; }
        public string? NSUPos
        {
            get => nsuPos;
            set => nsuPos = (value ?? "").PadLeft(6, '0');
        }
        public string? CodigoFarmacia
        {
            get => codigoFarmacia;
            // Pads the pharmacy code to fifteen characters; for example, "123" becomes twelve
            // zeros followed by "123".
            set => codigoFarmacia = (value ?? "").PadLeft(15, '0');
        }
        public string? CodigoControle { get; set; }
        public string? CodigoRedePBMS { get; set; }
        public string? VersaoLayout { get; set; }


        public Fechamento() : base()
        {
            Transacao = "0500";
            CodigoProcessamento = "000000";
            CodigoControle = "001";
            CodigoRedePBMS = "009";
            VersaoLayout = "001";
        }
    }
}

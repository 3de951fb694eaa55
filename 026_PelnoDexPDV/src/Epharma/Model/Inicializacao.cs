/*
 * Builds the initialization request with transaction "0820". The timestamp is serialized through
 * ProxydData in the "MMddHHmmss" pattern, and NSUPos is zero-padded to six characters.
 */
using System;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class Inicializacao
    {
        private string? nsuPos;
        public string? Transacao { get; set; }
        public string? CNPJLojaTerminal { get; set; }
        [XmlIgnore]
        public DateTime? Data { get; set; }
        [XmlElement(ElementName = "Data")]
        public string? ProxydData
        {
            // "HH" is the 24-hour clock, so 15:04:05 on Mar 5 writes "0305150405"; the pattern
            // also has no year.
            get => Utils.FormaterUtils.FormatDateTime(Data, "MMddHHmmss");
            // Parsing uses the same pattern, so the text holds no year, and the date read back
            // gets its year from whatever ToTryDateTime supplies.
            set => Data = Utils.ConverterUtils.ToTryDateTime(value, "MMddHHmmss");
        }
        public string? NSUPos
        {
            get => nsuPos;
            // For example, "42" becomes "000042"; CodigoFarmacia, by contrast, passes through as
            // given.
            set => nsuPos = (value ?? "").PadLeft(6, '0');
        }
        public string? CodigoFarmacia { get; set; }

        public Inicializacao() : base()
        {
            Transacao = "0820";
        }
    }
}

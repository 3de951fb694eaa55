/*
 * Holds prescription validity data; the DateTime is hidden from XML and exchanged through a string
 * proxy that uses the six-character "yyMMdd" pattern.
 */
using System;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    public class InformacaoReceita
    {

        [XmlIgnore]
        public DateTime? DataValidadeConsulta { get; set; }

        [XmlElement(ElementName = "DataValidadeConsulta")]
        public string ProxydDataValidadeConsulta
        {
            get => Utils.FormaterUtils.FormatDateTime(DataValidadeConsulta, "yyMMdd");
            // Reading passes the element text through ConverterUtils.ToTryDateTime, so for text
            // that does not parse, the date is whatever that helper returns.
            set => DataValidadeConsulta = Utils.ConverterUtils.ToTryDateTime(value, "yyMMdd");
        }

        public InformacaoReceitaCadastrado? InformacaoReceitaCadastradaAnteriormente { get; set; }
    }
}

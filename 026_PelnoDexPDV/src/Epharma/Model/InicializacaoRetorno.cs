/*
 * Maps the initialization reply, including the agreement, reason and state lists. Only
 * DataTransmissao is parsed, from fourteen-character "yyyyMMddHHmmss" text; the other scalars stay
 * as received strings.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public  class InicializacaoRetorno
    {
        public string? Transacao { get; set; }
        public string? Mensagem { get; set; }
        public string? CodigoProcessamento { get; set; }
        public string? NSUPos { get; set; }
        public string? CodigoTerminal { get; set; }
        [XmlIgnore]
        public DateTime? DataTransmissao { get; set; }
        [XmlElement(ElementName = "DataTransmissao")]
        public string? ProxydData
        {
            get => Utils.FormaterUtils.FormatDateTime(DataTransmissao, "yyyyMMddHHmmss");
            set => DataTransmissao = Utils.ConverterUtils.ToTryDateTime(value, "yyyyMMddHHmmss");
        }
        /// <summary>
        /// These are public fields rather than properties, and XmlSerializer still reads them by
        /// the same element names.
        /// </summary>
        public string? CodigoRedePBMS;
        public string? VersaoLayout;
        public string? CodigoFarmacia { get; set; }
        public string? CodigoResposta { get; set; }
        public string? EnderecoUploadFTP56 { get; set; }
        public string? EnderecoUploadFTP57 { get; set; }
        /// <summary>
        /// With no item attribute, entries are expected as elements named after the item type, such
        /// as "Convenio" or "TabelaMotivo".
        /// </summary>
        public List<Convenio>? Convenios { get; set; }
        public List<TabelaMotivo>? TabelaMotivos { get; set; }
        /// <summary>
        /// Each "UF" entry takes its element text as Sigla.
        /// </summary>
        public List<UF>? UFS { get; set; }

    }
}

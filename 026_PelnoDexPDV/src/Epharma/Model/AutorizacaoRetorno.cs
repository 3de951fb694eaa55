/*
 * Response model read back from the autorizador's Epharma XML for a consultation. Unlike the
 * request classes, its setters do no padding, so every value stays exactly as received.
 */
using PelnoDex.PDV.Epharma.Enums;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelnoDex.PDV.Epharma.Model
{
    [XmlRoot(ElementName = "Epharma", Namespace = "http://xsd.epharma.com.br/autorizador")]
    public class AutorizacaoRetorno
    {
        public string Transacao { get; set; }
        public string NumeroCartao { get; set; }
        public string TipoTransacao { get; set; }
        public string CodigoProcessamento { get; set; }
        public string NSUPos { get; set; }
        /// <summary>
        /// Nullable, so a response without a CopiaReceita element leaves this null instead of the
        /// enum's first value.
        /// </summary>
        public CopiaReceitaEnum? CopiaReceita { get; set; }
        public string CodigoControle { get; set; }
        public string CodigoRedePBMS { get; set; }
        public string VersaoLayout { get; set; }
        public string CodigoFarmacia { get; set; }
        public string CodigoResposta { get; set; }
        public string NSUHost { get; set; }
        public string Mensagem { get; set; }
        public InformacaoConsultaReceita InformacaoConsultaReceita { get; set; }
        
        /// <summary>
        /// Each entry of the InformacoesMedicamentos wrapper is read from a child element named
        /// Medicamento, not from the type name MedicamentoRetorno.
        /// </summary>
        [XmlArrayItem(ElementName = "Medicamento")]
        public List<MedicamentoRetorno> InformacoesMedicamentos { get; set; }
        /// <summary>
        /// With no array attribute, XmlSerializer expects each patient as an element named after
        /// the type, Paciente.
        /// </summary>
        public List<Paciente> DadosPacientes { get; set; }
    }
}
